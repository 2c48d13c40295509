/*
 * Sizes object pools before a battle from the units and towers that take part. InitPools totals
 * tank counts per definition from the player's inventory and from the defending base or the attack
 * screen. It pools each non-air tank prefab, then totals missile and in-air explosion counts from
 * the ProjectileWeapon of each tank and base tower. It records each pool name in m_pools so that
 * DestroyPools can remove those pools later, along with the pools of TriggerExplosionOnAnimEvent.
 */
using System;
using System.Collections.Generic;

public class IngamePoolManager : UnityEngine.MonoBehaviour
{
    private static IngamePoolManager g_instance;

    // Creation and destruction
    //-------------------------

    public static IngamePoolManager Instance()
    {
        return g_instance;        
    }

    /// <summary>
    /// Each new instance replaces the previous one as the singleton.
    /// </summary>
    void Awake()
    {
        g_instance = this;
    }

    /// <summary>
    /// Expects both inventories to hold at least four definition and count slots.
    /// </summary>
    public void InitPools( TankInventory playerTanks )
    {
        Dictionary<TankDefinition, int> tankCountTotal = new Dictionary<TankDefinition, int>();
        Dictionary<string, int> missileCountTotal = new Dictionary<string, int>();
        Dictionary<string, int> explosionCountTotal = new Dictionary<string, int>();

        // Determine the tank count totals
        for( int loop=0; loop<4; loop++ )
        {
            TankDefinition tankDef = playerTanks.m_definitions[loop];
            int tankCount = ( int )playerTanks.m_unitCounts[loop];

            // Assigns rather than adds, so a definition repeated in the player's slots keeps only
            // its later count.
            tankCountTotal[tankDef] = tankCount;
        }

        // When a base with a player id is being attacked, the defender's tanks are added. For
        // example, 5 of a tank from the player and 3 from the base give a pool of 8.
        if (BattleController.Instance().m_baseData != null && BattleController.Instance().m_baseData.GetPlayerID() != null)
        {
            TankInventory baseTanks = BattleController.Instance().m_baseData.GetTankInventory();

            for (int loop = 0; loop < 4; ++loop)
            {
                TankDefinition tankDef = baseTanks.m_definitions[loop];
                int tankCount = (int)baseTanks.m_unitCounts[loop];

                if (tankCountTotal.ContainsKey(tankDef))
                {
                    tankCountTotal[tankDef] += tankCount;
                }
                else
                {
                    tankCountTotal[tankDef] = tankCount;
                }
            }
        }
        else
        {
            // With no such base, each tank listed on the AttackPoi screen adds one to its
            // definition's count.
            AttackPoiScreen attackPoiScreen = FEScreenManager.Instance().FindScreenComponent<AttackPoiScreen>("AttackPoi");

            foreach (TankDefinition tankDef in attackPoiScreen.m_tanks)
            {
                if (tankCountTotal.ContainsKey(tankDef) == true)
                {
                    tankCountTotal[tankDef]++;
                }
                else
                {
                    tankCountTotal[tankDef] = 1;
                }
            }
        }

        bool isInTutorial = TutorialController.Instance().IsInLesson();

        // Adds a count to the missile and explosion totals, keyed by the weapon's prefab names.
        // The two dictionaries are shared with the loops below through the closure.
        Action<ProjectileWeapon, int> incPoolCount = (weapon, count) =>
        {
            string missileName = weapon.m_missilePrefabName;
            if (missileCountTotal.ContainsKey(missileName))
            {
                missileCountTotal[missileName] += count;
            }
            else
            {
                missileCountTotal[missileName] = count;
            }

            string explosionName = weapon.m_missileExplosionInAirPrefab;
            if (explosionCountTotal.ContainsKey(explosionName))
            {
                explosionCountTotal[explosionName] += count;
            }
            else
            {
                explosionCountTotal[explosionName] = count;
            }           
        };     

        // With low-LOD vehicles enabled, the prefab "Units/<model>_LOW" is tried first, falling
        // back to "Units/<model>".
        string potentialLOD = DeviceTweaks.LowLODVehiclesEnabled() ? "_LOW" : string.Empty;
        foreach( KeyValuePair< TankDefinition, int > tankCount in tankCountTotal )
        {
            TankDefinition tankDefinition = tankCount.Key;
            
            // Air units get no vehicle pool and add nothing to the missile totals.
            if( tankDefinition.m_type == TankDefinition.TankType.Air )
            {
                continue;
            }
            
            int totalCount = tankCount.Value;
            if( totalCount == 0 )
                continue;

            var prefab = UnityEngine.Resources.Load("Units/" + tankDefinition.m_modelName + potentialLOD, typeof(UnityEngine.GameObject)) as UnityEngine.GameObject;
            if (prefab == null)
            {
                prefab = UnityEngine.Resources.Load( "Units/" + tankDefinition.m_modelName, typeof( UnityEngine.GameObject ) ) as UnityEngine.GameObject;
            }
            GameObjectPoolController.Instance().EnsurePool( tankDefinition.ID, prefab, totalCount, isInTutorial );
            m_pools.Add( tankDefinition.ID );
            // Takes one instance from the new pool only to read its ProjectileWeapon and then
            // returns it. The prefab must carry that component, or the lambda dereferences null.
            UnityEngine.GameObject tank = GameObjectPoolController.Instance().Instantiate( tankDefinition.ID );
			incPoolCount.Invoke( tank.GetComponent< ProjectileWeapon >(), totalCount );
            GameObjectPoolController.Instance().Destroy( tank );
        }

        if( BattleController.Instance().m_baseData != null && BattleController.Instance().m_baseData.GetPlayerID() != null )
        {
            // Each defending tower adds 1 to its weapon's missile and explosion totals, using the
            // prefab loaded from "Buildings/<type>/<defID>".
            foreach (AntiArtilleryTowerInstance tower in BattleController.Instance().m_baseData.GetBuildingInventory().m_antiArtilleryTowers)
            {
                UnityEngine.GameObject prefab = UnityEngine.Resources.Load("Buildings/" + tower.m_type + "/" + tower.m_defID) as UnityEngine.GameObject;
				incPoolCount.Invoke( prefab.GetComponent< ProjectileWeapon >(), 1);
            }

            foreach (AntiTankTowerInstance tower in BattleController.Instance().m_baseData.GetBuildingInventory().m_antiTankTowers)
            {
                UnityEngine.GameObject prefab = UnityEngine.Resources.Load("Buildings/" + tower.m_type + "/" + tower.m_defID) as UnityEngine.GameObject;
				incPoolCount.Invoke( prefab.GetComponent< ProjectileWeapon >(), 1 );
            }

            foreach (AntiScoutTowerInstance tower in BattleController.Instance().m_baseData.GetBuildingInventory().m_antiScoutTowers)
            {
                UnityEngine.GameObject prefab = UnityEngine.Resources.Load("Buildings/" + tower.m_type + "/" + tower.m_defID) as UnityEngine.GameObject;
				incPoolCount.Invoke( prefab.GetComponent< ProjectileWeapon >(), 1 );
            }
        }

        int missileMultiplier = 2; // 1 belongs to the vehicle and the other is from the tower
        foreach (KeyValuePair<string, int> missileCount in missileCountTotal)
        {
            // The pool size is twice the total. For example, 8 tanks and 2 towers that share a
            // missile give a total of 10 and a pool of 20.
            GameObjectPoolController.Instance().EnsurePool(missileCount.Key, "Missiles/" + missileCount.Key, missileCount.Value * missileMultiplier, true);            
            m_pools.Add(missileCount.Key);
        }

        foreach (KeyValuePair<string, int> explosionCount in explosionCountTotal)
        {
            GameObjectPoolController.Instance().EnsurePool(explosionCount.Key, "Explosions/" + explosionCount.Key, explosionCount.Value, true);
            m_pools.Add(explosionCount.Key);
        }

        GameObjectPoolController.Instance().EnsurePool("AirStrikeExplosion", "Explosions/AirStrikeExplosion", 1, true);
        m_pools.Add("AirStrikeExplosion");

        GameObjectPoolController.Instance().EnsurePool("AirStrikeExplosionMid", "Explosions/AirStrikeExplosionMid", 1, true);
        m_pools.Add("AirStrikeExplosionMid");

        GameObjectPoolController.Instance().EnsurePool("AirStrikeExplosionLarge", "Explosions/AirStrikeExplosionLarge", 1, true);
        m_pools.Add("AirStrikeExplosionLarge");

        // These pools are not recorded in m_pools; DestroyPools removes them through
        // TriggerExplosionOnAnimEvent.DestroyPools.
        TriggerExplosionOnAnimEvent.CreatePools();

        GameObjectPoolController.Instance().EnsurePool( "RewardTime", "Effects/RewardTime", 8, false );
        m_pools.Add("RewardTime");
    }

    /// <summary>
    /// Destroys only the pools recorded by InitPools and empties the list, so a later InitPools
    /// starts from nothing.
    /// </summary>
    public void DestroyPools()
    {
        foreach( string poolName in m_pools )
        {
            GameObjectPoolController.Instance().DestroyPool( poolName );
        }
        m_pools.Clear();
        

        TriggerExplosionOnAnimEvent.DestroyPools();
    }

    List< string > m_pools = new List< string >();
}
