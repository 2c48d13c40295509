using UnityEngine;

/// <summary>
/// Marks a shop button as one gem pack, named by its store product ID.
/// </summary>
public class GemsPackIAP : MonoBehaviour
{
	public string m_productId = string.Empty;
}
