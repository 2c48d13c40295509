/*
 * Keeps unit GameObjects as children of this object, keyed by uid, with lookup in both directions.
 * It forwards battle-end messages and destruction to the children. It also records each unit's
 * position as a replay event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitsContainer : MonoBehaviour
{
    private static UnitsContainer g_instance;
    private Dictionary<int, GameObject> m_units = new Dictionary<int, GameObject>();

    public static UnitsContainer Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Duplicates are only logged. A repeated uid overwrites the entry while the old object stays a
    /// child, and the same tank under a new uid ends up with two keys.
    /// </summary>
    public void AddUnit(GameObject tank, int uid)
    {
        if (m_units.ContainsKey(uid))
        {
            Debug.LogError("ERROR: trying to add a tank with a non-unique id!", tank);
        }
        if (m_units.ContainsValue(tank))
        {
            Debug.LogError("ERROR: trying to add an existing tank!", tank);
        }
        tank.transform.parent = base.transform;
        m_units[uid] = tank;
    }

    public int GetNumUnits()
    {
        return m_units.Count;
    }

    /// <summary>
    /// An unknown uid logs an error and returns null.
    /// </summary>
    public GameObject GetUnit(int uid)
    {
        if (m_units.ContainsKey(uid))
        {
            return m_units[uid];
        }
        Debug.LogError("ERROR: cannot return unit for unknown UID: " + uid, base.gameObject);
        return null;
    }

    /// <summary>
    /// Linear scan that returns the first key mapped to the tank, or -1 with a warning.
    /// </summary>
    public int GetUid(GameObject tank)
    {
        foreach (KeyValuePair<int, GameObject> pair in m_units)
        {
            if (pair.Value == tank)
            {
                return pair.Key;
            }
        }
        Debug.LogWarning("WARNING: cannot return UID for unknown unit: " + tank.name, tank);
        return -1;
    }

    public void OnBattleEnd()
    {
        // Goes to every child, including children never registered through AddUnit.
        GameObjectUtils.SendMessageToChildren(base.transform, "OnBattleEnd", false);
    }

    public void DestroyAll()
    {
        // The map is cleared first; the children themselves are destroyed at the end of the frame.
        m_units.Clear();
        foreach (Transform child in base.transform)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    public void RecordUnitPositions()
    {
        // The same list is cleared and refilled for each unit and passed to every RecordEvent
        // call. Each registered unit must carry a PathToObject.
        List<object> eventData = new List<object>();

        foreach (KeyValuePair<int, GameObject> pair in m_units)
        {
            GameObject tank = pair.Value;

            eventData.Clear();
            eventData.Add(pair.Key);
            eventData.Add(tank.transform.position);
            // Only the local yaw is recorded, alongside the uid, world position and waypoint
            // index.
            eventData.Add(tank.transform.localEulerAngles.y);
            eventData.Add(tank.GetComponent<PathToObject>().GetWaypointIndex());

            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(), null, "SetUnitPosition", eventData);
        }
    }
}
