using UnityEngine;

// Sends the pointer's presses, drags and clicks to what it hits on the current screen (or under the
// roots of the screen's external input receivers), in NGUI's messages: OnPress, OnSelect, OnDrag, OnClick.
// A press that hits nothing goes to the screen itself, drags as OnDragGesture too. The back key (Escape)
// is broadcast to the current screen as OnBackButton.
public class FEScreenManagerInput : MonoBehaviour
{
	// Pixels a press may move and still end in a click.
	public float m_maxClickMove = 10f;

	private static FEScreenManagerInput g_instance = null;

	private bool m_inputEnabled = true;
	private bool m_pressed;
	private bool m_clicksCancelled;
	private Vector3 m_pressPosition;
	private Vector3 m_lastPosition;
	private GameObject m_pressedObject;
	private GameObject m_selected;

	public static FEScreenManagerInput Instance()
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

	private void Update()
	{
		if (!m_inputEnabled)
		{
			return;
		}
		FEScreenManager manager = FEScreenManager.Instance();
		if (Input.GetKeyDown(KeyCode.Escape) && manager != null && manager.GetCurrentScreen() != null && !manager.IsTransitioning())
		{
			manager.GetCurrentScreen().BroadcastMessage("OnBackButton", SendMessageOptions.DontRequireReceiver);
		}
		bool down = Input.GetMouseButton(0);
		Vector3 position = GetActionPosition();
		if (down && !m_pressed)
		{
			m_pressed = true;
			m_clicksCancelled = false;
			m_pressPosition = position;
			m_pressedObject = Raycast(position);
			SetSelectedGameObject(m_pressedObject);
			Send("OnPress", true);
		}
		else if (down && position != m_lastPosition)
		{
			Vector2 delta = new Vector2(position.x - m_lastPosition.x, position.y - m_lastPosition.y);
			Send("OnDrag", delta);
			if (m_pressedObject == null)
			{
				Send("OnDragGesture", delta);
			}
		}
		else if (!down && m_pressed)
		{
			Release();
		}
		m_lastPosition = position;
	}

	public Vector3 GetActionPosition()
	{
		return Input.mousePosition;
	}

	// The press under way ends without a click.
	public void CancelClicks()
	{
		m_clicksCancelled = true;
	}

	// True, and no click, once the press has moved further than the squared distance (in pixels).
	public bool CancelClicksIfMovedTooFar(float sqrDistance = -1f)
	{
		if (sqrDistance < 0f)
		{
			sqrDistance = m_maxClickMove * m_maxClickMove;
		}
		bool moved = m_pressed && (GetActionPosition() - m_pressPosition).sqrMagnitude > sqrDistance;
		if (moved)
		{
			m_clicksCancelled = true;
		}
		return moved;
	}

	public void DisableInput()
	{
		m_inputEnabled = false;
		if (m_pressed)
		{
			m_clicksCancelled = true;
			Release();
		}
	}

	public void EnableInput()
	{
		m_inputEnabled = true;
	}

	public void SetSelectedGameObject(GameObject selected)
	{
		if (m_selected == selected)
		{
			return;
		}
		if (m_selected != null)
		{
			m_selected.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
		}
		m_selected = selected;
		if (m_selected != null)
		{
			m_selected.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Release()
	{
		m_pressed = false;
		Send("OnPress", false);
		if (!m_clicksCancelled)
		{
			Send("OnClick", null);
		}
		m_pressedObject = null;
	}

	private void Send(string message, object value)
	{
		GameObject target = m_pressedObject;
		if (target == null)
		{
			FEScreen screen = FEScreenManager.Instance() != null ? FEScreenManager.Instance().GetCurrentScreen() : null;
			target = screen != null ? screen.gameObject : null;
		}
		if (target != null)
		{
			target.SendMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	private GameObject Raycast(Vector3 position)
	{
		FEScreen screen = FEScreenManager.Instance() != null ? FEScreenManager.Instance().GetCurrentScreen() : null;
		if (screen == null)
		{
			return null;
		}
		GameObject hit = Raycast(position, screen.GetCamera(), screen.transform);
		foreach (FEScreen.ExternalInputReceiver receiver in screen.m_externalInputReceivers)
		{
			for (int i = 0; hit == null && receiver.m_roots != null && i < receiver.m_roots.Length; i++)
			{
				hit = Raycast(position, receiver.m_camera != null ? receiver.m_camera : screen.GetCamera(), receiver.m_roots[i]);
			}
		}
		return hit;
	}

	// The nearest collider below root that the camera draws.
	private GameObject Raycast(Vector3 position, Camera camera, Transform root)
	{
		if (camera == null || root == null)
		{
			return null;
		}
		Ray ray = camera.ScreenPointToRay(position);
		GameObject nearest = null;
		float nearestDistance = float.MaxValue;
		foreach (Collider c in root.GetComponentsInChildren<Collider>())
		{
			RaycastHit hit;
			if (c.enabled && (camera.cullingMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out hit, nearestDistance) && hit.distance < nearestDistance)
			{
				nearestDistance = hit.distance;
				nearest = c.gameObject;
			}
		}
		return nearest;
	}
}
