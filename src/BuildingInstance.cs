/*
 * Models the buildings on a player's base: an abstract record for each built building with upgrade
 * timing and damage state, an inventory that owns every built and in-progress building, and a
 * record for constructions still in progress. Data comes in as server Hashtables through
 * ReadBuildingsData or as binary streams through Read and Write. Each building's defID is resolved
 * in BuildingStore, and Factory uses it to create the concrete subclass and file it in a per-type
 * list as well as in m_buildings. Upgrades and constructions are timed by TimeSequencer events;
 * when one fires for the local player it submits FinishBuildingUpgradeLogic or
 * FinishConstructionLogic. The inventory's FinishBuilding and FinishUpgrading then swap in the
 * result, raise callbacks and queue it in the unseen lists. Powerup lab cost and build time are
 * rewritten on the shared definition from how many labs are owned or under construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

// Represents a building which has been built on a base.

[Serializable]
public abstract class BuildingInstance
{
    /// <summary>
    /// Only the type and ownership flag are set here; ID, defID and coordinates are filled in later
    /// by Read, or by the inventory's FinishBuilding before it calls Build.
    /// </summary>
    protected BuildingInstance( eBuildingType type, bool localPlayer )
    {
        m_type = type;
        m_localPlayer = localPlayer;
    }

    /// <summary>
    /// Runs only when the garbage collector finalizes the object, so RemovedFromBase and
    /// ApplyUpgrade cancel the same timer themselves.
    /// </summary>
    ~BuildingInstance()
    {
        m_upgradedEvent.Cancel();
    }

    /// <summary>
    /// Raised by RemovedFromBase before Clear runs, so handlers still see the building's fields.
    /// </summary>
    public delegate void RemovedDelegate(BuildingInstance buildingInstance);				
    public delegate void RepairedDelegate(BuildingInstance buildingInstance);					// Fires when the building has been repaired
    public delegate void UpgradeFinishedDelegate(BuildingInstance buildingInstance);		    // Fires when an upgrade is finished
    public delegate void UpgradeStartedDelegate(BuildingInstance buildingInstance);		        // Fires when an upgrade is started

    /// <summary>
    /// Raised by StartUpgrade after the timer is set and StartUpgrateConcrete has run, so
    /// IsUpgrading already reports the new state.
    /// </summary>
    public event UpgradeStartedDelegate upgradeStartedEvent;
    /// <summary>
    /// Raised by ApplyUpgrade after m_defID already names the upgraded definition and the timer is
    /// cancelled.
    /// </summary>
    public event UpgradeFinishedDelegate upgradeFinishedEvent;
    /// <summary>
    /// Raised by Repair after m_isDamaged is cleared and RepairConcrete has run.
    /// </summary>
    public event RepairedDelegate repairedEvent;
    public event RemovedDelegate removedFromBaseEvent;

    /// <summary>
    /// Hook called by RemovedFromBase after removedFromBaseEvent fires; the base version does
    /// nothing.
    /// </summary>
    virtual protected void Clear()
    {
    }

    public void Read( Hashtable ht )
    {
        HashTableReader reader = new HashTableReader( ht );
        Serialise( reader );
    }

    /// <summary>
    /// Reads the shared fields by key, then the "concrete" sub-table through the subclass. Visual
    /// state is restored last. A damaged building gets DamageConcrete and never
    /// StartUpgrateConcrete, even if its upgrade timer is active. Otherwise an active timer
    /// triggers StartUpgrateConcrete.
    /// </summary>
    public void Serialise( HashTableReader serialiser )
    {
        serialiser.Serialise( "ID", ref ID );
        serialiser.Serialise( "defID", ref m_defID );

        // Latitude and longitude go into locals because MapCoord is built from both at once after
        // reading.
        float lon = 0.0f;
        float lat = 0.0f;
        serialiser.Serialise( "lon", ref lon );
        serialiser.Serialise( "lat", ref lat );
        // -1 is the value handed to the timer unless the serialiser writes an upgrade time into
        // it.
        double upgradeTime = -1;
        serialiser.Serialise( "upgradeTime", ref upgradeTime );

        m_coords = new MapCoord( lat, lon );
        // The timer is set for every building read this way, named from the ID (ID 7 gives "7
        // Upgraded"). Whether IsUpgrading then reports true depends on how the event treats the
        // read time.
        m_upgradedEvent.Set( ID + " Upgraded", upgradeTime, OnUpgradeFinished );
        serialiser.Serialise( "damaged", ref m_isDamaged );

        // Push scopes ReadConcrete to the "concrete" sub-table so subclasses read their own keys.
        // Pop must follow to return to the outer table.
        serialiser.Push( "concrete" );
        ReadConcrete( serialiser );
        serialiser.Pop();

        // Damage is checked first, so a damaged building that is also upgrading shows as damaged.
        if ( IsDamaged() )
        {
            DamageConcrete();
        }
        else if ( IsUpgrading() )
        {
            StartUpgrateConcrete();
        }
    }

    /// <summary>
    /// Binary counterpart of Serialise. The shared fields must be read in the order Write emits
    /// them: ID, defID, latitude, longitude, damaged. No upgrade time is stored and m_upgradedEvent
    /// is not set here, so IsUpgrading reflects whatever state the event already holds.
    /// </summary>
    public void Read( BinaryReader br )
    {
        ID = br.ReadInt32();
        m_defID = br.ReadString();
        m_coords = new MapCoord();
        m_coords.Latitude = br.ReadSingle();
        m_coords.Longitude = br.ReadSingle();
        m_isDamaged = br.ReadBoolean();

        ReadConcrete( br );
        if ( IsDamaged() )
        {
            DamageConcrete();
        }
        else if ( IsUpgrading() )
        {
            StartUpgrateConcrete();
        }
    }

    /// <summary>
    /// Writes only the shared fields. The inventory's Write puts m_defID ahead of this record as
    /// well, so the stream carries defID twice: once for Factory and once consumed by Read here.
    /// </summary>
    public void Write( BinaryWriter bw )
    {
        bw.Write( ID );
        bw.Write( m_defID );
        bw.Write( m_coords.Latitude );
        bw.Write( m_coords.Longitude );
        bw.Write( m_isDamaged );
    }

    /// <summary>
    /// An active timer means an upgrade is in progress. IsUpgradeReady instead asks whether the
    /// timer has reached its trigger time.
    /// </summary>
    public bool IsUpgrading()
    {
        return m_upgradedEvent.IsActive();
    }

    public bool IsUpgradeReady()
    {
        return m_upgradedEvent.IsFinished();
    }

    /// <summary>
    /// A building is upgradable when its current definition names a non-empty m_upgradeID. m_defID
    /// must resolve in BuildingStore, because the result is dereferenced without a check.
    /// </summary>
    public bool IsUpgradable()
    {
        BuildingDefinition currentDefinition = BuildingStore.Instance().FindBuilding( m_defID );
        return !string.IsNullOrEmpty( currentDefinition.m_upgradeID );
    }

    public bool IsConsumable()
    {
        BuildingDefinition currentDefinition = BuildingStore.Instance().FindBuilding(m_defID);
        return currentDefinition.IsConsumable();
    }

    /// <summary>
    /// Seconds left until the trigger. GetUpgradeTime returns the absolute trigger time in server
    /// seconds.
    /// </summary>
    public float GetUpgradeTimeRemaining()
    {
        return m_upgradedEvent.GetTimeRemaining();
    }

    public double GetUpgradeTime()
    {
        return m_upgradedEvent.GetTimeOfTrigger();
    }

    /// <summary>
    /// Sets the timer before StartUpgrateConcrete so the subclass already sees IsUpgrading as true.
    /// Analytics are skipped while a tutorial lesson runs.
    /// </summary>
    public void StartUpgrade()
    {
        Assert.Test( IsUpgradable(), m_defID + " is not upgradable" );
        BuildingDefinition currentDefinition = BuildingStore.Instance().FindBuilding( m_defID );
        BuildingDefinition upgradeDefinition = BuildingStore.Instance().FindBuilding( currentDefinition.m_upgradeID );
        // m_buildTime is in minutes and the delay is at least one second. For example, 2.5 gives
        // now + 150, and 0 gives now + 1.
        m_upgradedEvent.Set( ID + " Upgraded", ServerTime.GetCurrentTimeInSeconds() + Mathf.Max( upgradeDefinition.m_buildTime * 60, 1 ), OnUpgradeFinished );
        StartUpgrateConcrete();

        if ( upgradeStartedEvent != null )
        {
            upgradeStartedEvent( this );
        }

        if ( !TutorialController.Instance().IsInLesson() )
        {
            Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
            parameters.Add( "before_upgrade", currentDefinition.ID );
            parameters.Add( "after_upgrade", upgradeDefinition.ID );
            parameters.Add( "instance", ID.ToString() );
            AnalyticsTracker.Instance().LogEvent( "building_upgrade_started", parameters );
        }
    }

    /// <summary>
    /// Logs analytics, then calls UpgradeConcrete while m_defID still names the old definition so
    /// subclasses get both. Only after that does it switch m_defID and cancel the timer, and
    /// finally it raises upgradeFinishedEvent.
    /// </summary>
    public void ApplyUpgrade( int gemsSpent )
    {
        Assert.Test( IsUpgradable(), m_defID + " is not upgradable" );
        BuildingDefinition currentDefinition = BuildingStore.Instance().FindBuilding( m_defID );
        BuildingDefinition upgradeDefinition = BuildingStore.Instance().FindBuilding( currentDefinition.m_upgradeID );
        if ( !TutorialController.Instance().IsInLesson() )
        {
            // original_gems_cost is priced on the full build time. time_saved is the remaining
            // time only when gems were spent, and 0 otherwise.
            float originalBuildTime = MathUtils.MinutesToSeconds( upgradeDefinition.m_buildTime );
            float timeSaved = gemsSpent > 0 ? m_upgradedEvent.GetTimeRemaining() : 0;
            Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
            parameters.Add( "before_upgrade", currentDefinition.ID );
            parameters.Add( "after_upgrade", upgradeDefinition.ID );
            parameters.Add( "instance", ID.ToString() );
            parameters.Add( "gems_used", gemsSpent.ToString() );
            parameters.Add( "original_gems_cost", SegmentParams.Instance().m_gems.GetGemCostForTime( originalBuildTime ).ToString() );
            parameters.Add( "original_build_time", originalBuildTime.ToString() );
            parameters.Add( "time_saved", timeSaved.ToString() );
            AnalyticsTracker.Instance().LogEvent( "building_upgrade_finished", parameters );
        }
        // Completion time is never later than now. With a trigger of 1500 and now at 1200 (sped up
        // with gems), 1200 is used. With a trigger of 1000 and now at 1200 (the timer already
        // passed), 1000 is used.
        double completedTime = Math.Min(m_upgradedEvent.GetTimeOfTrigger(), ServerTime.GetCurrentTimeInSeconds());
        UpgradeConcrete( completedTime, currentDefinition, upgradeDefinition );
        m_defID = upgradeDefinition.ID;
        // Cancelled after m_defID changes so handlers of upgradeFinishedEvent see IsUpgrading as
        // false.
        m_upgradedEvent.Cancel();

        if ( upgradeFinishedEvent != null )
        {
            upgradeFinishedEvent( this );	 
        }
    }

    /// <summary>
    /// The flag is cleared before RepairConcrete so the subclass sees the building as undamaged.
    /// Both times are passed through unchanged.
    /// </summary>
    public void Repair( double currentTime, double damagedTime )
    {
        m_isDamaged = false;
        RepairConcrete( currentTime, damagedTime ); 

        if ( repairedEvent != null )
        {
            repairedEvent(this);
        }
    }

    /// <summary>
    /// The order is event, then Clear, then cancelling the timer, so an upgrade in progress cannot
    /// finish after removal through this instance's timer.
    /// </summary>
    public void RemovedFromBase()
    {
        if(removedFromBaseEvent != null)
        {
            removedFromBaseEvent(this);
        }

        Clear();
        m_upgradedEvent.Cancel();
    }

    /// <summary>
    /// Timer callback. Only the local player's buildings submit FinishBuildingUpgradeLogic and
    /// cancel the timer; for others nothing happens here.
    /// </summary>
    private void OnUpgradeFinished()
    {
        if ( m_localPlayer )
        {
            FinishBuildingUpgradeLogic finishBuildingUpgradeLogic = new FinishBuildingUpgradeLogic( this );
            finishBuildingUpgradeLogic.Submit( null );

            m_upgradedEvent.Cancel();
        }
    }

    /// <summary>
    /// Subclass contract. Build is called by FinishBuilding after ID, m_defID and m_coords are set,
    /// and DamageConcrete and RepairConcrete are driven by the serialise paths and Repair above.
    /// </summary>
    abstract public void			        Build( BuildingDefinition definition );
    abstract protected void					StartUpgrateConcrete();
    abstract protected void					UpgradeConcrete( double timeUpgraded, BuildingDefinition currentDefinition, BuildingDefinition upgradedDefinition );
    abstract protected void					ReadConcrete( HashTableReader serialiser );
    abstract protected void					ReadConcrete( BinaryReader br );
    /// <summary>
    /// Defaults for buildings with no building action of their own: never busy and zero time left.
    /// </summary>
    virtual public bool                     IsBusyWithBuildingAction() { return false; }
    virtual public float                    GetBuildingActionTimeLeft() { return 0.0f; }
    abstract protected void					DamageConcrete();
    abstract protected void					RepairConcrete( double currentTime, double damagedTime );
    abstract public bool                    CanContainMedals();
    abstract public float                   GetModelScaleDownFactor();
    public bool                             IsDamaged() { return m_isDamaged; }
    /// <summary>
    /// Sets only the flag, without calling DamageConcrete. FinishBuilding uses it after Build.
    /// </summary>
    public void                             SetDamaged() { m_isDamaged = true; }
    public bool                             IsLocalPlayer() { return m_localPlayer; }


    /// <summary>
    /// Stays -1 until read or assigned. Buildings and constructions in one inventory draw IDs from
    /// the same m_nextID counter.
    /// </summary>
    public int     						    ID							            = -1;
    public MapCoord						    m_coords                                ;
    public string						    m_defID						            = string.Empty;
    /// <summary>
    /// The single upgrade timer. Serialise and StartUpgrade set it; ApplyUpgrade, RemovedFromBase,
    /// OnUpgradeFinished and the finalizer cancel it.
    /// </summary>
    private TimeSequencer.Event			    m_upgradedEvent                         = new TimeSequencer.Event();
    public eBuildingType				    m_type							        ;
    private bool						    m_isDamaged						        ;
    private bool						    m_localPlayer						    ;	// Whether or not this is a building which we own
};

// Used to hold a set of buildings which are owned by one person in the game

[Serializable]
public class BuildingInventory
{
    public delegate void StartConstructionDelegate( ConstructionInstance construction );
    public delegate void FinishConstructionDelegate(ConstructionInstance construction, BuildingInstance building);
    public delegate void UpgradeDelegate(BuildingInstance building);

    /// <summary>
    /// Raised by StartConstruction after the construction is added and the powerup lab cost is
    /// recomputed.
    /// </summary>
    public event StartConstructionDelegate startConstructionCallback;
    /// <summary>
    /// Raised by FinishBuilding after the construction has left m_constructions and the new
    /// building is in m_buildings.
    /// </summary>
    public event FinishConstructionDelegate finishConstructionCallback;
    public event UpgradeDelegate startUpgradeCallback;
    public event UpgradeDelegate finishUpgradeCallback;

    /// <summary>
    /// After a read this is one above the highest ID among buildings and constructions. GetNextID
    /// hands it out and advances it.
    /// </summary>
    private int                             m_nextID;
    /// <summary>
    /// Gates ResetPowerupLabCost. ReadBuildingsData sets it from its argument, and the binary Read
    /// always sets it to false.
    /// </summary>
    private bool                            m_isLocalPlayer;

    /// <summary>
    /// Holds every building. Factory also puts each one into exactly one of the per-type lists
    /// below, so both views hold the same objects.
    /// </summary>
    public List<BuildingInstance>           m_buildings                 = new List<BuildingInstance>( 8 );
    public List<FarmInstance>               m_farms                     = new List<FarmInstance>( 8 );
    public List<SiloInstance>               m_silos                     = new List<SiloInstance>( 8 ); 
    public List<TankFactoryInstance>        m_tankFactories             = new List<TankFactoryInstance>( 8 );
    public List<GarrisonInstance>           m_garrisons                 = new List<GarrisonInstance>( 8 );
    public List<PowerupLabInstance>         m_powerupLabs               = new List<PowerupLabInstance>( 8 );
    public List<ResearchLabInstance>        m_researchLabs              = new List<ResearchLabInstance>( 1 );
    public List<DecorationInstance>         m_decorations               = new List<DecorationInstance>( 8 );
    public List<MineInstance>               m_mines                     = new List<MineInstance>( 8 );
    public List<HammerInstance>             m_hammers                   = new List<HammerInstance>( 8 );
    public List<RoadblockInstance>          m_roadblocks                = new List<RoadblockInstance>( 8 );
    public List<SpikesInstance>             m_spikes                    = new List<SpikesInstance>( 8 );
    public List<AntiTankTowerInstance>      m_antiTankTowers            = new List<AntiTankTowerInstance>( 8 ); 
    public List<AntiScoutTowerInstance>     m_antiScoutTowers           = new List<AntiScoutTowerInstance>( 8 );
    public List<AntiArtilleryTowerInstance> m_antiArtilleryTowers       = new List<AntiArtilleryTowerInstance>( 8 );
    public List<AntiAirTowerInstance>       m_antiAirTowers             = new List<AntiAirTowerInstance>( 8 );

    /// <summary>
    /// Filled by the read paths and emptied by ApplyDamage; IsDamagePending reports whether any IDs
    /// remain.
    /// </summary>
    public List<int>                        m_damaged                   = new List<int>( 64 );		// These are list of buildings which were damaged when we were offline

    public List<ConstructionInstance>       m_constructions             = new List<ConstructionInstance>( 8 );

    // list of ones that player hasn't visited, this prevents us from having to refresh all base decos on placement
    private List<BuildingInstance>          m_unseenUpgradedBuildings   = new List<BuildingInstance>( 4 );
    /// <summary>
    /// FinishBuilding appends here and FinishUpgrading appends to the upgraded list.
    /// ClearUnseenBuildings empties both, and ReadBuildingsData empties them only for the local
    /// player.
    /// </summary>
    private List<BuildingInstance>          m_unseenFinishedConstructions = new List<BuildingInstance>( 4 );

    public BuildingInventory()
    {
    }

    /// <summary>
    /// Rebuilds the whole inventory from server data. "instances" must be present. "constructions"
    /// and "damaged" are optional. m_nextID is recomputed from every ID read.
    /// </summary>
    public void ReadBuildingsData( Hashtable ht, bool localPlayer )
    {
        m_buildings.Clear();
        m_constructions.Clear();
        m_farms.Clear();
        m_silos.Clear();
        m_tankFactories.Clear();
        m_garrisons.Clear();
        m_powerupLabs.Clear();
        m_researchLabs.Clear();
        m_decorations.Clear();
        m_mines.Clear();
        m_hammers.Clear();
        m_roadblocks.Clear();
        m_spikes.Clear();
        m_antiTankTowers.Clear();
        m_antiScoutTowers.Clear();
        m_antiArtilleryTowers.Clear();
        m_antiAirTowers.Clear();

        m_damaged.Clear();
        m_isLocalPlayer = localPlayer;
        if (m_isLocalPlayer)
        {
            m_unseenUpgradedBuildings.Clear();
            m_unseenFinishedConstructions.Clear();
        }
        m_nextID = 0;

        // Read with a cast rather than a null check, so a table without "instances" cannot be
        // loaded.
        ArrayList instances = ( ArrayList )ht[ "instances" ];
        for ( int b = 0; b < instances.Count; b++ )
        {
            Hashtable instance = ( Hashtable )instances[ b ];
            string defID = instance[ "defID" ] as string;
            BuildingDefinition definition = BuildingStore.Instance().FindBuilding( defID );
            // Entries whose defID is not in BuildingStore are skipped without creating an instance
            // and without affecting m_nextID.
            if ( definition != null )
            {
                // Factory registers the instance in its per-type list before Read fills in its
                // fields.
                BuildingInstance buildingInstance = Factory( definition.m_type, localPlayer );
                buildingInstance.Read( instance );
                m_buildings.Add( buildingInstance );
                // For example, instances with IDs 3 and 9 leave m_nextID at 10.
                m_nextID = Mathf.Max( m_nextID, buildingInstance.ID + 1 );
            }
        }

        ArrayList constructions = ( ArrayList )ht[ "constructions" ];
        if ( constructions != null )
        {
            for ( int a = 0; a < constructions.Count; a++ )
            {
                Hashtable constructionData = ( Hashtable )constructions[ a ];
                ConstructionInstance newConstruction = new ConstructionInstance( localPlayer );
                newConstruction.Read( constructionData );
                m_constructions.Add( newConstruction );
                // Constructions share the ID space, so a construction with ID 12 raises m_nextID
                // to 13 even if no building is that high.
                m_nextID = Mathf.Max( m_nextID, newConstruction.m_instanceID + 1 );
            }
        }

        ArrayList damaged = ( ArrayList )ht[ "damaged" ];
        if ( damaged != null )
        {
            foreach ( object o in damaged )
            {
                // Convert.ToInt32 accepts whichever boxed numeric type the parser produced, such
                // as long or double.
                m_damaged.Add( System.Convert.ToInt32( o ) );
            }
        }

        // Recomputes the lab cost from the first powerup lab definition. It has no effect unless
        // this is the local player's inventory.
        if( BuildingStore.Instance() != null )
        {
            ResetPowerupLabCost( BuildingStore.Instance().m_powerupLabs[0] );
        }
    }

    /// <summary>
    /// Binary load, used only for non-local inventories: every instance is created with localPlayer
    /// false, and m_isLocalPlayer is false, so ResetPowerupLabCost below returns early. Unlike the
    /// Hashtable path, every defID must resolve, and the unseen lists are left untouched.
    /// </summary>
    public void Read( System.IO.BinaryReader br )
    {
        m_buildings.Clear();
        m_constructions.Clear();
        m_farms.Clear();
        m_silos.Clear();
        m_tankFactories.Clear();
        m_garrisons.Clear();
        m_powerupLabs.Clear();
        m_researchLabs.Clear();
        m_decorations.Clear();
        m_mines.Clear();
        m_hammers.Clear();
        m_roadblocks.Clear();
        m_spikes.Clear();
        m_antiTankTowers.Clear();
        m_antiScoutTowers.Clear();
        m_antiArtilleryTowers.Clear();
        m_antiAirTowers.Clear();

        m_damaged.Clear();
        m_isLocalPlayer = false;
        m_nextID = 0;

        // The layout is a building count, then for each building its defID followed by its Write
        // record, then the constructions, then the damaged IDs. It must match Write.
        int numBuildings = br.ReadInt32();
        for ( int b = 0; b < numBuildings; b++ )
        {
            string defID = br.ReadString();
            BuildingDefinition definition = BuildingStore.Instance().FindBuilding( defID );
            BuildingInstance buildingInstance = Factory( definition.m_type, false );
            buildingInstance.Read( br );
            m_buildings.Add( buildingInstance );
            m_nextID = Mathf.Max( m_nextID, buildingInstance.ID + 1 );
        }

        int numConstructions = br.ReadInt32();
        for ( int a = 0; a < numConstructions; a++ )
        {
            // Constructions read this way get no finish timer, because ConstructionInstance's
            // binary Read does not set one.
            ConstructionInstance newConstruction = new ConstructionInstance( false );
            newConstruction.Read( br );
            m_constructions.Add( newConstruction );
            m_nextID = Mathf.Max( m_nextID, newConstruction.m_instanceID + 1 );
        }

        int numDamaged = br.ReadInt32();
        for ( int i = 0; i < numDamaged; i++ )
        {
            m_damaged.Add( br.ReadInt32() );
        }

        if ( BuildingStore.Instance() != null )
        {
            ResetPowerupLabCost( BuildingStore.Instance().m_powerupLabs[0] );
        }
    }

    public void Write( System.IO.BinaryWriter bw )
    {
        bw.Write( m_buildings.Count );
        for ( int i = 0; i < m_buildings.Count; i++ )
        {
            // defID is written ahead of the record so Read can pick the subclass through Factory
            // before reading the record itself.
            bw.Write( m_buildings[ i ].m_defID );
            m_buildings[ i ].Write( bw );
        }

        bw.Write( m_constructions.Count );
        for ( int i = 0; i < m_constructions.Count; i++ )
        {
             m_constructions[ i ].Write( bw );
        }

        bw.Write( m_damaged.Count );
        for ( int i = 0; i < m_damaged.Count; i++ )
        {
            bw.Write( m_damaged[i] );
        }
    }

    /// <summary>
    /// RemovedFromBase runs first (event, Clear, timer cancel). The building is then removed from
    /// m_buildings for any type. It is removed from its per-type list only for mines and anti-air
    /// towers; other types are logged and stay in their per-type list.
    /// </summary>
    public void DestroyBuilding( BuildingInstance instance )
    {
        instance.RemovedFromBase();
        m_buildings.Remove( instance );
        switch ( instance.m_type )
        {
            case eBuildingType.MINE:
            {
                m_mines.Remove( instance as MineInstance );
                break;
            }
            case eBuildingType.ANTI_AIR_TOWER:
            {
                m_antiAirTowers.Remove( instance as AntiAirTowerInstance );
                break;
            }
            default:
            {
                Debug.LogError( "UNSUPPORTED TYPE FOR DESTROYING " + instance.m_type );
                break;
            }
       }
    }

    /// <summary>
    /// Maps a building type to its subclass and registers the new instance in that type's list. An
    /// unsupported type is logged, nothing is added, and null is returned.
    /// </summary>
    private BuildingInstance Factory( eBuildingType type, bool localPlayer )
    {
        switch ( type )
        {
            case eBuildingType.FARM: return CreateInstance( new FarmInstance( localPlayer ), ref m_farms );
            case eBuildingType.SILO: return CreateInstance( new SiloInstance( localPlayer ), ref m_silos );
            case eBuildingType.TANK_FACTORY: return CreateInstance( new TankFactoryInstance( localPlayer ), ref m_tankFactories );
            case eBuildingType.GARRISON: return CreateInstance( new GarrisonInstance( localPlayer ), ref m_garrisons );
            case eBuildingType.POWERUP_LAB: return CreateInstance( new PowerupLabInstance( localPlayer ), ref m_powerupLabs );
            case eBuildingType.RESEARCH_LAB: return CreateInstance( new ResearchLabInstance( localPlayer ), ref m_researchLabs );
            case eBuildingType.DECORATION: return CreateInstance( new DecorationInstance( localPlayer ), ref m_decorations );
            case eBuildingType.MINE: return CreateInstance( new MineInstance( localPlayer ), ref m_mines );
            case eBuildingType.HAMMER: return CreateInstance( new HammerInstance( localPlayer ), ref m_hammers );
            case eBuildingType.ROADBLOCK: return CreateInstance( new RoadblockInstance( localPlayer ), ref m_roadblocks );
            case eBuildingType.SPIKES: return CreateInstance( new SpikesInstance( localPlayer ), ref m_spikes );
            case eBuildingType.ANTI_TANK_TOWER : return CreateInstance( new AntiTankTowerInstance( localPlayer ), ref m_antiTankTowers );
            case eBuildingType.ANTI_SCOUT_TOWER: return CreateInstance( new AntiScoutTowerInstance( localPlayer ), ref m_antiScoutTowers );
            case eBuildingType.ANTI_ARTILLERY_TOWER: return CreateInstance( new AntiArtilleryTowerInstance( localPlayer ), ref m_antiArtilleryTowers );
            case eBuildingType.ANTI_AIR_TOWER: return CreateInstance( new AntiAirTowerInstance( localPlayer ), ref m_antiAirTowers );
            default: 
            { 
                Debug.LogError( "UNSUPPORTED TYPE " + type );
                break;
            }
        }
        return null;
    }

    /// <summary>
    /// Adds the instance to its typed list and returns it as the base type, so each Factory case
    /// fits in one expression.
    /// </summary>
    private BuildingInstance CreateInstance<T>( T instance, ref List<T> managedList ) where T : BuildingInstance
    {
        managedList.Add( instance );
        return instance;
    }

    public int GetNextID()
    {
        // Post-increment returns the current value and then advances it. For example, 10 is
        // returned and the next call gets 11.
        return m_nextID++;
    }

    /// <summary>
    /// Turns a finished construction into a building. It logs analytics, creates the instance,
    /// copies ID, defID and coordinates, calls Build, carries damage across, and then swaps the
    /// construction out of m_constructions. An ID not found is logged and returns null.
    /// </summary>
    public BuildingInstance FinishBuilding( int instanceID, bool localPlayer, int gemsSpent = 0)
    {
        for ( int i = 0; i < m_constructions.Count; i++ )
        {
            ConstructionInstance construction = m_constructions[ i ];
            if ( construction.m_instanceID == instanceID )
            {
                BuildingDefinition definition = BuildingStore.Instance().FindBuilding( construction.m_defID );
                if ( !TutorialController.Instance().IsInLesson() )
                {
                    float originalBuildTime = MathUtils.MinutesToSeconds( definition.m_buildTime );
                    float timeSaved = gemsSpent > 0 ? construction.GetTimeRemaining() : 0;
                    Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
                    parameters.Add( "building", definition.ID );
                    parameters.Add( "instance", instanceID.ToString() );
                    parameters.Add( "gems_used", gemsSpent.ToString() );
                    parameters.Add( "original_gems_cost", SegmentParams.Instance().m_gems.GetGemCostForTime( originalBuildTime ).ToString() );
                    parameters.Add( "original_build_time", originalBuildTime.ToString() );
                    parameters.Add( "time_saved", timeSaved.ToString() );
                    AnalyticsTracker.Instance().LogEvent( "building_finished", parameters );
                }

                BuildingInstance buildingInstance = Factory( definition.m_type, localPlayer );
                buildingInstance.ID = instanceID;
                buildingInstance.m_defID = definition.ID;
                buildingInstance.m_coords = new MapCoord( construction.m_coords );
                buildingInstance.Build( definition );
                // Damage is set after Build and without DamageConcrete, so only the flag carries
                // over.
                if ( construction.IsDamaged() )
                {
                    buildingInstance.SetDamaged();
                }
                m_buildings.Add( buildingInstance );

                // Removing by index is fine because the method returns before the loop continues.
                // OnInstantFinished then cancels the construction's timer and raises its
                // finishedEvent.
                m_constructions.RemoveAt( i );
                construction.OnInstantFinished();

                m_unseenFinishedConstructions.Add( buildingInstance );

                if ( finishConstructionCallback != null )
                {
                    finishConstructionCallback( construction, buildingInstance );
                }
                return buildingInstance;
            }
        }
        Debug.LogError( "CONSTRUCTION NO LONGER IN INVENTORY" );
        return null;
    }

    /// <summary>
    /// Public entry point that recomputes using the first powerup lab definition in BuildingStore.
    /// </summary>
    public void ResetPowerupLabCost()
    {
        if( BuildingStore.Instance() != null )
        {
            ResetPowerupLabCost( BuildingStore.Instance().m_powerupLabs[0] );
        }
    }

    /// <summary>
    /// Rewrites the shared definition's oil cost and build time so the next lab is priced by how
    /// many labs exist. Built labs plus labs under construction give the table index, clamped to
    /// the last entry. With 4 cost entries, 3 labs give index 3, and 6 labs also give index 3. An
    /// empty cost table leaves the definition unchanged. m_instanceBuildTime must be at least as
    /// long as m_instanceCost.
    /// </summary>
    private void ResetPowerupLabCost( BuildingDefinition buildingDef )
    {
        if( !m_isLocalPlayer )
        {
            return;
        }

        if( buildingDef.m_type == eBuildingType.POWERUP_LAB )
        {
            BuildingStore buildingStore = BuildingStore.Instance();
            int numBuildings = m_powerupLabs.Count;

            // Check constructions too
            foreach ( ConstructionInstance construct in m_constructions )
            {
                BuildingDefinition def = buildingStore.FindBuilding( construct.m_defID );
                if ( def.m_type == eBuildingType.POWERUP_LAB )
                {
                    numBuildings++;
                }
            }

            PowerupLabDefinition powerupDef = buildingDef as PowerupLabDefinition;
            if( powerupDef.m_instanceCost.Length > 0 )
            {
                numBuildings = Mathf.Min( numBuildings, powerupDef.m_instanceCost.Length - 1 );
                buildingDef.m_cost.m_oil = powerupDef.m_instanceCost[ numBuildings ];
                buildingDef.m_buildTime = powerupDef.m_instanceBuildTime[numBuildings];
            }
        }
    }

    public void StartConstruction( BuildingDefinition buildingDef, int instanceID, float lat, float lon )
    {
        // Always created as the local player's construction, whatever this inventory's flag, so
        // its finish timer is set by Init.
        ConstructionInstance construction = new ConstructionInstance( true );
        // Finish time is absolute server seconds with at least one second of delay. For example, a
        // 10-minute build finishes 600 seconds from now.
        construction.Init( instanceID, buildingDef.ID, lat, lon, ServerTime.GetCurrentTimeInSeconds() + Mathf.Max( buildingDef.m_buildTime * 60, 1 ) );
        m_constructions.Add( construction );

        // Runs after the construction is added so a new lab under construction raises the next
        // lab's cost.
        ResetPowerupLabCost( buildingDef );

        if ( startConstructionCallback != null )
        {
            startConstructionCallback( construction );
        }

        // Analytics are skipped during tutorial lessons, as in the other logging paths.
        if ( !TutorialController.Instance().IsInLesson() )
        {
            Dictionary<string, string> parameters = AnalyticsTracker.Instance().GetParamsDictionary();
            parameters.Add( "building", buildingDef.ID );
            parameters.Add( "instance", instanceID.ToString() );
            parameters.Add( "building_lat", lat.ToString() );
            parameters.Add( "building_lon", lon.ToString() );
            AnalyticsTracker.Instance().LogEvent("building_purchased", parameters );
        }
    }

    /// <summary>
    /// instanceID must name an existing building, because FindBuilding's null result is used
    /// directly. The building's own upgradeStartedEvent fires before startUpgradeCallback.
    /// </summary>
    public void StartUpgrade( int instanceID )
    {
        BuildingInstance buildingInstance = FindBuilding( instanceID );
        buildingInstance.StartUpgrade();
        if ( startUpgradeCallback != null )
        {
            startUpgradeCallback( buildingInstance );
        }
    }

    /// <summary>
    /// Applies the upgrade, queues the building as unseen, and raises finishUpgradeCallback.
    /// instanceID must name an existing building.
    /// </summary>
    public BuildingInstance FinishUpgrading( int instanceID, int gemsSpent = 0 )
    {
        BuildingInstance buildingInstance = FindBuilding( instanceID );
        buildingInstance.ApplyUpgrade( gemsSpent );

        m_unseenUpgradedBuildings.Add( buildingInstance );

        if ( finishUpgradeCallback != null )
        {
            finishUpgradeCallback( buildingInstance );
        }
        return buildingInstance;
    }

    /// <summary>
    /// Linear search of m_buildings. A missing ID is logged and returns null.
    /// </summary>
    public BuildingInstance FindBuilding( int instanceID )
    {
        foreach ( BuildingInstance building in m_buildings )
        {
            if ( building.ID == instanceID )
            {
                return building;
            }
        }
        Debug.LogError( "Couldn't find building " + instanceID );
        return null;
    }

    /// <summary>
    /// Searches only m_farms, so IDs of other building types are not found.
    /// </summary>
    public FarmInstance FindFarm( int instanceID )
    {
        foreach ( FarmInstance building in m_farms )
        {
            if ( building.ID == instanceID )
            {
                return building;
            }
        }
        Debug.LogError( "Couldn't find farm " + instanceID );
        return null;
    }

    /// <summary>
    /// Sums the capacity of silos holding the given resource, and returns 0 when there are none.
    /// </summary>
    public int GetMaxStoredResource( eResourceType type )
    {
        int result = 0;

        foreach ( SiloInstance silo in m_silos )
        {
            if ( silo.GetSiloType() == type )
            {
                result += silo.GetMaxStoredResource();
            }
        }
        return result;
    }

    public bool IsDamagePending()
    {
        return m_damaged.Count > 0;
    }

    /// <summary>
    /// Only empties the pending damaged IDs; no building state is changed here.
    /// </summary>
    public void ApplyDamage()
    {
        m_damaged.Clear();
    }

    public float GetModelScale()
    {
        // Scale falls linearly from 1 at 10 or fewer buildings to 0.65 at 50 or more. For example,
        // 30 buildings give t = 0.5 and a scale of 0.825.
        float lerp = Mathf.InverseLerp( 10,50, m_buildings.Count );
        return Mathf.Lerp( 1, 0.65f, lerp );
    }

    public int GetMaxTankUnitSpace()
    {
        // Starts from the base allowance in GameParams, and each garrison adds its own limit.
        int result = GameParams.Instance().m_baseParams.m_numTanks;

        foreach ( GarrisonInstance building in m_garrisons )
        {
            result += building.GetMaxUnitLimit();
        }

        return result;
    }

    public int GetMaxNumDefendingTanks()
    {
        int result = 0;

        foreach ( GarrisonInstance building in m_garrisons )
        {
            result += building.GetMaxSpawnedTanks();
        }

        return result;
    }

    /// <summary>
    /// Farms are matched on farm type and silos on resource type. Other types pass NUM, which the
    /// type checks ignore for them.
    /// </summary>
    public int GetNumBuildingsOfType( BuildingDefinition definition )
    {
        if ( definition.m_type == eBuildingType.FARM )
        {
            FarmDefinition def = definition as FarmDefinition;
            return GetNumBuildingsOfType( definition.m_type, def.m_farmType );
        }
        else if ( definition.m_type == eBuildingType.SILO )
        {
            SiloDefinition def = definition as SiloDefinition;
            return GetNumBuildingsOfType( definition.m_type, def.m_resourceType );
        }
        return GetNumBuildingsOfType( definition.m_type, eResourceType.NUM );
    }

    /// <summary>
    /// Counts both built buildings and constructions. For FARM or SILO with the default NUM, only
    /// entries whose resource is NUM would match.
    /// </summary>
    public int GetNumBuildingsOfType( eBuildingType type, eResourceType resourceType = eResourceType.NUM )
    {
        int result = 0;

        foreach ( BuildingInstance building in m_buildings )
        {
            if ( IsBuildingType( building, type, resourceType ) )
            {
                result++;
            }
        }

        foreach ( ConstructionInstance construction in m_constructions )
        {
            BuildingDefinition buildingDef = BuildingStore.Instance().FindBuilding( construction.m_defID );
            if( IsBuildingType( buildingDef, type, resourceType ) )
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// A definition matches only if its type is equal. Farms and silos must also match on resource;
    /// every other type matches on type alone.
    /// </summary>
    private bool IsBuildingType(BuildingDefinition definition, eBuildingType type, eResourceType resourceType)
    {
        if (definition.m_type != type)
        {
            return false;
        }

        if ( definition.m_type == eBuildingType.FARM )
        {
            FarmDefinition farmDef = definition as FarmDefinition;
            return farmDef.m_farmType == resourceType;
        }
        else if ( definition.m_type == eBuildingType.SILO )
        {
            SiloDefinition siloDef = definition as SiloDefinition;
            return siloDef.m_resourceType == resourceType;
        }
        return true;
    }

    /// <summary>
    /// Same rule as the definition overload, but reads the resource from the live farm or silo
    /// instance.
    /// </summary>
    private bool IsBuildingType(BuildingInstance building, eBuildingType type, eResourceType resourceType)
    {
        if (building.m_type != type)
        {
            return false;
        }

        if ( building.m_type == eBuildingType.FARM )
        {
            FarmInstance farm = building as FarmInstance;
            return farm.GetFarmType() == resourceType;
        }
        else if ( building.m_type == eBuildingType.SILO )
        {
            SiloInstance silo = building as SiloInstance;
            return silo.GetSiloType() == resourceType;
        }
        return true;
    }
		
    /// <summary>
    /// Returns the inventory's own list, so changes a caller makes affect this inventory.
    /// </summary>
    public List<BuildingInstance> GetUnseenFinishedConstructions()
    {
        return m_unseenFinishedConstructions;
    }

    public List<BuildingInstance> GetUnseenUpgradedBuildings()
    {
        return m_unseenUpgradedBuildings;
    }

    /// <summary>
    /// True when either unseen list has at least one entry.
    /// </summary>
    public bool HasUnseenActivity()
    {
        return m_unseenUpgradedBuildings.Count + m_unseenFinishedConstructions.Count > 0;
    }

    public void ClearUnseenBuildings()
    {
        m_unseenFinishedConstructions.Clear();
        m_unseenUpgradedBuildings.Clear();
    }
};

// Represents a construction which is in progress, belonging to one player

[Serializable]
public class ConstructionInstance
{
    /// <summary>
    /// finishedEvent fires from both OnBuildFinished and OnInstantFinished. repairedEvent fires
    /// from Repair.
    /// </summary>
    public delegate void StateUpdatedDelegate( ConstructionInstance buildingInstance );
    public event StateUpdatedDelegate finishedEvent;
    public event StateUpdatedDelegate repairedEvent;

    public ConstructionInstance( bool localPlayer )
    {
        m_localPlayer = localPlayer;
    }

    ~ConstructionInstance()
    {
        m_finishedEvent.Cancel();
    }

    /// <summary>
    /// Coordinates and IDs are always set, but the finish timer is set only for the local player.
    /// finishTime is absolute server seconds.
    /// </summary>
    public void Init( int instanceID, string defID, float lat, float lon, double finishTime )
    {
        m_coords = new MapCoord( lat, lon );
        m_instanceID = instanceID;
        m_defID = defID;
        if ( m_localPlayer )
        {
            m_finishedEvent.Set( m_instanceID + " CONSTRUCTION", finishTime, OnBuildFinished );
        }
    }

    public void Read( Hashtable ht )
    {
        HashTableReader reader = new HashTableReader( ht );
        Serialise( reader );
    }

    /// <summary>
    /// Unlike Init, this sets the timer regardless of m_localPlayer; OnBuildFinished then checks
    /// ownership itself. A missing finishTime leaves the timer at 0.
    /// </summary>
    void Serialise( HashTableReader serialiser )
    {
        serialiser.Serialise( "defID", ref m_defID );
        serialiser.Serialise( "ID", ref m_instanceID );
        serialiser.Serialise( "damaged", ref m_isDamaged );

        float lon = 0.0f;
        float lat = 0.0f;
        serialiser.Serialise( "lon", ref lon );
        serialiser.Serialise( "lat", ref lat );
        double finishTime = 0;
        serialiser.Serialise( "finishTime", ref finishTime );

        m_coords = new MapCoord( lat, lon );
        m_finishedEvent.Set( m_instanceID + " CONSTRUCTION", finishTime, OnBuildFinished );
    }

    /// <summary>
    /// Fields are read in Write's order: defID, ID, damaged, latitude, longitude. No timer is set,
    /// so GetTimeRemaining reflects the event's default state.
    /// </summary>
    public void Read( BinaryReader br )
    {
        m_defID = br.ReadString();
        m_instanceID = br.ReadInt32();
        m_isDamaged = br.ReadBoolean();
        float lat = br.ReadSingle();
        float lon = br.ReadSingle();
        m_coords = new MapCoord( lat, lon );
    }

    public void Write( BinaryWriter bw )
    {
        bw.Write( m_defID );
        bw.Write( m_instanceID );
        bw.Write( m_isDamaged );
        bw.Write( m_coords.Latitude );
        bw.Write( m_coords.Longitude );
    }

    public float GetTimeRemaining()
    {
        return m_finishedEvent.GetTimeRemaining();
    }

    /// <summary>
    /// Absolute trigger time in server seconds. GetTimeRemaining gives the seconds still to wait.
    /// </summary>
    public double GetFinishTime()
    {
        return m_finishedEvent.GetTimeOfTrigger();
    }

    public bool IsLocalPlayer()
    {
        return m_localPlayer;
    }

    public bool IsDamaged()
    {
        return m_isDamaged;
    }

    public MapCoord						    m_coords                                = null;
    private bool						    m_localPlayer						    = false;	// Whether or not this is a building which we own
    private bool						    m_isDamaged						        = false;
    public string						    m_defID						            = string.Empty;  
    /// <summary>
    /// -1 until Init or Read assigns it. It must be unique among the inventory's buildings and
    /// constructions, because FinishBuilding matches on it.
    /// </summary>
    public int							    m_instanceID				            = -1;
    private TimeSequencer.Event			    m_finishedEvent                         = new TimeSequencer.Event();

    /// <summary>
    /// Timer callback. Only the local player submits FinishConstructionLogic, but every
    /// construction cancels its timer and raises finishedEvent.
    /// </summary>
    private void OnBuildFinished()
    {
        if ( m_localPlayer )
        {
            FinishConstructionLogic finishConstructionLogic = new FinishConstructionLogic( this );
            finishConstructionLogic.Submit( null );
        }
        m_finishedEvent.Cancel();
        if ( finishedEvent != null )
        {
            finishedEvent( this );
        }
    }

    /// <summary>
    /// Used by FinishBuilding after removing the construction. It cancels the timer and notifies
    /// listeners without submitting finish logic again.
    /// </summary>
    public void OnInstantFinished()
    {
        m_finishedEvent.Cancel();
        if ( finishedEvent != null )
        {
            finishedEvent( this );
        }
    }

    /// <summary>
    /// Only clears the flag and raises repairedEvent; both time arguments are unused here.
    /// </summary>
    public void Repair( double currentTime, double damagedTime )
    {
        m_isDamaged = false;
        if ( repairedEvent != null )
        {
            repairedEvent( this );
        }
    }
};
