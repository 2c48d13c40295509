using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Class for rendering POIs
/// </summary>
public class POIRenderer : MonoBehaviour
{
	/// <summary>
	/// Public fields can be overridden in the Inspector; m_poiDotScale cannot.
	/// </summary>
	public float m_poiBuildingScale = 0.005f;
	float m_poiDotScale = 0.01f;
	public float m_maxDotScaleZoom = 16f;
	public float m_minDotScaleZoom = 12f;
	GameObjectPool m_poiDotPool;

	public Transform parentObject;
	Vector3 m_initialLocalPosition;

	bool m_show;	


	/// <summary>
	/// Every POI the renderer knows about; each is also in exactly one of the inbound or
	/// out-of-bound lists.
	/// </summary>
	Dictionary<string, MapPOI> m_idToPOI = new Dictionary<string, MapPOI>(128);

	List<MapPOI> m_inboundPOIs = new List<MapPOI>(128);
	List<MapPOI> m_outOfBoundPOIs = new List<MapPOI>(128);

	Dictionary<string, GameObject> m_poiModels = new Dictionary<string, GameObject>(16);
	Dictionary<string, GameObject> m_poiDots = new Dictionary<string, GameObject>(16);

	Dictionary<MapPOI.eType, GameObject> m_prefabs = new Dictionary<MapPOI.eType, GameObject>();

	/// <summary>
	/// Placeholder until the first UpdateBounds or BuildPOIs; AddCachedPOI tests against it.
	/// </summary>
	MapBounds m_bounds = new MapBounds(Vector3.zero, Vector3.one);

	static POIRenderer g_instance = null;
	public static POIRenderer Instance()
	{
		return g_instance;
	}

	/// <summary>
	/// Init
	/// </summary>
	void Awake()
	{
		g_instance = this;

		m_initialLocalPosition = transform.localPosition;

		GameObject poiDot = Resources.Load("Widgets/POIDot") as GameObject;
		m_poiDotPool = new GameObjectPool(poiDot, transform, 0, true);
	}

	/// <summary>
	/// Shows/Hides the poi render
	/// </summary>
	/// <param name="show"></param>
	public void Show(bool show)
	{
		// Repeated calls with the same value do nothing, which keeps SetActive off objects that
		// were toggled elsewhere.
		if (m_show == show)
			return;

		m_show = show;

		foreach (KeyValuePair<string, GameObject> desc in m_poiModels)
		{
			desc.Value.SetActive(m_show);
		}

		foreach (KeyValuePair<string, GameObject> desc in m_poiDots)
		{
			desc.Value.SetActive(m_show);
		}
	}

	/// <summary>
	/// Clear
	/// </summary>
	public void Clear(bool deleteGameobjects = true)
	{
		// Clears only the bookkeeping; with deleteGameobjects false, the models and dots stay and
		// lose their POI lookup.
		m_inboundPOIs.Clear();
		m_outOfBoundPOIs.Clear();
		m_idToPOI.Clear();

		UpdateStats();

		if(deleteGameobjects)
			DeletePOIModels();
	}

	/// <summary>
	/// Destroys all the poi models
	/// </summary>
	public void DeletePOIModels()
	{
		foreach (KeyValuePair<string, GameObject> desc in m_poiModels)
		{
			Destroy(desc.Value);
		}

		m_poiModels.Clear();

		foreach (KeyValuePair<string, GameObject> desc in m_poiDots)
		{
			m_poiDotPool.ReturnToPool(desc.Value);
		}

		m_poiDots.Clear();
	}

	/// <summary>
	/// Updates the bounds
	/// </summary>
	/// <param name="bounds"></param>
	public void UpdateBounds(MapBounds bounds)
	{
		m_bounds = bounds;

		// make an inbound list and see if it should be added
		for (int i = m_outOfBoundPOIs.Count - 1; i >= 0; i--)
		{
			if (m_bounds.Contains(m_outOfBoundPOIs[i].coord))
			{
				AddInBoundsPOI(m_outOfBoundPOIs[i]);
				m_outOfBoundPOIs.RemoveAt(i);
			}
		}

		for (int i = m_inboundPOIs.Count - 1; i >= 0; i--)
		{
			if (!m_bounds.Contains(m_inboundPOIs[i].coord))
			{
				// Added to the out list before removal, so the POI is never missing from both
				// lists.
				m_outOfBoundPOIs.Add(m_inboundPOIs[i]);
				RemoveInBoundsPOI(m_inboundPOIs[i]);
			}
		}

		RepositionCachedPOIs();
	}

