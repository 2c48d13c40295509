using UnityEngine;

// Stands in for a screen whose content is loaded only when first needed: the proxy is a screen of the
// same name, and loading puts the prefab at m_screenPrefab (a Resources path) in its place.
public class FEScreenProxy : MonoBehaviour
{
	public string m_screenPrefab = string.Empty;

	private bool m_loaded;

	public void ForceScreenLoad()
	{
		if (m_loaded)
		{
			return;
		}
		m_loaded = true;
		GameObject prefab = Resources.Load(m_screenPrefab) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("FEScreenProxy: no screen prefab at " + m_screenPrefab + " for " + name);
			return;
		}
		GameObject screen = Instantiate(prefab) as GameObject;
		screen.SetActive(gameObject.activeSelf);
		screen.transform.parent = transform.parent;
		screen.transform.localPosition = transform.localPosition;
		screen.transform.localRotation = transform.localRotation;
		screen.transform.localScale = transform.localScale;
		screen.layer = gameObject.layer;
		// The proxy gives up its name at once, as it is only destroyed at the end of the frame.
		screen.name = name;
		name = name + " (proxy)";
		Destroy(gameObject);
	}
}
