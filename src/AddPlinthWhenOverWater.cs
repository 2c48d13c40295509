using UnityEngine;

// Stands a map object on a plinth (the prefab at PLINTH_PREFAB) while its placer reports it over water.
public class AddPlinthWhenOverWater : MonoBehaviour
{
	private const string PLINTH_PREFAB = "Buildings/Placement/Plinth";

	private GameObject m_plinth;

	private void OnOverWater(bool overWater)
	{
		if (overWater && m_plinth == null)
		{
			m_plinth = GameObjectUtils.InstanitateUnderParent(transform, PLINTH_PREFAB);
			if (m_plinth == null)
			{
				return;
			}
			m_plinth.name = "Plinth";
		}
		if (m_plinth != null)
		{
			m_plinth.SetActive(overWater);
		}
	}
}
