/*
 * Keeps the registry of replayable objects by id and converts battle targets to and from integer
 * uids for replay parameters. ReplayableObject instances add and remove themselves as they are
 * enabled and disabled, and event playback looks them up by id. The registry methods go through
 * the single instance set in Awake; before it exists, they do nothing, return null or return
 * false.
 */
using UnityEngine;
using System.Collections.Generic;




public class ReplayUtils : MonoBehaviour
{	
	private Dictionary<int, ReplayableObject> m_replayableObjects = new Dictionary<int, ReplayableObject>();
	
	
	private static ReplayUtils g_instance = null;
	
	private void Awake()
	{
		g_instance = this;
	}
	
	
	
	
	
	public static void AddReplayableObject(ReplayableObject replayable)
	{
		if (replayable == null)
		{
			Debug.LogError("ERROR: cannot add null replayable object");
			return;
		}
		
		if (g_instance != null)
		{
			// A duplicate id logs an error, then the newer object replaces the old one.
			if (g_instance.m_replayableObjects.ContainsKey(replayable.m_id))
			{
				Debug.LogError("ERROR: replayable objects need unique ids");
			}
			g_instance.m_replayableObjects[replayable.m_id] = replayable;
		}
	}
	
	
	public static void RemoveReplayableObject(ReplayableObject replayable)
	{
		if ((replayable != null) && (g_instance != null) && g_instance.m_replayableObjects.ContainsKey(replayable.m_id))
		{
			g_instance.m_replayableObjects.Remove(replayable.m_id);
		}		
	}
	
	
	public static ReplayableObject GetReplayableObject(int id)
	{
		if (g_instance != null)
		{
			if (!g_instance.m_replayableObjects.ContainsKey(id))
			{
				Debug.LogError("ERROR: trying to replay an unknown object");
				return null;
			}
			
			return g_instance.m_replayableObjects[id]; 
		}
		
		return null;
	}
	
	
	public static bool IsValidReplayableObject(int id)
	{
		if (g_instance != null)
		{
			return g_instance.m_replayableObjects.ContainsKey(id);
		}		
		
		return false;
	}
	
	
	
	
	
	public static int TargetToUid(Transform trans)
	{
		BattleTarget target = trans.GetComponent<BattleTarget>();
		
		// if we can't find a target through the GameObject, check its parent
		if (target == null)
		{
			target = GameObjectUtils.GetParentComponent<BattleTarget>(trans.gameObject);
		}
		
		Assert.Test(target != null, string.Empty, null);
		
		// buildings are private, so use their separate IDs, offset by 1000
		int id = BuildingsController.GetBattleTargetIndex(target);
		// Example: building index 3 becomes uid 1003; a target that is not a building gets its
		// unit uid instead.
		if (id < 0)
		{
			return UnitsContainer.Instance().GetUid(target.gameObject);
		}
		
		return (id + 1000);
	}
	
	
	
	
	
	public static Transform UidToTarget(int uid)
	{
		// Inverse of TargetToUid: 1003 maps back to building index 3, so the mapping round-trips
		// only for unit uids below 1000.
		if (uid >= 1000)
		{
			return BuildingsController.GetBattleTarget(uid - 1000).transform;
		}
		
		return UnitsContainer.Instance().GetUnit(uid).transform;
	}
}
