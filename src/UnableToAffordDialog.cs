/*
 * Show fills the message label, stores the cost and continuation on the single screen component,
 * passes the reason to the shop component, and pushes the screen if it is not already current.
 * OnConfirm checks the cost against the inventory again, closes, and only then runs the
 * continuation. Close clears the stored state.
 */
using System;
using UnityEngine;

// The "UnableToAffordDialog" screen: says what the player is short of, and offers the gem shop through
// the GoToGemsShopConfirmationScreen on the same screen. The shortfall goes to the log as well.
public class UnableToAffordDialog : MonoBehaviour
{
	private const string SCREEN_NAME = "UnableToAffordDialog";

	private UILabel m_message;
	private ItemCost m_cost;
	private Action m_continuation;

	private void Awake()
	{
		m_message = GameObjectUtils.GetChildComponent<UILabel>(transform, "Message");
	}

	public static void ShowForGems(string reason)
	{
		Show(Localization.Get("TEXT_Not_Enough_Gems"), null, null, reason);
	}

	// The continuation runs if the dialog is confirmed once the cost can be met.
	public static void ShowForResources(ItemCost cost, Action continuation, string reason)
	{
		ResourceInventory inventory = PlayerData.GetResourceInventory();
		// Each shortfall is clamped at zero: cost 500 with 200 held shows 300, while 600 held
		// shows 0.
		string oil = NGUIUtils.GetNiceNumber(Mathf.Max(0, cost.m_oil - inventory.GetOil()));
		string metal = NGUIUtils.GetNiceNumber(Mathf.Max(0, cost.m_metal - inventory.GetMetal()));
		string gems = NGUIUtils.GetNiceNumber(Mathf.Max(0, cost.m_gems - inventory.GetGems()));
		Show(Localization.Get("TEXT_Not_Enough_Resources", oil, metal, gems), cost, continuation, reason);
	}

	private static void Show(string text, ItemCost cost, Action continuation, string reason)
	{
		Debug.LogWarning("Unable to afford " + reason + ": " + text);
		UnableToAffordDialog dialog = FEScreenManager.Instance().FindScreenComponent<UnableToAffordDialog>(SCREEN_NAME);
		if (dialog == null)
		{
			Debug.LogError("UnableToAffordDialog: no " + SCREEN_NAME + " screen");
			return;
		}
		if (dialog.m_message != null)
		{
			dialog.m_message.text = text;
		}
		// A second Show before a close replaces the stored cost and continuation.
		dialog.m_cost = cost;
		dialog.m_continuation = continuation;
		GoToGemsShopConfirmationScreen shop = dialog.GetComponent<GoToGemsShopConfirmationScreen>();
		if (shop != null)
		{
			shop.Init(reason);
		}
		// Keeps a repeat call from pushing the screen a second time.
		if (!FEScreenManager.Instance().IsAtScreen(SCREEN_NAME))
		{
			FEScreenManager.Instance().PushScreen(SCREEN_NAME);
		}
	}

	private void OnConfirm()
	{
		// Copied and checked before Close, because Close clears both fields.
		Action continuation = m_continuation;
		// With a null cost, as ShowForGems passes, nothing runs on confirm.
		bool affordable = m_cost != null && PlayerData.GetResourceInventory().CanAfford(m_cost);
		Close();
		if (continuation != null && affordable)
		{
			continuation();
		}
	}

	private void OnCancel()
	{
		Close();
	}

	private void Close()
	{
		// Cleared so a later confirm cannot fire an earlier continuation.
		m_cost = null;
		m_continuation = null;
		if (FEScreenManager.Instance().IsScreenOnStack(SCREEN_NAME))
		{
			FEScreenManager.Instance().PopScreen(SCREEN_NAME);
		}
	}
}
