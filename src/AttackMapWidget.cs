using System.Collections.Generic;
using UnityEngine;

// The attack part of a rival base's map marker. Of the markers shown, the one nearest the centre of
// the view, within m_focusRadius of it (viewport units), has the focus; a marker is told
// OnFocusChanged(bool) when its focus changes. Its buttons, drawn over the map by the
// TransformToCameraSpace below it, pass their click on to the marker while this is enabled (the
// marker disables it while hidden).
public class AttackMapWidget : MonoBehaviour
{
	public float m_focusRadius = 0.2f;

	private static List<AttackMapWidget> g_shown = new List<AttackMapWidget>();

	private TransformToCameraSpace m_transformer;
	private bool m_focused;

	private void Awake()
	{
		m_transformer = GameObjectUtils.GetComponentInChildren<TransformToCameraSpace>(gameObject, true);
		foreach (UIButtonMessage button in GetComponentsInChildren<UIButtonMessage>(true))
		{
			if (button.target == null)
			{
				button.target = gameObject;
			}
		}
	}

	public TransformToCameraSpace GetTransformer()
	{
		return m_transformer;
	}

	private void OnEnable()
	{
		g_shown.Add(this);
	}

	private void OnDisable()
	{
		g_shown.Remove(this);
		SetFocused(false);
	}

	private void LateUpdate()
	{
		SetFocused(FindFocused() == this);
	}

	private static AttackMapWidget FindFocused()
	{
		Camera cam = Camera.main;
		if (cam == null)
		{
			return null;
		}
		AttackMapWidget nearest = null;
		float nearestDistance = float.MaxValue;
		Vector2 centre = new Vector2(0.5f, 0.5f);
		foreach (AttackMapWidget widget in g_shown)
		{
			Vector3 viewport = cam.WorldToViewportPoint(widget.transform.position);
			float distance = (new Vector2(viewport.x, viewport.y) - centre).magnitude;
			// Behind the camera is never in view.
			if (viewport.z > 0f && distance <= widget.m_focusRadius && distance < nearestDistance)
			{
				nearest = widget;
				nearestDistance = distance;
			}
		}
		return nearest;
	}

	private void SetFocused(bool focused)
	{
		if (focused != m_focused)
		{
			m_focused = focused;
			SendMessage("OnFocusChanged", focused, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Messages reach disabled scripts too, so a hidden marker's buttons are stopped here.
	private void OnAttackClicked()
	{
		if (enabled)
		{
			SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		}
	}
}
