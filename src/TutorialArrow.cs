/*
 * Points a tutorial arrow at a target of a chosen kind: a screen element, a building, a spawn
 * point, a salvage object or a farm icon. The constructor stores the names. SetupArrow looks the
 * target up in the live scene and hands it to SetupScreenArrow or SetupWorldArrow, which place,
 * rotate and show the arrow. GetTarget stays null until a lookup succeeds.
 */
using UnityEngine;

public class TutorialArrow
{
	public enum eType
	{
		SCREEN,

		BUILDING,

		SPAWN_POINT,

		SALVAGE,

		FARMING_UI,

		NONE
	}

	private string m_screenName;

	private string m_screenChild;

	private string m_screenGrandChild;

	private string m_buildingName;

	private string m_spawnPointName;

	private string m_salvageName;

	private Transform m_target;

	private eType m_targetType;

	/// <summary>
	/// Only the fields for the given kind are filled. FARMING_UI reuses m_buildingName because its
	/// target is found through a building. NONE stores nothing.
	/// </summary>
	public TutorialArrow(eType type, string root, string child = null, string grandChild = null)
	{
		if (type == eType.SCREEN)
		{
			m_screenName = root;
			m_screenChild = child;
			m_screenGrandChild = grandChild;
		}
		else if (type == eType.BUILDING)
		{
			m_buildingName = root;
		}
		else if (type == eType.SPAWN_POINT)
		{
			m_spawnPointName = root;
		}
		else if (type == eType.SALVAGE)
		{
			m_salvageName = root;
		}
		else if (type == eType.FARMING_UI)
		{
			m_buildingName = root;
		}
		m_targetType = type;
	}

	public Transform GetTarget()
	{
		return m_target;
	}

	public eType GetTargetType()
	{
		return m_targetType;
	}

	public void SetupArrow(GameObject arrow, Camera screenCamera)
	{
		if (m_targetType == eType.SCREEN)
		{
			FEScreen screen = FEScreenManager.Instance().FindScreen(m_screenName);
			Transform transform = (screen != null) ? screen.transform : null;
			// Each level falls back to the last transform found: a missing grandchild leaves the
			// arrow on the child. A missing screen passes null, and SetupScreenArrow then does
			// nothing.
			if ((bool)transform && !string.IsNullOrEmpty(m_screenChild))
			{
				Transform childTransform = GameObjectUtils.FindChildTransform(transform, m_screenChild);
				if ((bool)childTransform)
				{
					transform = childTransform;
					if (!string.IsNullOrEmpty(m_screenGrandChild))
					{
						Transform grandChildTransform = GameObjectUtils.FindChildTransform(transform, m_screenGrandChild);
						if ((bool)grandChildTransform)
						{
							transform = grandChildTransform;
						}
					}
				}
			}
			SetupScreenArrow(transform, arrow, screenCamera);
		}
		else if (m_targetType == eType.BUILDING)
		{
			Transform trans = GameObjectUtils.FindChildTransformContainingString(BuildingsController.Instance().transform, m_buildingName);
			SetupWorldArrow(trans, arrow, screenCamera);
		}
		else if (m_targetType == eType.SPAWN_POINT)
		{
			// Among children whose name contains m_spawnPointName, this keeps the one nearest the
			// world origin, since sqrMagnitude of a position is its squared distance from zero.
			Transform nearestSpawnPoint = null;
			float nearestDistSq = float.MaxValue;
			for (int i = 0; i < SpawnPointsContainer.Instance().transform.childCount; i++)
			{
				Transform child = SpawnPointsContainer.Instance().transform.GetChild(i);
				if (child.name.Contains(m_spawnPointName))
				{
					float sqrMagnitude = child.position.sqrMagnitude;
					if (sqrMagnitude < nearestDistSq)
					{
						nearestDistSq = sqrMagnitude;
						nearestSpawnPoint = child;
					}
				}
			}
			if ((bool)nearestSpawnPoint)
			{
				SetupWorldArrow(nearestSpawnPoint, arrow, screenCamera);
			}
		}
		else if (m_targetType == eType.SALVAGE)
		{
			Transform salvageTransform = GameObjectUtils.FindChildTransformContainingString(SalvageController.Instance().transform, m_salvageName);
			SetupWorldArrow(salvageTransform, arrow, screenCamera);
		}
		else if (m_targetType == eType.FARMING_UI)
		{
			Transform buildingTransform = GameObjectUtils.FindChildTransformContainingString(BuildingsController.Instance().transform, m_buildingName);
			FarmMapObject farmMapObject = GameObjectUtils.FindComponentInParents(buildingTransform, typeof(FarmMapObject)) as FarmMapObject;
			// Points at the FarmingIcon child of the building's FarmMapObject parent, in screen
			// space.
			SetupScreenArrow(GameObjectUtils.FindChildTransformContainingString(farmMapObject.transform, "FarmingIcon"), arrow, screenCamera);
		}
	}

	private void SetupScreenArrow(Transform trans, GameObject arrow, Camera screenCamera)
	{
		// A missing target leaves the arrow's active state and m_target unchanged.
		if ((bool)trans)
		{
			Vector3 position = trans.position;
			Vector2 screenCentre = new Vector2(Screen.width / 2, Screen.height / 2);
			Vector2 targetScreenPos = screenCamera.WorldToScreenPoint(position);
			// The arrow takes the target's world position, then its local z is zeroed so it sits
			// in its parent's plane.
			arrow.transform.position = position;
			Vector3 localPosition = arrow.transform.localPosition;
			localPosition.z = 0f;
			arrow.transform.localPosition = localPosition;
			Vector3 eulerAngles = arrow.transform.localRotation.eulerAngles;
			// The angle follows the direction from screen centre to target. For example, a target
			// at (1500,540) on a 1920x1080 screen gives (540,0).
			eulerAngles.z = MathUtils.AngleBetween(Vector2.right, targetScreenPos - screenCentre);
			arrow.transform.localRotation = Quaternion.Euler(eulerAngles);
			arrow.SetActive(true);
			m_target = trans;
		}
	}

	private void SetupWorldArrow(Transform trans, GameObject arrow, Camera screenCamera)
	{
		if ((bool)trans)
		{
			Vector3 position = trans.position;
			Vector2 screenCentre = new Vector2(Screen.width / 2, Screen.height / 2);
			// The main camera projects the world target to the screen, and screenCamera maps that
			// screen point back into the arrow's space.
			Vector2 targetScreenPos = Camera.main.WorldToScreenPoint(position);
			arrow.transform.position = screenCamera.ScreenToWorldPoint(targetScreenPos);
			Vector3 eulerAngles = arrow.transform.localRotation.eulerAngles;
			eulerAngles.z = MathUtils.AngleBetween(Vector2.right, targetScreenPos - screenCentre);
			arrow.transform.localRotation = Quaternion.Euler(eulerAngles);
			arrow.SetActive(true);
			m_target = trans;
		}
	}
}
