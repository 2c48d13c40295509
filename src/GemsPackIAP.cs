using UnityEngine;

/// <summary>
/// Marks a shop button as one gem pack, named by its store product ID; a tap buys the pack.
/// </summary>
public class GemsPackIAP : MonoBehaviour
{
	public string m_productId = string.Empty;

	private void OnClick()
	{
		PurchaseController.Instance().Purchase(m_productId);
	}
}
