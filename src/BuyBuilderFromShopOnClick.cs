/*
 * Shop button for buying a builder, with tutorial, available and locked child views.
 * OnTransitionToScreenStarted works out the state from builders owned versus unlocked and from the
 * gem balance, and fills in the cost or unlock text. OnClick acts on that stored state by buying,
 * showing the cannot-afford dialog or showing a message. Tutorial state, set by SetTutorialModeOn,
 * overrides the refresh until SetTutorialModeOff sets the state to Unavailable, after which the
 * next transition recomputes it.
 */
using UnityEngine;

public class BuyBuilderFromShopOnClick : MonoBehaviour 
{
	private UILabel m_costLabel;
	private UILabel m_unlockText;
	private State m_state;
	private int m_gemCost;

	private GameObject m_activeState;
	private GameObject m_lockedState;
	private GameObject m_tutorialState;

	/// <summary>
	/// Zero-based base level at which the next builder slot unlocks, kept for the Locked click
	/// message.
	/// </summary>
	private int nextLevel;

	private enum State
	{
		CanAfford,
		CanNotAfford,
		Locked,
		Unavailable,
		Tutorial,
	};
	
	void Awake()
	{
		m_activeState = GameObjectUtils.FindChildGameObject(transform, "AVAILABLE");
		m_lockedState = GameObjectUtils.FindChildGameObject(transform, "LOCKED");
		m_tutorialState = GameObjectUtils.FindChildGameObject(transform, "TUTORIAL");

		m_costLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "GemsLabel");
		m_unlockText = GameObjectUtils.GetChildComponent<UILabel>(m_lockedState.transform, "LockedLabel");
    }

	private void OnTransitionToScreenStarted()
	{
		// Without game params nothing is refreshed and the previous state is kept.
		if (GameParams.Instance() == null)
		{
			return;
		}

		// While in tutorial state, clicks do nothing, because OnClick has no tutorial branch.
		if (m_state == State.Tutorial)
		{
			// Override everything and say that its in tutorial mode
			m_activeState.SetActive(false);
			m_lockedState.SetActive(false);
			m_tutorialState.SetActive(true);
			return;
		}

		int numBuildersOwned = PlayerData.GetBaseData().GetBuildersOwned();
		int numBuildersAllowed = PlayerData.GetBaseData().GetBuildersUnlocked();
		bool isAvailable = (numBuildersOwned < numBuildersAllowed);
			
		// Toggle the ACTIVE vs LOCKED state
		m_activeState.SetActive(isAvailable);
		m_lockedState.SetActive(!isAvailable);
			
		// Populate the text
		m_tutorialState.SetActive(false);
		if (isAvailable)
		{
			// Set the cost
			GemParams gemParams = SegmentParams.Instance().m_gems;
			// The cost table is indexed by the number of builders already owned, so the first
			// purchase uses entry 0.
			m_gemCost = gemParams.m_builderTankGemsCost[numBuildersOwned];
			bool canAfford = (m_gemCost <= PlayerData.GetResourceInventory().GetGems());
			m_costLabel.text = NGUIUtils.GetNiceNumber(m_gemCost);
			m_state = canAfford ? State.CanAfford : State.CanNotAfford;
		}
		else
		{
			BaseParams baseParams = GameParams.Instance().m_baseParams;
			int maxBuilders = baseParams.GetMaxNumBuilders();
			// Below the maximum, the next slot waits on a base level; at the maximum no further
			// builders can be had.
			if (numBuildersAllowed < maxBuilders)
			{
				// Next slot is locked - populate the text for when we can unlock
				nextLevel = baseParams.GetBaseLevelToUnlockBuilder(numBuildersAllowed);
				// Shown one-based, so a stored level of 4 reads as 5.
				m_unlockText.text = "" + (nextLevel + 1);
				m_state = State.Locked;
			}
			else
			{
				// Ok, you've been maxed out, no more
				m_unlockText.text = Localization.Get("TEXT_Not_Applicable");
				m_state = State.Unavailable;
			}
		}
	}

	private void OnClick()
	{
		if (m_state == State.CanAfford)
		{
			BuyBuilderTankLogic buyLogic = new BuyBuilderTankLogic(m_gemCost);
			// After submitting the purchase, the shop screen is popped and a confirmation is
			// shown.
			buyLogic.Submit(null);
			
			FEScreenManager.Instance().PopScreen();
			MessageDialog.Show(Localization.Get("TEXT_Builder_purchased"), 0.0f, true);
		}
		else if (m_state == State.CanNotAfford)
		{
			UnableToAffordDialog.ShowForGems("buy builder from shop " 
			                                 + (PlayerData.GetBaseData().GetBuildersOwned() + 1));
		}
		else if (m_state == State.Locked)
		{
			MessageDialog.Show(Localization.Get("TEXT_Next_Slot_At_Level", (nextLevel + 1)), 0.0f, true);
		}
		else if (m_state == State.Unavailable)
		{
			MessageDialog.Show(Localization.Get("TEXT_Max_Allowance_Reached"), 0.0f, true);
		}
	}

	private void SetTutorialModeOn()
	{
		m_state = State.Tutorial;
	}

	private void SetTutorialModeOff()
	{
		m_state = State.Unavailable;
	}
}
