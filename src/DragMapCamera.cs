/*
 * Turns drag and zoom gestures into movements of the base map camera, working in world space by
 * raycasting screen points onto the y = 0 ground plane. A drag moves the camera by the ground
 * distance between the previous and current touch points. A zoom gesture start records a target
 * ground point and a matching start point. Each zoom step then changes the zoom value shared on
 * BaseMapCamera, re-aims the camera and places it at that zoom's height. Gestures are ignored when
 * the component is disabled or its screen is not current, unless a persistent tutorial overlay is
 * shown.
 */
using UnityEngine;

public class DragMapCamera : MonoBehaviour
{
	private FEScreen m_screen;

	private Plane m_groundPlane;

	private Vector3 m_targetGroundPos;

	private Vector3 m_startGroundPos;

	/// <summary>
	/// m_minZoom and m_maxZoom bound BaseMapCamera.m_currentZoom: zooming out stops at m_minZoom
	/// and zooming in stops at m_maxZoom.
	/// </summary>
	public float m_minZoom;

	private TutorialMessageScreen m_tutorialMessageScreen;

	public float m_maxZoom = 1f;

	private BaseMapCamera m_baseMapCamera;

	private Camera m_camera;

	private Transform m_transform;

	private void Awake()
	{
		m_groundPlane = new Plane(Vector3.up, Vector3.zero);
		m_screen = base.gameObject.GetComponent<FEScreen>();
		m_tutorialMessageScreen = FEScreenManager.Instance().FindScreen("TutorialOverlay").GetComponent<TutorialMessageScreen>();
	}

	private void Start()
	{
		m_baseMapCamera = BaseMapCamera.Instance();
		m_camera = m_baseMapCamera.camera;
		m_transform = m_baseMapCamera.transform;
	}

	private bool AllowGestures()
	{
		if (!base.enabled)
		{
			return false;
		}
		if ((bool)m_screen && FEScreenManager.Instance().GetCurrentScreen() != m_screen && (m_tutorialMessageScreen == null || !m_tutorialMessageScreen.IsPersistant()))
		{
			return false;
		}
		return true;
	}

