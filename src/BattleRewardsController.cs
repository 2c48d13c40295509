/*
 * Works out what an attack captures as the defending buildings fall. Init takes the available oil,
 * metal and medals from the attack results and fixes each holder's share of them; it must run
 * before Update can do anything. Each frame until the battle finishes, Update polls the health of
 * the non-base buildings, captures the shares of newly dead ones, and awards the annihilation
 * star. The base's share and star come only through OnBaseDestroyed. All captures and stars go out
 * through the three events as running totals.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Counts what an attack captures. The oil and metal on offer are shared out over the base and the
// resource buildings, the medals over the base and the buildings that can hold medals; each share
// is captured when its holder is destroyed. Stars come for the base, for half the resources and
// for every other building.
public class BattleRewardsController : MonoBehaviour
{
	public enum eStarReward
	{
		BASE_DESTROYED,
		RESOURCE_THRESHOLD,
		TOTAL_ANNIHILATION,
	}

	private class Holder
	{
		public Health m_health;
		public int m_oil;
		public int m_metal;
		public int m_medals;
		public bool m_captured;
	}

	/// <summary>
	/// Set by Awake; OnDestroy clears it only while it still points at this object, so a newer
	/// instance keeps its registration.
	/// </summary>
	private static BattleRewardsController g_instance;

	public event Action<int, eStarReward> m_starRewardedEvent;
	public event Action<int, int> m_rewardsCollectedEvent;
	public event Action<int> m_medalsCollectedEvent;

	private Holder m_base;
	private List<Holder> m_buildings = new List<Holder>();

	private int m_totalOil;
	private int m_totalMetal;
	private int m_totalMedals;
	private int m_medalCost;

	private int m_oilCaptured;
	private int m_metalCaptured;
	private int m_medalsCaptured;
	private int m_stars;
	private bool m_baseStar;
	private bool m_resourceStar;
	private bool m_annihilationStar;

	public static BattleRewardsController Instance()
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

	// Called once the base, its buildings and constructions carry their battle components.
	public void Init(BaseData baseData, GetAttackDataLogic.AttackResults rewards)
	{
		m_totalOil = rewards.m_oilAvailable;
		m_totalMetal = rewards.m_metalAvailable;
		// Bonus medals are pooled with the ordinary ones and shared out the same way.
		m_totalMedals = rewards.m_medalsAvailable + rewards.m_bonusMedalsAvailable;
		m_medalCost = rewards.m_medalCost;
		m_oilCaptured = 0;
		m_metalCaptured = 0;
		m_medalsCaptured = 0;
		m_stars = 0;
		m_baseStar = false;
		m_resourceStar = false;
		m_annihilationStar = false;
		m_base = null;
		m_buildings.Clear();

		List<Holder> resourceHolders = new List<Holder>();
		List<Holder> medalHolders = new List<Holder>();
		foreach (BattleTarget target in BattleTarget.GetInstances())
		{
			TeamObject team = target.GetComponent<TeamObject>();
			// Units, mines, targets without a TeamObject and the attacker's own targets hold no
			// rewards and are not counted as buildings.
			if (BattleTarget.IsUnitType(target.m_type) || target.m_type == BattleTarget.Type.Mine || team == null || team.m_isAttacker)
			{
				continue;
			}
			Holder holder = new Holder();
			holder.m_health = target.GetComponent<Health>();
			BuildingMapObject building = target.GetComponent<BuildingMapObject>();
			if (target.m_type == BattleTarget.Type.Base)
			{
				m_base = holder;
				// Inserting at the front keeps the base at index 0 in both lists, however late the
				// enumeration reaches it.
				resourceHolders.Insert(0, holder);
				medalHolders.Insert(0, holder);
				continue;
			}
			m_buildings.Add(holder);
			if (target.m_type == BattleTarget.Type.Resource)
			{
				resourceHolders.Add(holder);
			}
			if (building != null && building.GetBuildingInstance().CanContainMedals())
			{
				medalHolders.Add(holder);
			}
		}

		// Shares are even; the remainder goes one each to the first holders, the base first.
		for (int i = 0; i < resourceHolders.Count; i++)
		{
			// Oil and metal use the same index, so the remainder of each goes to the same first
			// holders.
			resourceHolders[i].m_oil = Share(m_totalOil, resourceHolders.Count, i);
			resourceHolders[i].m_metal = Share(m_totalMetal, resourceHolders.Count, i);
		}
		for (int i = 0; i < medalHolders.Count; i++)
		{
			medalHolders[i].m_medals = Share(m_totalMedals, medalHolders.Count, i);
		}
	}

	private static int Share(int total, int count, int index)
	{
		// With total 10 and count 3, 10 / 3 = 3 and 10 % 3 = 1, so index 0 gets 4 and the others 3
		// each, summing to 10. It is called only inside the loops, so count is at least 1.
		return total / count + ((index < total % count) ? 1 : 0);
	}

	void Update()
	{
		// A null base means Init has not run or found no base. Stopping once the battle is
		// finished freezes the totals.
		if (m_base == null || BattleController.Instance().IsBattleFinished())
		{
			return;
		}

		bool allBuildingsDead = true;
		int oil = 0;
		int metal = 0;
		int medals = 0;
		foreach (Holder holder in m_buildings)
		{
			if (!IsDead(holder))
			{
				allBuildingsDead = false;
			}
			else if (!holder.m_captured)
			{
				// The flag makes a dead building pay out once, even though it stays dead on every
				// later frame.
				holder.m_captured = true;
				oil += holder.m_oil;
				metal += holder.m_metal;
				medals += holder.m_medals;
			}
		}
		// All the buildings that died this frame are reported as one capture.
		if (oil > 0 || metal > 0)
		{
			RewardsCaptured(oil, metal);
		}
		if (medals > 0)
		{
			MedalsCaptured(medals);
		}
		// Without the count check, a base with no other buildings would earn this star on the
		// first frame.
		if (allBuildingsDead && m_buildings.Count > 0 && !m_annihilationStar)
		{
			m_annihilationStar = true;
			AwardStar(eStarReward.TOTAL_ANNIHILATION);
		}
	}

	private static bool IsDead(Holder holder)
	{
		// A holder whose object is gone (the base torn down after the battle) captures nothing.
		return holder.m_health != null && holder.m_health.IsDead();
	}

	// Sent while the base's kill is handled, before its health reads as dead.
	public void OnBaseDestroyed()
	{
		// Repeated calls capture the base's share only once.
		if (m_base == null || m_baseStar)
		{
			return;
		}
		m_baseStar = true;
		m_base.m_captured = true;
		if (m_base.m_oil > 0 || m_base.m_metal > 0)
		{
			RewardsCaptured(m_base.m_oil, m_base.m_metal);
		}
		if (m_base.m_medals > 0)
		{
			MedalsCaptured(m_base.m_medals);
		}
		AwardStar(eStarReward.BASE_DESTROYED);
	}

	private void AwardStar(eStarReward reason)
	{
		m_stars++;
		if (m_starRewardedEvent != null)
		{
			// The first argument is the running star count, so the first star earned passes 1,
			// whichever reason earned it.
			m_starRewardedEvent(m_stars, reason);
		}
	}

	public void RewardsCaptured(int oil, int metal)
	{
		m_oilCaptured += oil;
		m_metalCaptured += metal;
		if (m_rewardsCollectedEvent != null)
		{
			// Listeners get the totals so far, not this call's amounts.
			m_rewardsCollectedEvent(m_oilCaptured, m_metalCaptured);
		}

		int total = m_totalOil + m_totalMetal;
		// The total > 0 check stops a base with nothing on offer from giving this star.
		if (!m_resourceStar && total > 0 && m_oilCaptured + m_metalCaptured >= total * Constants.BattleResults.RESOURCE_THRESHOLD_PCT)
		{
			m_resourceStar = true;
			AwardStar(eStarReward.RESOURCE_THRESHOLD);
		}
	}

	public void MedalsCaptured(int medals)
	{
		m_medalsCaptured += medals;
		if (m_medalsCollectedEvent != null)
		{
			m_medalsCollectedEvent(m_medalsCaptured);
		}
	}

	public int GetOilCaptured()
	{
		return m_oilCaptured;
	}

	public int GetMetalCaptured()
	{
		return m_metalCaptured;
	}

	public int GetMedalsCaptured()
	{
		return m_medalsCaptured;
	}

	public int GetStars()
	{
		return m_stars;
	}

	public int GetTotalOilAvailable()
	{
		return m_totalOil;
	}

	public int GetTotalMetalAvailable()
	{
		return m_totalMetal;
	}

	public int GetTotalMedalsAvailable()
	{
		return m_totalMedals;
	}

	public int GetMedalCost()
	{
		return m_medalCost;
	}
}
