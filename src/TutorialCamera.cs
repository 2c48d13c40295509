/*
 * A coroutine that pans the base map camera to a tutorial target while keeping the camera's height
 * and angle. Move first picks the target by kind. It then shifts the camera by the gap between the
 * target and the ground point under the screen centre, and waits on the camera's transition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialCamera
{
	public enum eType
	{
		SPAWN_POINT,

		BUILDING,

		EMPTY_GARRISON
	}

	private eType m_type;

	private string m_targetName;

	private float m_speed = 1.25f;

	private Plane m_groundPlane = new Plane(Vector3.up, Vector3.zero);

	public TutorialCamera(eType type, string targetName = null)
	{
		m_type = type;
		m_targetName = targetName;
	}

	public IEnumerator Move()
	{
		Transform target = null;
		if (m_type == eType.SPAWN_POINT)
		{
			// Considers every spawn point regardless of m_targetName and keeps the one nearest the
			// world origin.
			float bestDistSq = float.MaxValue;
			int nextIndex;
			for (int i = 0; i < SpawnPointsContainer.Instance().transform.childCount; i = nextIndex)
			{
				Transform spawnPoint = SpawnPointsContainer.Instance().transform.GetChild(i);
				float sqrMagnitude = spawnPoint.position.sqrMagnitude;
				if (sqrMagnitude < bestDistSq)
				{
					bestDistSq = sqrMagnitude;
					target = spawnPoint;
				}
				nextIndex = i + 1;
			}
		}
		else if (m_type == eType.BUILDING)
		{
			target = GameObjectUtils.FindChildTransformContainingString(BuildingsController.Instance().transform, m_targetName);
		}
		else if (m_type == eType.EMPTY_GARRISON)
		{
			IList<GarrisonMapObject> instances = TrackedObject<GarrisonMapObject>.GetInstances();
			using (IEnumerator<GarrisonMapObject> enumerator = instances.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					GarrisonMapObject garrison = enumerator.Current;
					// Takes the first tracked garrison with no defending tanks. If there is none,
					// the camera does not move.
					if (garrison.GetGarrisonInstance().GetNumDefendingTanks() == 0)
					{
						target = garrison.transform;
						break;
					}
				}
			}
		}
		if ((bool)target)
		{
			Camera camera = BaseMapCamera.Instance().camera;
			Ray rayCameraCentre = new Ray(camera.transform.position, camera.transform.forward);
			float distanceToGround;
			// The view ray is cut with the y=0 plane. For example, a hit at (10,0,5) and a target
			// at (14,0,2) give an offset of (4,0,-3), which is added to the camera position.
			m_groundPlane.Raycast(rayCameraCentre, out distanceToGround);
			Vector3 centreGroundPos = rayCameraCentre.GetPoint(distanceToGround);
			Vector3 offset = target.position - centreGroundPos;
			Vector3 newPos = camera.transform.position + offset;
			yield return BaseMapCamera.Instance().TransitionTo(newPos, m_speed, false);
		}
	}
}