	private void OnDragGesture(Vector2 delta)
	{
		if (!AllowGestures())
		{
			return;
		}
		float enter = 0f;
		Vector3 actionPosition = FEScreenManagerInput.Instance().GetActionPosition();
		Ray ray = m_camera.ScreenPointToRay(actionPosition);
		m_groundPlane.Raycast(ray, out enter);
		Vector3 point = ray.GetPoint(enter);
		Vector3 previousTouch = actionPosition - new Vector3(delta.x, delta.y);
		Ray previousRay = m_camera.ScreenPointToRay(previousTouch);
		m_groundPlane.Raycast(previousRay, out enter);
		Vector3 previousPoint = previousRay.GetPoint(enter);
		// The offset runs from the current ground point to the previous one, so the ground follows
		// the finger: dragging right moves the camera left.
		Vector3 panOffset = previousPoint - point;
		Ray ray3 = Camera.main.ScreenPointToRay(new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2), 0f));
		m_groundPlane.Raycast(ray3, out enter);
		m_transform.Translate(panOffset, Space.World);
		m_baseMapCamera.ConstrainCameraPos();
	}

	private void OnZoomGestureStart()
	{
		if (!AllowGestures())
		{
			return;
		}
		float enter = 0f;
		Vector3 actionPosition = FEScreenManagerInput.Instance().GetActionPosition();
		Ray ray = m_camera.ScreenPointToRay(actionPosition);
		m_groundPlane.Raycast(ray, out enter);
		m_targetGroundPos = ray.GetPoint(enter);
		// The target is clamped to the camera's allowed centre area, so zooming in cannot pull the
		// view outside it.
		m_targetGroundPos.x = Mathf.Clamp(m_targetGroundPos.x, m_baseMapCamera.minCentreViewPointX, m_baseMapCamera.maxCentreViewPointX);
		m_targetGroundPos.z = Mathf.Clamp(m_targetGroundPos.z, m_baseMapCamera.minCentreViewPointZ, m_baseMapCamera.maxCentreViewPointZ);
		Ray centreRay = m_camera.ViewportPointToRay(Vector3.one * 0.5f);
		m_groundPlane.Raycast(centreRay, out enter);
		Vector3 centrePoint = centreRay.GetPoint(enter);
		// The start point is chosen so that lerping from it to the target by the current zoom
		// gives the current centre. For example, with target x 10, centre x 6 and zoom 0.5, start
		// x = 10 - 4 / 0.5 = 2, and Lerp(2, 10, 0.5) = 6.
		m_startGroundPos = m_targetGroundPos - (m_targetGroundPos - centrePoint) / (1f - m_baseMapCamera.m_currentZoom);
	}

	private void OnZoomGesture(float zoom)
	{
		if (!AllowGestures())
		{
			return;
		}
		float enter = 0f;
		Ray ray = m_camera.ViewportPointToRay(Vector3.one * 0.5f);
		float oldZoom = m_baseMapCamera.m_currentZoom;
		if (zoom < 0f)
		{
			if (m_baseMapCamera.m_currentZoom <= m_minZoom)
			{
				return;
			}
			// The gesture amount is scaled by 1/500, so -50 lowers zoom by 0.1; the result is then
			// clamped to m_minZoom.
			m_baseMapCamera.m_currentZoom += zoom / 500f;
			m_baseMapCamera.m_currentZoom = Mathf.Max(m_baseMapCamera.m_currentZoom, m_minZoom);
		}
		else if (zoom > 0f)
		{
			if (m_baseMapCamera.m_currentZoom >= m_maxZoom)
			{
				return;
			}
			m_baseMapCamera.m_currentZoom += zoom / 500f;
			m_baseMapCamera.m_currentZoom = Mathf.Min(m_baseMapCamera.m_currentZoom, m_maxZoom);
		}
		// No change, such as being already at a limit or a zero gesture, skips re-aiming and
		// repositioning.
		if (oldZoom == m_baseMapCamera.m_currentZoom)
		{
			return;
		}
		Vector3 lookDirForZoom = m_baseMapCamera.GetLookDirForZoom(m_baseMapCamera.m_currentZoom);
		m_transform.rotation = Quaternion.LookRotation(lookDirForZoom);
		float yForZoom = m_baseMapCamera.GetYForZoom(m_baseMapCamera.m_currentZoom);
		if (zoom < 0f)
		{
			m_groundPlane.Raycast(ray, out enter);
			Vector3 point = ray.GetPoint(enter);
			Assert.Test(oldZoom != 0f, "oldZoomScale zero");
			Assert.Test(lookDirForZoom.y != 0f, "lookDir.y zero");
			// Zooming out moves the current centre point toward the high camera focal point by the
			// fraction of zoom lost. Going from 0.8 to 0.6 moves it a quarter of the way.
			Vector3 focusPoint = Vector3.Lerp(point, BaseMapCamera.Instance().highCameraFocalPoint, (oldZoom - m_baseMapCamera.m_currentZoom) / oldZoom);
			// This solves focus.y + distance * lookDir.y = yForZoom, so the camera sits at the
			// zoom's height while looking through the focus point.
			float distance = (yForZoom - focusPoint.y) / lookDirForZoom.y;
			m_transform.position = focusPoint + distance * lookDirForZoom;
		}
		if (zoom > 0f)
		{
			// Zooming in moves the focus from the start point toward the recorded target as zoom
			// rises, reaching the target at zoom 1.
			Vector3 focusPoint = Vector3.Lerp(m_startGroundPos, m_targetGroundPos, m_baseMapCamera.m_currentZoom);
			float distance = (yForZoom - focusPoint.y) / lookDirForZoom.y;
			m_transform.position = focusPoint + distance * lookDirForZoom;
			m_baseMapCamera.ConstrainCameraPos();
		}
	}
}
