/*
 * Builder slot button driven by a SimpleStateMachine. The SetContents overloads and
 * SetContentsBase show ACTIVE for the job the builder is busy with, while SetFree,
 * SetAvailableForPurchase and SetUnavailable show the other states. Every setter first clears all
 * three job references, so at most one of construction, building upgrade or base upgrade is held.
 * Update refreshes the time and gem-cost labels every frame. OnClick spends gems to finish the
 * held job or to buy a builder, and wraps each submitted logic in the owning screen's
 * BeforeFreeBuilderSupplied and AfterFreeBuilderSupplied calls.
 */
using UnityEngine;

public class BuyBuilderOnClick : MonoBehaviour {

	private int m_gemCost;
	/// <summary>
	/// At most one of these three job references is non-null; OnClick and SetTimeCostLabels check
	/// them in the same order.
	/// </summary>
	private ConstructionInstance m_constructionInstance;
	private BuildingInstance m_buildingInstance;
	private BaseData m_baseData;
	private UILabel m_timerLabel;
	private UILabel m_builderCostLabel;
	private UILabel m_lockedLabel;
	private UILabel m_constructionCostLabel;
	private int m_unlockLevel;
	private SimpleStateMachine m_state;
	private ConstructionTanksScreen m_screen;

	void Awake()
	{
		m_state = GetComponent<SimpleStateMachine>();
		GameObject activeState = m_state.GetStateObject("ACTIVE");

		GameObject animNode = GameObjectUtils.FindChildGameObject(activeState.transform, "AnimNode");
		m_constructionCostLabel = GameObjectUtils.GetChildComponent<UILabel>(animNode.transform, "CostLabel");
		GameObject timer = GameObjectUtils.FindChildGameObject(activeState.transform, "Timer");
		m_timerLabel = GameObjectUtils.GetChildComponent<UILabel>(timer.transform, "TimeLabel");

		GameObject availableToBuy = m_state.GetStateObject("AVAILABLETOBUY");
		m_builderCostLabel = GameObjectUtils.GetChildComponent<UILabel>(availableToBuy.transform, "Amount");

		// The button must sit under a ConstructionTanksScreen, because every acting branch of
		// OnClick calls it.
		m_screen = GameObjectUtils.FindComponentInParents<ConstructionTanksScreen>(transform);
    }
	
	public void SetContents(ConstructionInstance construction)
	{
		ClearBuildingReferences();
		m_constructionInstance = construction;
		m_state.SetState("ACTIVE");
	}

	public void SetContents(BuildingInstance building)
	{
		ClearBuildingReferences();
		m_buildingInstance = building;
		m_state.SetState("ACTIVE");
    }

	public void SetContentsBase()
	{
		ClearBuildingReferences();
		m_baseData = PlayerData.GetBaseData();
		m_state.SetState("ACTIVE");
	}

	public void SetFree(bool showContinue)
	{
		ClearBuildingReferences();
		if (showContinue)
		{
			m_state.SetState("AVAILABLECONTINUE");
		}
		else
		{
			m_state.SetState("AVAILABLE");
		}
	}

	public void SetAvailableForPurchase(int gemCost)
	{
		ClearBuildingReferences();
		m_state.SetState("AVAILABLETOBUY");
		m_gemCost = gemCost;
		// The stored cost is reused by OnClick when the builder is bought.
		m_builderCostLabel.text = m_gemCost + "";
	}

	public void SetUnavailable()
	{
		ClearBuildingReferences();
		m_state.SetState("UNAVAILABLE");
    }

	private void ClearBuildingReferences()
	{
		m_constructionInstance = null;
		m_buildingInstance = null;
		m_baseData = null;
    }

