using System.Collections.Generic;
using UnityEngine;

// The "ShopGems" screen: one button per gem pack (GemsPackIAP below it); only the packs the store
// offers are shown, with the store's title and price, or with saleOnly only those of them on sale now.
public class ShopGemsScreen : MonoBehaviour
{
	private List<string> m_availableProducts = new List<string>();
	private bool m_saleOnly;

	// Called before the screen is entered, with the product IDs the store can sell.
	public void Init(List<string> availableProducts, bool saleOnly)
	{
		m_availableProducts = availableProducts ?? new List<string>();
		m_saleOnly = saleOnly;
	}

	private void OnTransitionToScreenStarted()
	{
		IAPParams iapParams = SegmentParams.Instance().m_iapParams;
		ProductCatalogue catalogue = PurchaseController.Instance().GetCatalogue();
		foreach (GemsPackIAP pack in GetComponentsInChildren<GemsPackIAP>(true))
		{
			bool shown = m_availableProducts.Contains(pack.m_productId);
			if (m_saleOnly)
			{
				shown = shown && iapParams.IsSaleActive() && iapParams.IsSaleItem(pack.m_productId);
			}
			pack.gameObject.SetActive(shown);
			GameObjectUtils.GetChildComponent<UILabel>(pack.transform, "Title").text = catalogue.GetTitle(pack.m_productId);
			GameObjectUtils.GetChildComponent<UILabel>(pack.transform, "Price").text = catalogue.GetPrice(pack.m_productId);
		}
	}

	private void OnBackButton()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
