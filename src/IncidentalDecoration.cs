using System.Collections.Generic;
using UnityEngine;

// A filler object (tree, rock...) placed round the base; it shrinks away while a building stands
// on it and grows back when the building moves off.
public class IncidentalDecoration : MonoBehaviour
{
	public float m_radius;
	public float m_scaleSpeed = 4f;

	private List<DraggableBuildingPlacer> m_overlapping = new List<DraggableBuildingPlacer>();
	private Vector3 m_fullScale;
	private float m_scale = 1f;

	void Awake()
	{
		m_fullScale = transform.localScale;
	}

	public void CheckIfOverlaps(IList<DraggableBuildingPlacer> buildings)
	{
		m_overlapping.Clear();
		foreach (DraggableBuildingPlacer building in buildings)
		{
			CheckIfOverlaps(building);
		}
	}

	// Checks one building, keeping what is known about the others.
	public void CheckIfOverlaps(DraggableBuildingPlacer building)
	{
		Vector3 offset = building.transform.position - transform.position;
		offset.y = 0f;
		float reach = m_radius + building.radiusBuildings;
		bool overlaps = offset.sqrMagnitude < reach * reach;
		if (overlaps && !m_overlapping.Contains(building))
		{
			m_overlapping.Add(building);
		}
		else if (!overlaps)
		{
			m_overlapping.Remove(building);
		}
	}

	public void SkipToEndState()
	{
		m_scale = TargetScale();
		transform.localScale = m_fullScale * m_scale;
	}

	private float TargetScale()
	{
		m_overlapping.RemoveAll(building => building == null);
		return (m_overlapping.Count > 0) ? 0f : 1f;
	}

	void Update()
	{
		float target = TargetScale();
		if (m_scale != target)
		{
			m_scale = Mathf.MoveTowards(m_scale, target, m_scaleSpeed * Time.deltaTime);
			transform.localScale = m_fullScale * m_scale;
		}
	}
}