	void OnClick()
	{
		if (m_state.IsState("AVAILABLECONTINUE"))
		{
			// The continue path submits no purchase and only notifies the screen, passing false.
			m_screen.BeforeFreeBuilderSupplied();
			m_screen.AfterFreeBuilderSupplied(false);
		}
		else if (m_state.IsState("ACTIVE"))
		{
			// Determine if the cost is too expensive and if so then don't allow that
			if (m_constructionInstance != null)
			{
				float timeRemaining = m_constructionInstance.GetTimeRemaining();
				if (timeRemaining > 0)
				{
					// The gem cost is worked out from the time left at the moment of the click, so
					// it matches the label's latest value.
					int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(m_constructionInstance.GetTimeRemaining());
					// Having exactly the cost in gems is enough to pay. The screen is notified
					// before and after the submit; After receives false here and true only when a
					// builder is bought.
					if (gemCost <= PlayerData.GetResourceInventory().GetGems())
					{
						m_screen.BeforeFreeBuilderSupplied();
						InstantFinishConstructionLogic logic = new InstantFinishConstructionLogic(m_constructionInstance.m_instanceID, gemCost);
						logic.Submit(null);
						m_screen.AfterFreeBuilderSupplied(false);
					}
					else
					{
						UnableToAffordDialog.ShowForGems("finish construction " + m_constructionInstance.m_defID);
					}
				}
				else
				{
					// A job with no time left is only logged, and no gems are spent.
					FEScreenManager.Instance().LogTrackedTransitions("Builder " + this.name + ": Trying to finish construction " + m_constructionInstance.m_instanceID + " which is already finished");
				}
			}
			else if (m_buildingInstance != null)
			{
				float timeRemaining = m_buildingInstance.GetUpgradeTimeRemaining();
				if (timeRemaining > 0)
				{
					int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(timeRemaining);
					if (gemCost <= PlayerData.GetResourceInventory().GetGems())
					{
						m_screen.BeforeFreeBuilderSupplied();
						InstantFinishBuildingUpgradeLogic logic = new InstantFinishBuildingUpgradeLogic(m_buildingInstance, gemCost);
						logic.Submit(null);
						m_screen.AfterFreeBuilderSupplied(false);
					}
					else
					{
						UnableToAffordDialog.ShowForGems("finish building upgrade " + m_buildingInstance.m_defID);
					}
				}
				else
				{
					FEScreenManager.Instance().LogTrackedTransitions("Builder " + this.name + ": Trying to finish upgrade " + m_buildingInstance.ID + " which is already finished");
				}
			}
			else if (m_baseData != null)
			{
				float timeRemaining = m_baseData.GetUpgradeTimeRemaining();
				if (timeRemaining > 0)
				{
					int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(timeRemaining);
					if (gemCost <= PlayerData.GetResourceInventory().GetGems())
					{
						m_screen.BeforeFreeBuilderSupplied();
						InstantFinishBaseUpgradeLogic logic = new InstantFinishBaseUpgradeLogic(gemCost);
						logic.Submit(null);
						m_screen.AfterFreeBuilderSupplied(false);
					}
					else
					{
						UnableToAffordDialog.ShowForGems("finish base upgrade");
					}
				}
				else
				{
					FEScreenManager.Instance().LogTrackedTransitions("Builder " + this.name + ": Trying to finish base upgrade which is already finished");
				}
			}
			else
			{
				// ACTIVE with no job held only logs.
				FEScreenManager.Instance().LogTrackedTransitions("Builder " + this.name + ": Paying to complete action but builder has nothing to do");
			}
		}
		else if (m_state.IsState("AVAILABLETOBUY"))
		{
			// Buy a new builder
			if (m_gemCost <= PlayerData.GetResourceInventory().GetGems())
			{
				m_screen.BeforeFreeBuilderSupplied();
				BuyBuilderTankLogic logic = new BuyBuilderTankLogic(m_gemCost);
				logic.Submit(null);
				// True marks that a new builder was bought rather than a job being finished.
				m_screen.AfterFreeBuilderSupplied(true);
			}
			else
			{
				UnableToAffordDialog.ShowForGems("buy builder truck");
			}		
		}
	}

	void Update()
	{
		// Runs every frame so the countdown and its gem price follow the remaining time.
		SetTimeCostLabels();
	}

	private void SetTimeCostLabels()
	{
		float remainingTime = 0;
		if (m_constructionInstance != null)
		{
			remainingTime = m_constructionInstance.GetTimeRemaining();
		}
		else if (m_buildingInstance != null)
		{
			remainingTime = m_buildingInstance.GetUpgradeTimeRemaining();
		}
		else if (m_baseData != null)
		{
			remainingTime = m_baseData.GetUpgradeTimeRemaining();
		}
		else
		{
			// With no job held, the labels are left unchanged.
			return;
		}

		// If remainingTime is still -1 then we are upgrading something that can't be upgraded
		if (remainingTime < 0)
		{
			// A negative time also leaves the labels as they were.
			return;
		}
		
		// Rounded up to whole seconds before formatting, so 12.2 seconds is shown as 13.
		m_timerLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(remainingTime));
		int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(remainingTime);
		m_constructionCostLabel.text = gemCost + "";  
	}
}
