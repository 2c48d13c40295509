using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In-app purchases go through the device's store, which the desktop has none of: the store offers
/// no products and no purchase is ever granted.
/// </summary>
public class PurchaseController
{
	public delegate void BillingReadyFunc(List<string> availableProducts);

	private static PurchaseController g_instance = null;

	public static PurchaseController Instance()
	{
		if (g_instance == null)
		{
			g_instance = new PurchaseController();
		}
		return g_instance;
	}

	public void EnterPurchaseScreen(BillingReadyFunc billingReady, string source)
	{
		Debug.Log("In-app store unavailable (opened from " + source + ")");
		if (billingReady != null)
		{
			billingReady(new List<string>());
		}
	}

	// Looks for purchases the store completed but the game has not credited; with no store there
	// are none.
	public void CheckForPurchases()
	{
	}
}
