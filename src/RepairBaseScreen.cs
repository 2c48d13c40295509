using UnityEngine;

/// <summary>
/// The notice of a damaged base: what the repair takes off, and the repair, after which the base follows.
/// </summary>
public class RepairBaseScreen : MonoBehaviour
{
	private UILabel m_oil;
	private UILabel m_metal;

	private void Awake()
	{
		m_oil = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_OilLabel");
		m_metal = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_MetalLabel");
	}

	private void OnTransitionToScreenStarted()
	{
		m_oil.text = PlayerData.GetBattleData().GetTotalLostOil().ToString();
		m_metal.text = PlayerData.GetBattleData().GetTotalLostMetal().ToString();
	}

	private void OnRepairClicked()
	{
		new RepairBaseDamageLogic().Submit(Repaired);
	}

	private void Repaired(TransactionLogic logic)
	{
		FEScreenManager.Instance().PopScreen();
	}
}
