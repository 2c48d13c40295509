using System.Collections.Generic;
using UnityEngine;

// Airstrikes: with an air unit selected, pressing the map shows the confirm marker; once its
// animation confirms, a bomber of that unit type is sent at the point under the finger.
public class AirstrikeController : MonoBehaviour
{
	// Dragging more than this many pixels before the marker confirms cancels the airstrike.
	private const float DRAG_CANCEL_DISTANCE = 10f;

	private static AirstrikeController g_instance;

	private Dictionary<TankDefinition, Bomber> m_bombers = new Dictionary<TankDefinition, Bomber>();
	private bool m_launchAllowed;
	private bool m_frozen;
	private bool m_pending;
	private bool m_completed;
	private float m_dragDistance;

	public static AirstrikeController Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		g_instance = this;
	}

	void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void Init()
	{
		CancelAirstrike(true);
		m_launchAllowed = false;
		m_frozen = false;
		m_completed = false;
	}

	public void StartOfBattle()
	{
		m_frozen = false;
		m_completed = false;
	}

	public void SetIsLaunchAllowed(bool allowed)
	{
		m_launchAllowed = allowed;
	}

	// At the end of a battle pending strikes are dropped and bombers stop where they are.
	public void FreezeAirstrike()
	{
		m_frozen = true;
		CancelAirstrike(false);
		foreach (Bomber bomber in m_bombers.Values)
		{
			if (bomber != null)
			{
				bomber.enabled = false;
			}
		}
	}

	public void CancelAirstrike(bool removeBombers)
	{
		if (m_pending)
		{
			m_pending = false;
			ClearAirstrikeMarker();
		}
		if (removeBombers)
		{
			foreach (Bomber bomber in m_bombers.Values)
			{
				if (bomber != null)
				{
					Destroy(bomber.gameObject);
				}
			}
			m_bombers.Clear();
		}
	}

	public void ClearAirstrikeMarker()
	{
		if (ManualPathTargetUi.Instance() != null)
		{
			ManualPathTargetUi.Instance().CancelAirstrikeMarker();
		}
	}

	// One bomber per air unit type, made on first use from the unit's model.
	public Bomber GetBomber(TankDefinition tankDef)
	{
		Bomber bomber;
		if (m_bombers.TryGetValue(tankDef, out bomber) && bomber != null)
		{
			return bomber;
		}
		GameObject bomberObject = Instantiate(Resources.Load("Units/" + tankDef.m_modelName) as GameObject) as GameObject;
		bomberObject.transform.parent = transform;
		bomber = bomberObject.GetComponent<Bomber>();
		if (bomber == null)
		{
			bomber = bomberObject.AddComponent<Bomber>();
		}
		bomber.Init(tankDef);
		m_bombers[tankDef] = bomber;
		return bomber;
	}

	public bool HasAirstrikeCompleted()
	{
		return m_completed;
	}

	public void BomberFinished()
	{
		m_completed = true;
		BattleController.Instance().AirstrikeEnded();
	}

	private void OnPress(bool press)
	{
		if (press)
		{
			if (m_launchAllowed && !m_frozen && !m_pending && !BattleController.Instance().IsBattleFinished())
			{
				m_pending = true;
				m_dragDistance = 0f;
				ManualPathTargetUi.Instance().ShowAirstrikeMarker();
			}
		}
		else if (m_pending && ManualPathTargetUi.Instance().IsAirstrikeMarkerAnimating())
		{
			// Released before the marker confirmed.
			CancelAirstrike(false);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (m_pending)
		{
			m_dragDistance += delta.magnitude;
			if (m_dragDistance > DRAG_CANCEL_DISTANCE)
			{
				CancelAirstrike(false);
			}
		}
	}

	void Update()
	{
		if (!m_pending || ManualPathTargetUi.Instance().IsAirstrikeMarkerAnimating())
		{
			return;
		}
		m_pending = false;

		Ray ray = Camera.main.ScreenPointToRay(FEScreenManagerInput.Instance().GetActionPosition());
		float distance;
		if (!new Plane(Vector3.up, Vector3.zero).Raycast(ray, out distance))
		{
			return;
		}
		TankDefinition tankDef = BattleController.Instance().SpawnAirstrike();
		if (tankDef != null)
		{
			GetBomber(tankDef).Launch(ray.GetPoint(distance));
		}
	}
}
