using UnityEngine;

/// <summary>
/// The notice of an attack on the base: who made the last attack and what it took, with its replay. What it shows counts
/// as seen from then on.
/// </summary>
public class YouHaveBeenAttackedScreen : MonoBehaviour
{
	private UILabel m_playerName;
	private UILabel m_oil;
	private UILabel m_metal;
	private UILabel m_medals;
	private string m_attackerID;

	private void Awake()
	{
		m_playerName = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_PlayerName");
		m_oil = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_OilLabel");
		m_metal = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MetalLabel");
		m_medals = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MedalLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		BattleData battleData = PlayerData.GetBattleData();
		BattleData.Loss loss = battleData.GetLastLostData();
		m_attackerID = loss.m_attackerID;
		m_playerName.text = loss.m_attackerID;
		m_oil.text = loss.m_oil.ToString();
		m_metal.text = loss.m_metal.ToString();
		m_medals.text = loss.m_medals.ToString();
		battleData.SetLossesViewed();
	}

	private void OnReplayClicked()
	{
		ReplayManager.Instance().PlayReplay(m_attackerID, PlayerData.GetPlayerID(), ReplayAvailable);
	}

	void ReplayAvailable(bool available)
	{
		if (available == false)
		{
			MessageDialog.Show(Localization.Get("TEXT_Replay_Unavailable"), 3f, true, null);
		}
	}
}
