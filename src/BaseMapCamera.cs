using System.Collections;
using UnityEngine;

// The camera over a base. Its zoom runs from 0, high up (m_highY, looking along m_highLookDir), to 1,
// low down (m_lowY, looking along m_lowLookDir); height and look direction follow the zoom, and the
// ground point at the centre of the view is kept within the min/max centre view points.
public class BaseMapCamera : MonoBehaviour
{
	public float m_highY = 500f;
	public float m_lowY = 80f;
	public Vector3 m_highLookDir = new Vector3(0f, -1f, 0.25f);
	public Vector3 m_lowLookDir = new Vector3(0f, -0.6f, 1f);
	public Vector3 highCameraFocalPoint = Vector3.zero;
	public float minCentreViewPointX = -500f;
	public float maxCentreViewPointX = 500f;
	public float minCentreViewPointZ = -500f;
	public float maxCentreViewPointZ = 500f;
	public float m_currentZoom;

	private static BaseMapCamera g_instance = null;

	public static BaseMapCamera Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public float GetYForZoom(float zoom)
	{
		return Mathf.Lerp(m_highY, m_lowY, zoom);
	}

	public float GetZoomForY(float y)
	{
		return Mathf.InverseLerp(m_highY, m_lowY, y);
	}

	public Vector3 GetLookDirForZoom(float zoom)
	{
		return Vector3.Normalize(Vector3.Lerp(Vector3.Normalize(m_highLookDir), Vector3.Normalize(m_lowLookDir), zoom));
	}

	// Moves the camera sideways until the ground point at the centre of its view is in bounds.
	public void ConstrainCameraPos()
	{
		Vector3 forward = transform.forward;
		if (forward.y >= 0f)
		{
			return;
		}
		Vector3 centre = transform.position - forward * (transform.position.y / forward.y);
		Vector3 clamped = new Vector3(Mathf.Clamp(centre.x, minCentreViewPointX, maxCentreViewPointX), centre.y, Mathf.Clamp(centre.z, minCentreViewPointZ, maxCentreViewPointZ));
		transform.position += clamped - centre;
	}

	public void SetPos(Vector3 position)
	{
		StopAllCoroutines();
		Place(position, false);
	}

	// Glides to the position over the time given, in seconds; constrain keeps the view in bounds on the way.
	public Coroutine TransitionTo(Vector3 position, float time, bool constrain)
	{
		StopAllCoroutines();
		return StartCoroutine(DoTransition(position, time, constrain));
	}

	private IEnumerator DoTransition(Vector3 target, float time, bool constrain)
	{
		Vector3 start = transform.position;
		for (float t = 0f; t < time; t += Time.deltaTime)
		{
			Place(Vector3.Lerp(start, target, Mathf.SmoothStep(0f, 1f, t / time)), constrain);
			yield return null;
		}
		Place(target, constrain);
	}

	private void Place(Vector3 position, bool constrain)
	{
		transform.position = position;
		m_currentZoom = GetZoomForY(position.y);
		transform.rotation = Quaternion.LookRotation(GetLookDirForZoom(m_currentZoom));
		if (constrain)
		{
			ConstrainCameraPos();
		}
	}
}