	/// <summary>
	/// Adds an in bounds POI
	/// </summary>
	public void AddCachedPOI(MapPOI poi)
	{
		// Duplicate ids are ignored; the same id with a different object fails the assert and the
		// new object is discarded.
		MapPOI existing;
		if (m_idToPOI.TryGetValue(poi.id, out existing))
		{
			// it must be the same address
			Assert.Test(poi == existing, "POI Changed");
			return;
		}

		m_idToPOI.Add(poi.id, poi);

		if (m_bounds.Contains(poi.coord))
		{
			AddInBoundsPOI(poi);
		}
		else
		{
			m_outOfBoundPOIs.Add(poi);
		}
	}

	public GameObject GetPOIModel(string id)
	{
		GameObject model;
		if (m_poiModels.TryGetValue(id, out model))
		{
			return model;
		}
		return null;
	}

	/// <summary>
	/// Handles the poi model
	/// </summary>
	public GameObject CreatePOIModel(MapPOI poi)
	{
		Assert.Test(!m_poiModels.ContainsKey(poi.id), "POI Model already exists");

		GameObject prefab;
		// Prefabs are cached per type, including the fallback, so a missing resource is looked up
		// and logged only once per type.
		if (!m_prefabs.TryGetValue(poi.type, out prefab))
		{
			prefab = Resources.Load("Buildings/POI/" + poi.GetPrefabName()) as GameObject;
			if (prefab == null)
			{
				Debug.Log("Unable to find prefab: Buildings/POI/" + poi.GetPrefabName());
				prefab = Resources.Load("Maps/POI/Prefabs/pub") as GameObject;
			}
			m_prefabs[poi.type] = prefab;
		}

		// Models are not pooled, unlike dots; they are destroyed when removed.
		GameObject newModel = Instantiate(prefab) as GameObject;
		newModel.name = poi.name + " (" + poi.typeName + ")";
		newModel.transform.parent = parentObject;

		newModel.transform.position = MapUtils.MapToWorldPos(poi.coord);
		newModel.transform.localScale = Vector3.one * m_poiBuildingScale;
		newModel.transform.rotation = Quaternion.identity;

		m_poiModels.Add(poi.id, newModel);

		return newModel;
	}

	/// <summary>
	/// Destroys the poi model with the given id
	/// </summary>
	public void DestroyPOIModel(string id)
	{
		// find the model
		GameObject obj;
		if (m_poiModels.TryGetValue(id, out obj))
		{
			Destroy(obj);
			m_poiModels.Remove(id);
		}
	}

	/// <summary>
	/// Adds a poi to the inbounds list
	/// </summary>
	/// <param name="poi"></param>
	void AddInBoundsPOI(MapPOI poi)
	{
		Assert.Test(!m_inboundPOIs.Contains(poi), "POI Already in bounds");

		m_inboundPOIs.Add(poi);

		// node 
		GameObject poiDot = m_poiDotPool.Instantiate();
		poiDot.name = "DOT " + poi.name + " (" + poi.typeName + ")";
		poiDot.transform.parent = parentObject;

		poiDot.transform.position = MapUtils.MapToWorldPos(poi.coord);
		poiDot.transform.localScale = CalculateDotScale();
		poiDot.transform.rotation = Quaternion.identity;

		poiDot.SetActive(m_show);

		m_poiDots.Add(poi.id, poiDot);
	}

	/// <summary>
	/// Removes a poi from the inbounds list
	/// </summary>
	void RemoveInBoundsPOI(MapPOI poi)
	{
		Assert.Test(m_inboundPOIs.Contains(poi), "POI not in bounds");

		m_inboundPOIs.Remove(poi);
		GameObject poiDot;
		if (m_poiDots.TryGetValue(poi.id, out poiDot))
		{
			m_poiDotPool.ReturnToPool(poiDot);
			m_poiDots.Remove(poi.id);
		}
	}

