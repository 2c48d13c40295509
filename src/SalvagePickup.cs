using UnityEngine;

// One wrecked attacker's tank on the player's base. Tapping one claims every pickup its attacker
// left, one after another.
public class SalvagePickup : MonoBehaviour
{
	public float m_collectTime = 2f;

	private BattleData.Salvage m_salvage;
	private int m_oil;
	private int m_metal;
	private int m_medals;
	private bool m_collected;

	public void Init(BattleData.Salvage salvage, int oil, int metal)
	{
		m_salvage = salvage;
		m_oil = oil;
		m_metal = metal;
		m_medals = 0;
		m_collected = false;
	}

	public void AddMedal()
	{
		m_medals++;
	}

	public bool IsCollected()
	{
		return m_collected;
	}

	public void Collect()
	{
		if (m_collected)
		{
			return;
		}
		m_collected = true;
		SalvageController.Instance().Collected(m_oil, m_metal, m_medals);
		gameObject.SetActive(false);
	}

	private void OnClick()
	{
		if (!m_collected && !SalvageController.Instance().IsClaiming())
		{
			SalvageController.Instance().Claim(m_salvage.m_attackerID, m_collectTime);
		}
	}
}
