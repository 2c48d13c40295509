/*
 * Shows one rival in a list: name, flag, win and loss counts, rival type and bonus. Init decides
 * whether the attack, immune and replay buttons appear. The click handlers open the pre-attack
 * flow, show the remaining immunity, or request a replay, with a message shown only if the replay
 * is unavailable.
 */
using UnityEngine;

internal class RivalListItem : MonoBehaviour {
	private UILabel m_playerName;
	private PlayerFlag m_playerFlag;
	private GameObject m_attackButton;
	private GameObject m_immuneButton;
	private GameObject m_replayButton;
	private UILabel m_battlesLost;
	private UILabel m_battlesWon;
	private SimpleStateMachine m_rivalLevel;
	private GameObject m_bonus;

	private BattleData.Rival m_rivalData;
	/// <summary>
	/// Index 0 holds the main label and index 1 its shadow copy, which always gets the same text.
	/// </summary>
	private UILabel[] m_bonusAmount = new UILabel[2];
	private UILabel[] m_rivalLabel = new UILabel[2];

	private void Awake() {
		m_playerName = GameObjectUtils.GetChildComponent<UILabel>(transform, "NameLabel");
		m_playerFlag = GameObjectUtils.GetChildComponent<PlayerFlag>(transform, "Flag");
		m_attackButton = GameObjectUtils.FindChildGameObject(transform, "AttackButton");
		m_immuneButton = GameObjectUtils.FindChildGameObject(transform, "ImmuneButton");
		m_replayButton = GameObjectUtils.FindChildGameObject(transform, "ReplayButton");
		m_battlesLost = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_BattlesLost");
		m_battlesWon = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_BattlesWon");
		Transform bonus = GameObjectUtils.FindChildTransform(transform, "CODE_RivalType");
		m_bonus = GameObjectUtils.FindChildGameObject(bonus, "CODE_Bonus");
		m_rivalLevel = bonus.GetComponentInChildren<SimpleStateMachine>();
		m_bonusAmount[0] = GameObjectUtils.GetChildComponent<UILabel>(bonus, "CODE_BonusAmount");
		m_bonusAmount[1] = GameObjectUtils.GetChildComponent<UILabel>(bonus, "CODE_BonusAmountShadow");
		m_rivalLabel[0] = GameObjectUtils.GetChildComponent<UILabel>(bonus, "CODE_RivalType");
		m_rivalLabel[1] = GameObjectUtils.GetChildComponent<UILabel>(bonus, "CODE_RivalTypeShadow");
	}

	public void Init(BattleData.Rival rivalData) {
		m_rivalData = rivalData;

		m_playerName.text = m_rivalData.m_playerID;
		m_playerFlag.Init(rivalData.m_countryCode);
		m_battlesWon.text = rivalData.m_battlesWon.ToString();

		m_battlesLost.text = rivalData.m_battlesLost.ToString();
	
		// A rival is immune while its immunity time is later than the current server time.
		bool isImmune = rivalData.m_immuneTime > ServerTime.GetCurrentTimeInSeconds();
		// During a tutorial lesson with an opponent set (index above -1), immunity is ignored so
		// the attack button is always shown.
		if(TutorialController.Instance().IsInLesson() && TutorialController.Instance().GetCurrentOpponent() > -1)
		{
			isImmune = false;
		}
		m_immuneButton.SetActive(isImmune);
		// Exactly one of the immune and attack buttons is visible.
		m_attackButton.SetActive(!isImmune);
		m_replayButton.SetActive(m_rivalData.m_replayAvailable);
		
		int bonusLevel = m_rivalData.GetRivalLevel();
		int bonusPercent = m_rivalData.GetRivalBonus();
		// The bonus panel appears only for a positive percentage; 0 or below hides it.
		if(bonusPercent > 0)
		{
			m_bonus.SetActive(true);
			m_bonusAmount[0].text = bonusPercent + "%";
			m_bonusAmount[1].text = bonusPercent + "%";
		}
		else
			m_bonus.SetActive(false);
		// The rival level names both the state to show and the label key: level 2 selects state
		// "2" and key "TEXT_RivalType_2".
		m_rivalLevel.SetState(bonusLevel.ToString());
		m_rivalLabel[0].text = Localization.Get("TEXT_RivalType_" + bonusLevel);
		m_rivalLabel[1].text = m_rivalLabel[0].text;
	}

	private void OnAttackClicked() {
		TargetBaseOverviewScreen overview = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
		overview.StartPreAttackFlow(m_rivalData.m_playerID, true, "rivals_list");
	}

	private void OnImmuneClicked() {
		double duration = m_rivalData.m_immuneTime - ServerTime.GetCurrentTimeInSeconds();
		// The remaining immunity is truncated to whole seconds before formatting.
		MessageDialog.Show(Localization.Get("TEXT_Player_Immune_For", m_rivalData.m_playerID, TimeString.FormatSecondsAsTime((int)duration)), 0f, true, null);
	}

	private void OnReplayClicked() {
		ReplayManager.Instance().PlayReplay(m_rivalData.m_playerID, PlayerData.GetPlayerID(), ReplayAvailable);
	}

	void ReplayAvailable(bool available)
	{
		// Only a failed replay request shows a message, and it closes after 3 seconds.
		if(available == false)
		{
			MessageDialog.Show(Localization.Get("TEXT_Replay_Unavailable"), 3f, true, null);
		}
	}

	public string GetPlayerID()
	{
		return m_rivalData.m_playerID;
	}
}
