using System;
using System.Collections;
using System.Collections.Generic;
using P31;
using UnityEngine;

/// <summary>
/// In-app purchases through the device's store (the billing service of the store plug-in): the store is asked for the gem
/// packs the segment parameters name and its answer fills the catalogue; a purchase is recorded with the server as
/// pending before the store is asked to take the payment.
/// </summary>
public class PurchaseController
{
	public delegate void BillingReadyFunc(List<string> availableProducts);

	private static PurchaseController g_instance = null;

	private ProductCatalogue m_catalogue = new ProductCatalogue();
	private string m_source = string.Empty;
	private string m_buying = null;

	public static PurchaseController Instance()
	{
		if (g_instance == null)
		{
			g_instance = new PurchaseController();
		}
		return g_instance;
	}

	public ProductCatalogue GetCatalogue()
	{
		return m_catalogue;
	}

	public void EnterPurchaseScreen(BillingReadyFunc billingReady, string source)
	{
		m_source = source;
		StoreBilling.QueryProducts(SegmentParams.Instance().m_iapParams.GetPacks(), delegate(List<StoreProduct> products)
		{
			m_catalogue.Clear();
			foreach (StoreProduct product in products)
			{
				m_catalogue.AddProduct(product.m_id, product.m_price, product.m_title);
			}
			List<string> available = m_catalogue.GetProductList().FindAll(m_catalogue.IsAvailableForPurchase);
			Debug.Log("In-app store offers: " + string.Join(", ", available.ToArray()));
			if (billingReady != null)
			{
				billingReady(available);
			}
		});
	}

	// One purchase at a time. The server keeps the purchase's data before the store takes a payment, so that a payment
	// the store completes can be credited even if the game stops meanwhile.
	public void Purchase(string productId)
	{
		if (m_buying != null || !m_catalogue.IsAvailableForPurchase(productId))
		{
			return;
		}
		m_buying = productId;
		Hashtable data = new Hashtable();
		data["productId"] = productId;
		data["price"] = m_catalogue.GetPrice(productId);
		data["payload"] = Guid.NewGuid().ToString("N");
		data["source"] = m_source;
		MessageDialog.Show(Localization.Get("TEXT_IAP_Store_Connecting"), 0f, false, null);
		new CreatePendingPurchaseLogic(MiniJSON.JsonEncode(data)).Submit(delegate(TransactionLogic logic)
		{
			if (logic.HasSucceded())
			{
				StoreBilling.Purchase(productId, (string)data["payload"], Unpaid);
			}
			else
			{
				Unpaid(productId, "not recorded by the server");
			}
		});
	}

	private void Unpaid(string productId, string reason)
	{
		Debug.Log("Purchase of " + productId + " ended unpaid (" + reason + "); gems held " + PlayerData.GetResourceInventory().GetGems());
		m_buying = null;
		if (FEScreenManager.Instance().IsAtScreen("MessageDialog"))
		{
			FEScreenManager.Instance().PopScreen();
		}
	}

	// Looks for purchases the store completed but the game has not credited; the store stand-in completes none.
	public void CheckForPurchases()
	{
	}
}
