using UnityEngine;

// Draws a ring at a defence's reach (a turret's range, a garrison's view range) while the player
// has the building selected.
public class ShowTargetRangeWhenSelected : MonoBehaviour
{
	private const int RING_SEGMENTS = 48;

	private float m_range;
	private BatchLineRenderer m_ring;

	public void OnSetTurretDefinition(TurretDefinition turretDef)
	{
		m_range = turretDef.m_range;
	}

	private void OnStartActiveBuilding()
	{
		float range = m_range;
		GarrisonMapObject garrison = GetComponent<GarrisonMapObject>();
		if (garrison != null)
		{
			GarrisonDefinition definition = BuildingStore.Instance().FindBuilding(garrison.GetGarrisonInstance().m_defID) as GarrisonDefinition;
			if (definition != null)
			{
				range = definition.m_viewRange;
			}
		}
		if (range <= 0f)
		{
			return;
		}

		if (m_ring == null)
		{
			GameObject ringObject = new GameObject("TargetRange");
			ringObject.transform.parent = transform;
			ringObject.transform.localPosition = Vector3.zero;
			ringObject.transform.localRotation = Quaternion.identity;
			ringObject.transform.localScale = Vector3.one;
			m_ring = ringObject.AddComponent<BatchLineRenderer>();
		}
		m_ring.gameObject.SetActive(true);
		m_ring.Clear();

		// The ring is built in the building's local space, so its scale is divided out.
		float radius = range / Mathf.Max(transform.lossyScale.x, 0.0001f);
		Vector3 prev = new Vector3(radius, 0f, 0f);
		for (int i = 1; i <= RING_SEGMENTS; i++)
		{
			float angle = i * 2f * Mathf.PI / RING_SEGMENTS;
			Vector3 point = new Vector3(Mathf.Cos(angle) * radius, 0f, Mathf.Sin(angle) * radius);
			m_ring.AddLine(prev, point, Color.white);
			prev = point;
		}
	}

	private void OnStopActiveBuilding()
	{
		if (m_ring != null)
		{
			m_ring.gameObject.SetActive(false);
		}
	}
}
