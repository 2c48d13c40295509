/*
 * Turns the battle data's salvage entries into pickup objects on the map and later claims them for
 * a player. CreateSalvage clears old pickups, spawns one oil or metal pickup per destroyed tank,
 * groups them per entry, and spreads that entry's medals randomly over its pickups. Claim runs a
 * coroutine that collects each group whose attacker matches the player, one pickup at a time
 * spread over collectTime. m_current marks a claim in progress. Once no groups remain, the
 * ClaimSalvageLogic totals, fed through Collected, are submitted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SalvageController : MonoBehaviour
{
    private static SalvageController g_instance;
    /// <summary>
    /// One SalvageCollection per salvage entry, with initial capacity 8.
    /// </summary>
    private List<SalvageCollection> m_salvage = new List<SalvageCollection>(8);
    private GameObject m_oilSalvagePrefab;
    private GameObject m_metalSalvagePrefab;
    private ClaimSalvageLogic m_claimLogic;
    /// <summary>
    /// Non-null only while Claim_Co is working through a group.
    /// </summary>
    private SalvageCollection m_current;
    /// <summary>
    /// When true, pickups are collected back to back with no waits.
    /// </summary>
    private bool m_instantCollect;

    public static SalvageController Instance()
    {
        return g_instance;
    }

    private void Awake()
    {
        g_instance = this;
    }

    public void CreateSalvage()
    {
        DestroyAll();
        // Both prefabs are loaded lazily on the first call and reused afterwards.
        if (m_oilSalvagePrefab == null)
        {
            m_oilSalvagePrefab = Resources.Load("Buildings/Salvage/OilSalvagePickup") as GameObject;
            m_metalSalvagePrefab = Resources.Load("Buildings/Salvage/MetalSalvagePickup") as GameObject;
        }

        // A fresh ClaimSalvageLogic resets the collected totals each time salvage is recreated.
        m_claimLogic = new ClaimSalvageLogic();
        m_current = null;
        BattleData battleData = PlayerData.GetBattleData();

        List<BattleData.Salvage> salvageList = battleData.GetSalvage();
        foreach (BattleData.Salvage salvage in salvageList)
        {
            List<SalvagePickup> pickups = new List<SalvagePickup>(salvage.m_tanks.Count);

            foreach (DestroyedTank tank in salvage.m_tanks)
            {
                pickups.Add(CreateSalvage(salvage, tank));
            }

            SalvageCollection collection = new SalvageCollection();
            collection.m_salvage = salvage;
            collection.m_pickups = pickups;
            m_salvage.Add(collection);

            // Each pass refills a pool with every pickup and draws without replacement until the
            // pool or the medals run out, so no pickup gets a second medal before all have one.
            // For example, 5 medals over 3 pickups gives one each in the first pass, then one more
            // to two random pickups. Entries with no tanks get no medals.
            int count = salvage.m_medals;
            if ((count > 0) && (pickups.Count > 0))
            {
                var pickupDupe = new List<SalvagePickup>(pickups.Count);
                while(count > 0)
                {
                    pickupDupe.AddRange(pickups);

                    for(; pickupDupe.Count > 0 && count > 0; count--)
                    {
                        int index = UnityEngine.Random.Range(0, pickupDupe.Count);
                        SalvagePickup pickup = pickupDupe[index];
                        pickupDupe.RemoveAt(index);
                        pickup.AddMedal();
                    }
                }
            }
        }
    }

    public void DestroyAll()
    {
        foreach (SalvageCollection collection in m_salvage)
        {
            foreach (SalvagePickup pickup in collection.m_pickups)
            {
                UnityEngine.Object.Destroy(pickup.gameObject);
            }
        }
        m_salvage.Clear();
    }

    private SalvagePickup CreateSalvage(BattleData.Salvage salvage, DestroyedTank tank)
    {
        // A tank with any oil salvage gets the oil pickup, otherwise the metal one; Init receives
        // both amounts either way.
        GameObject prefab = (tank.m_definition.m_oilSalvage > 0) ? m_oilSalvagePrefab : m_metalSalvagePrefab;

        GameObject instance = UnityEngine.Object.Instantiate(prefab, MapUtils.MapToWorldPos(tank.m_lonlat), Quaternion.identity) as GameObject;
        instance.transform.parent = Instance().transform;

        SalvagePickup pickup = instance.GetComponent<SalvagePickup>();
        pickup.Init(salvage, tank.m_definition.m_oilSalvage, tank.m_definition.m_metalSalvage);

        return pickup;
    }

    public void Claim(string playerID, float collectTime)
    {
        StartCoroutine(Claim_Co(playerID, collectTime));
    }

    public BattleData.Salvage GetNextPlayerSalvage()
    {
        // Returns the first entry's salvage, or null when none is left.
        return (m_salvage.Count > 0) ? m_salvage[0].m_salvage : null;
    }

    public bool IsClaiming()
    {
        return m_current != null;
    }

    /// <summary>
    /// These getters read m_claimLogic, which is null until CreateSalvage has run.
    /// </summary>
    public int GetCollectedMedals()
    {
        return m_claimLogic.GetMedals();
    }

    public int GetCollectedOil()
    {
        return m_claimLogic.GetOil();
    }

    public int GetCollectedMetal()
    {
        return m_claimLogic.GetMetal();
    }

    public void InstantCollect(bool toggle)
    {
        m_instantCollect = toggle;
    }

    public void Collected(int oil, int metal, int medals)
    {
        m_claimLogic.AddOil(oil);
        m_claimLogic.AddMetal(metal);
        m_claimLogic.AddMedals(medals);
    }

    /// <summary>
    /// Walks backwards so RemoveAt(i) cannot shift entries not yet visited. Each group is removed
    /// only after ClaimSalvage finishes it. Submit happens only when no group for any player
    /// remains.
    /// </summary>
    private IEnumerator Claim_Co(string playerID, float collectTime)
    {
        Assert.Test(m_current == null, "Already collecting");

        for (int i = m_salvage.Count - 1; i >= 0; i--)
        {
            if (m_salvage[i].m_salvage.m_attackerID == playerID)
            {
                m_current = m_salvage[i];
                yield return StartCoroutine(ClaimSalvage(m_current, collectTime));

                m_salvage.RemoveAt(i);
            }
        }

        m_current = null;

        if (m_salvage.Count == 0)
        {
            m_claimLogic.Submit(null);
        }
    }

    private IEnumerator ClaimSalvage(SalvageCollection salvage, float collectTime)
    {
        List<SalvagePickup> pickups = salvage.m_pickups;

        // Max with 1 avoids dividing by zero for an empty group. For example, 3 seconds over 4
        // pickups gives 0.75 s per wait, with one wait before the first pickup and one after each
        // collected pickup, 3.75 s in total.
        float timeBetween = collectTime / Mathf.Max(pickups.Count, 1);
        if (!m_instantCollect)
        {
            yield return new WaitForSeconds(timeBetween);
        }

        // Pickups are removed from the group's list as they are processed; already collected ones
        // are skipped without a wait.
        while (pickups.Count > 0)
        {
            SalvagePickup pickup = pickups[0];
            pickups.RemoveAt(0);

            if (!pickup.IsCollected())
            {
                pickup.Collect();
                if (!m_instantCollect)
                {
                    yield return new WaitForSeconds(timeBetween);
                }
            }
        }
    }

    /// <summary>
    /// Pairs one salvage entry with the pickups spawned for its tanks.
    /// </summary>
    private class SalvageCollection
    {
        public BattleData.Salvage m_salvage;
        public List<SalvagePickup> m_pickups;
    }
}