	/// <summary>
	/// Removes a cached poi
	/// </summary>
	/// <param name="poi"></param>
	public void RemoveCachedPOI(MapPOI poi)
	{
		GameObject obj;
		if (m_poiModels.TryGetValue(poi.id, out obj))
		{
			m_poiModels.Remove(poi.id);
			Destroy(obj);
		}

		GameObject dot;
		if (m_poiDots.TryGetValue(poi.id, out dot))
		{
			m_poiDots.Remove(poi.id);
			// Here the dot is destroyed rather than returned to the pool, so the pool does not get
			// it back.
			Destroy(dot);
		}

		m_outOfBoundPOIs.Remove(poi);
		m_inboundPOIs.Remove(poi);
		m_idToPOI.Remove(poi.id);

		UpdateStats();
	}

	/// <summary>
	/// Builds the objects from the collections of pois
	/// </summary>
	/// <param name="poiTiles"></param>
	/// <param name="bounds"></param>
	public void BuildPOIs(List<MapTilePOI> poiTiles, MapBounds bounds)
	{
		// reset the local position
		transform.localPosition = m_initialLocalPosition;
		Clear(true);
		m_bounds = bounds;

		// make sure there's enough object for this tile and the next one
		m_poiDotPool.EnsureSize(32, true);

		foreach (MapTilePOI t in poiTiles)
		{
			foreach (MapPOI poi in t.POIs.Values)
			{
				AddCachedPOI(poi);
			}
		}
	}

	void RepositionCachedPOIs()
	{
		// reposition poi models
		foreach (KeyValuePair<string, GameObject> desc in m_poiModels)
		{
			if (desc.Value != null)
			{
				// Throws if a model's id is not in m_idToPOI, for example after Clear(false).
				MapPOI poi = m_idToPOI[desc.Key];
				// Offset by the parent's local position, so models stay fixed on the map while the
				// parent moves.
				desc.Value.transform.localPosition = MapUtils.MapToLocalPos(poi.coord) - parentObject.localPosition;
			}
		}

		// reposition poi dots
		Vector3 scale = CalculateDotScale();
		foreach (KeyValuePair<string, GameObject> desc in m_poiDots)
		{
			if (desc.Value != null)
			{
				MapPOI poi = m_idToPOI[desc.Key];
				Transform trans = desc.Value.transform;

				trans.localPosition = MapUtils.MapToLocalPos(poi.coord) - parentObject.localPosition;
				trans.localScale = scale;
			}
		}
	}

	public MapPOI GetClosestPOI(Vector3 worldPosition)
	{
		MapCoord mapCoord = MapUtils.WorldToMapPos(worldPosition);

        MapPOI closestPOI = null;
        float closestDistance = float.MaxValue;
        foreach (MapPOI poi in m_inboundPOIs)
        {
            float xDelta = poi.coord.Latitude - mapCoord.Latitude;
            float yDelta = poi.coord.Longitude - mapCoord.Longitude;
            // Squared difference in degrees, not metres; fine for ranking nearby points but
            // stretched east-west away from the equator.
            float distanceSq = xDelta * xDelta + yDelta * yDelta;
            if (distanceSq < closestDistance)
            {
                closestPOI = poi;
                closestDistance = distanceSq;
            }
        }

        return closestPOI;
    }

	private Vector3 CalculateDotScale()
	{
		// InverseLerp clamps to 0..1: zoom 12 or below gives a zero scale, which hides the dot,
		// and 16 or above gives full size; zoom 14 gives 0.005.
		float zoomFactor = Mathf.InverseLerp(m_minDotScaleZoom, m_maxDotScaleZoom, MapController.Instance().GetZoom());
		return Vector3.one * m_poiDotScale * zoomFactor;
	}

	/// <summary>
	/// Updates the poi stats
	/// </summary>
	void UpdateStats()
	{
	}
}
