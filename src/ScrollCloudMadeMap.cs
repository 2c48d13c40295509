/*
 * Sets up and drives a tiled map view for this screen. At transition start it applies zoom limits,
 * enables tile rendering, centres the map on m_startCoords at m_startZoom and selects the TopDown
 * camera keyframe. It then shifts the camera so the screen centre lands on the map centre's world
 * position. The background colour switches to m_cameraColor once the transition in ends and is
 * restored when the transition out begins.
 */
using UnityEngine;

public class ScrollCloudMadeMap : MonoBehaviour
{
	private MapCoord m_centreCoord;

	public int m_minZoom = 15;

	public int m_maxZoom = 3;

	public float m_startZoom = 10f;

	public MapCoord m_startCoords = new MapCoord();

	public Color m_cameraColor = new Color(0.404f, 0.517f, 0.051f);

	private Color m_cameraColorOld = Color.black;

	private void Start()
	{
	}

	private void OnTransitionToScreenStarted()
	{
		MapController.Instance().SetZoomExtents(m_minZoom, m_maxZoom);
		TileManager.Instance().SetTileRendering(enabled: true);
		SetMapCentre(m_startCoords);
		SetZoom(m_startZoom);
		CameraUseChildrenAsKeyframes.Instance().SetKeyframe("TopDown");
		float enter = 0f;
		Ray ray = Camera.main.ViewportPointToRay(Vector3.one * 0.5f);
		Plane plane = new Plane(Vector3.up, Vector3.zero);
		plane.Raycast(ray, out enter);
		Vector3 point = ray.GetPoint(enter);
		Vector3 centreWorldPos = MapUtils.MapToWorldPos(m_centreCoord);
		// The offset is measured on the ground plane between where the view centre hits and where
		// the map centre sits.
		Vector3 offset = point - centreWorldPos;
		Camera.main.transform.position -= offset;
	}

	private void OnTransitionToScreenFinished()
	{
		m_cameraColorOld = Camera.main.backgroundColor;
		Camera.main.backgroundColor = m_cameraColor;
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		Camera.main.backgroundColor = m_cameraColorOld;
	}

	private void SetMapCentre(MapCoord centreCoord)
	{
		m_centreCoord = centreCoord;
		MapController.Instance().SetCoords(m_centreCoord.Latitude, m_centreCoord.Longitude);
		MapController.Instance().BuildScrollableFeatures();
	}

	private void SetZoom(float zoom)
	{
		MapController.Instance().SetZoom(zoom, refreshAll: true);
	}

	private void OnZoom(float zoom)
	{
		float newZoom = MapController.Instance().GetZoom();
		// The gesture zoom is scaled by 1/100 and clamped to the controller's limits, so 50 raises
		// zoom by 0.5.
		newZoom += zoom / 100f;
		newZoom = Mathf.Clamp(newZoom, MapController.Instance().MinZoom(), MapController.Instance().MaxZoom());
		MapController.Instance().SetZoom(newZoom, refreshAll: false);
	}
}
