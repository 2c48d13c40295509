/*
 * Drives a research lab panel that has two states. In BUSY it shows the unit being researched with
 * a live countdown, a gem cost and pay or collect buttons. In AVAILABLE it lists possible
 * next-level upgrades and compares stats for the one selected. ResetResearchLab reads the active
 * building and picks the state. InitUpgrades builds the Research options and feeds them to a
 * recycling DraggableList through ConfigureButton, and OnUpgradeSelected fills the stat bars and
 * costs. Starting, collecting or paying submits a logic request and switches the state. Update
 * polls the finish event only while busy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ResearchLabScreen : MonoBehaviour {
	
	/// <summary>
	/// Top-level state machine with "BUSY" and "AVAILABLE" child objects that Awake searches for
	/// labels and buttons.
	/// </summary>
	private SimpleStateMachine		m_state; 
	/// <summary>
	/// Shows "Prompt" until an upgrade is picked, then "Details".
	/// </summary>
	private SimpleStateMachine		m_detailsOrPromptState;

	// busy bits
	private UILabel					m_tankTimeLeftLabel;
	private UILabel					m_tankCompleteCostLabel;
	/// <summary>
	/// Non-null only in the busy state; that is what Update tests before polling.
	/// </summary>
	private TimeSequencer.Event 	m_tankEvent;
	
	private ResearchLabInstance		m_labInstance;
	private ResearchLabDefinition	m_labDefinition;
	
	private List<Transform>			m_activeUnitStars;
	private UILabel					m_activeUnitName;
	private UISprite				m_activeUnitIcon;
	
	private	GameObject				m_startProductionButton;
	private GameObject				m_collectButton;
	private GameObject				m_payToCompleteButton;

	private DraggableList			m_list;
	/// <summary>
	/// The list recycles button objects, so ConfigureButton clears this whenever the selected
	/// button is reused for another entry.
	/// </summary>
	private SelectResearchOnClick	m_selectedButton;
	private Research				m_selectedResearch;
	
	private	List<Research> 			m_researchOptions = new List<Research>();
	
	private SRUIGrid				m_statGrid;

	/// <summary>
	/// Each value must have a StatBar in m_statBars, because OnUpgradeSelected looks up every stat
	/// and a missing key throws.
	/// </summary>
	public enum Stat { Health, Damage, Speed, FireRate, Range };
	
	[Serializable]
	public class StatBar
	{
		public Stat		m_stat;
		public GameObject m_gameObject;
		
		[HideInInspector]
		public UILabel	m_nameLabel;
		
		[HideInInspector]
		public UISmoothAnimateSlider	m_oldBar;
		
		[HideInInspector]
		public UISmoothAnimateSlider	m_newBar;
	}
	
	public StatBar[]				m_statBars;
	/// <summary>
	/// Filled in Awake from m_statBars. If two bars share a stat, the later one wins.
	/// </summary>
	private Dictionary<Stat,StatBar> m_statBarForStat = new Dictionary<Stat,StatBar>();

	// Other details
	private UILabel 				m_oilTotalCostLabel;
	private UILabel 				m_prospectiveBuildTimeLabel;
	private UILabel 				m_labLevelLabel;

	[Serializable]
	class Research
	{
		public			TankDefinition			current;
		public			TankDefinition			next;
		public			bool					typeUnlocked;
		public			int						labLevel;
		/// <summary>
		/// Assigned when the list configures a row, so OnUpgradeSelected can map a clicked button
		/// back to its option.
		/// </summary>
		public			SelectResearchOnClick	button;
		
		public Research(TankDefinition _current, TankDefinition _next, bool _typeUnlocked, int _labLevel)
		{
			current = _current;
			next = _next;
			typeUnlocked = _typeUnlocked;
			labLevel = _labLevel;
		}
	}
	
	private void Awake()
	{
		m_state = GetComponentInChildren<SimpleStateMachine>();
		m_list = GetComponentsInChildren<DraggableList>(true)[0];
		
		m_detailsOrPromptState = GameObjectUtils.GetChildComponent<SimpleStateMachine>(transform, "DetailsOrPrompt");
		
		
		// the 'chose to upgrade' section
		Transform availableSection = m_state.GetStateObject("AVAILABLE").transform;

		m_oilTotalCostLabel = GameObjectUtils.GetChildComponent<UILabel>(availableSection, "OilRequired");		
		m_prospectiveBuildTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(availableSection, "BuildTime");
		
		// the 'upgrading!' section
		Transform busySection = m_state.GetStateObject("BUSY").transform;

		m_tankTimeLeftLabel = GameObjectUtils.GetChildComponent<UILabel>(busySection, "TimeToFinish");
		m_tankCompleteCostLabel = GameObjectUtils.GetChildComponent<UILabel>(busySection, "GemsToFinish");
		
		m_activeUnitStars = GameObjectUtils.GetNumberedChildren<Transform>(GameObjectUtils.FindChildTransform(busySection, "CODE_UnitLevel"));
		m_activeUnitName = GameObjectUtils.GetChildComponent<UILabel>(busySection, "TankName");
		m_activeUnitIcon = GameObjectUtils.GetChildComponent<UISprite>(busySection, "TankIcon");
		
		// buttons
		m_startProductionButton = GameObjectUtils.FindChildGameObject(availableSection, "BuildButton");
		m_collectButton = GameObjectUtils.FindChildGameObject(busySection, "CollectButton");
		m_payToCompleteButton = GameObjectUtils.FindChildGameObject(busySection, "PayButton");

		
		// stats
		m_statGrid = GameObjectUtils.GetChildComponent<SRUIGrid>(availableSection, "Details");

		foreach (StatBar bar in m_statBars)
		{
			m_statBarForStat[bar.m_stat] = bar;
			bar.m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(bar.m_gameObject.transform, "CODE_PropertyName");
			bar.m_oldBar = GameObjectUtils.GetChildComponent<UISmoothAnimateSlider>(bar.m_gameObject.transform, "OldAmount");
			bar.m_newBar = GameObjectUtils.GetChildComponent<UISmoothAnimateSlider>(bar.m_gameObject.transform, "NewAmount");
		}
		
		
		Transform titleSection = GameObjectUtils.FindChildTransform(transform, "Title");
		m_labLevelLabel = GameObjectUtils.GetChildComponent<UILabel>(titleSection, "LevelLabel");
		
	}
	
	private void Update()
	{
		if ( m_tankEvent != null )
		{
			if (m_tankEvent.IsActive())
			{
				// The gem cost is recomputed each frame from the remaining time, so it falls as
				// the timer runs down.
				m_tankTimeLeftLabel.text = TimeString.FormatSecondsAsTime((int)m_tankEvent.GetTimeRemaining());
				m_tankCompleteCostLabel.text = SegmentParams.Instance().m_gems.GetGemCostForTime( m_tankEvent.GetTimeRemaining() ).ToString();
			}
			else
			{
				// Once the event is no longer active, collecting replaces paying.
				m_collectButton.SetActive(true);
				m_payToCompleteButton.SetActive(false);
			}
		}
	}

	public void ResetResearchLab()
	{
		m_labInstance = BuildingMapObject.activeBuilding.GetBuildingInstance() as ResearchLabInstance;
		m_labDefinition = BuildingStore.Instance().FindBuilding( m_labInstance.m_defID ) as ResearchLabDefinition;

		if ( m_labInstance.IsBuilding() )
		{
			SetBusyState();
		}
		else
		{
			SetAvailableState();
		}
		
		// The definition level is zero-based and shown one-based: level 0 displays "1".
		m_labLevelLabel.text = ""+(m_labDefinition.m_level+1);
	}
	
	private void OnTransitionToScreenStarted()
	{
	}
	
	private void SetBusyState()
	{
		m_state.SetState("BUSY");
		
		TankDefinition tank = m_labInstance.GetCurrentResearchTankDef();
		
		for ( int i = 0; i < m_activeUnitStars.Count; ++i )
		{
			// Shows stars up to and including the tank's level, so level 0 shows one star and
			// level 2 shows three.
			m_activeUnitStars[i].gameObject.SetActive(i <= tank.m_level);
		}
		
		// Repositioning the grid packs the visible stars after some were hidden.
		m_activeUnitStars[0].parent.GetComponent<SRUIGrid>().repositionNow = true;
		
		m_activeUnitName.text = Localization.Get("TEXT_TankType_"+tank.m_type);
		TankSpriteUtils.SetSpriteForTank(m_activeUnitIcon, tank);
		
		m_tankEvent = m_labInstance.m_finishedEvent;
		// An inactive event means the research is finished, so collect is offered; an active one
		// offers paying instead.
		bool finishActive = m_tankEvent.IsActive();
		m_collectButton.SetActive(!finishActive);
		m_payToCompleteButton.SetActive(finishActive);
		
	}
	
	private void SetAvailableState()
	{
		m_state.SetState("AVAILABLE");
		
		
		// Selection is cleared before InitUpgrades rebuilds the options, so no stale Research can
		// match a row in ConfigureButton.
		m_selectedButton = null;
		m_selectedResearch = null;
		
		InitUpgrades();
		
		// Clearing the event stops Update's busy-state polling.
		m_tankEvent = null;
		

		m_detailsOrPromptState.SetState("Prompt");

		foreach( StatBar bar in m_statBars )
		{
			bar.m_oldBar.SetValueInstant(0);
			bar.m_newBar.SetValueInstant(0);
		}
		
		m_oilTotalCostLabel.text = "";
		m_prospectiveBuildTimeLabel.text = "";
		
		// The start button stays hidden until OnUpgradeSelected picks an option.
		m_startProductionButton.SetActive(false);
	}
	
	public void OnUpgradeSelected(SelectResearchOnClick button)
	{
		if ( null != m_selectedButton )
		{
			// The previous button is deselected before the lookup, even if the new button matches
			// no option.
			m_selectedButton.Deselect();
		}
		
		Research selectedResearch = m_researchOptions.Find(a => a.button == button);
		if ( null == selectedResearch )
		{
			return;
		}
		
		m_selectedButton = button;
		m_selectedResearch = selectedResearch;
		
		m_selectedButton.Select();

		m_detailsOrPromptState.SetState("Details");
				
		bool airMode = selectedResearch.current.m_type == TankDefinition.TankType.Air;
		
		// Air units hide the Health and FireRate bars, and the grid is repositioned to close the
		// gaps.
		m_statBarForStat[Stat.Health].m_gameObject.SetActive( !airMode );
		m_statBarForStat[Stat.FireRate].m_gameObject.SetActive( !airMode );
		
		m_statGrid.repositionNow = true;
		
		m_statBarForStat[Stat.Health].m_oldBar.SetValue( selectedResearch.current.m_uiStats.health );
		m_statBarForStat[Stat.Damage].m_oldBar.SetValue( selectedResearch.current.m_uiStats.damage );
		m_statBarForStat[Stat.Speed].m_oldBar.SetValue( selectedResearch.current.m_uiStats.speed );
		m_statBarForStat[Stat.FireRate].m_oldBar.SetValue( selectedResearch.current.m_uiStats.fireRate );
		m_statBarForStat[Stat.Range].m_oldBar.SetValue( selectedResearch.current.m_uiStats.range );
		
		m_statBarForStat[Stat.Health].m_newBar.SetValue( selectedResearch.next.m_uiStats.health );
		m_statBarForStat[Stat.Damage].m_newBar.SetValue( selectedResearch.next.m_uiStats.damage );
		m_statBarForStat[Stat.Speed].m_newBar.SetValue( selectedResearch.next.m_uiStats.speed );
		m_statBarForStat[Stat.FireRate].m_newBar.SetValue( selectedResearch.next.m_uiStats.fireRate );
		m_statBarForStat[Stat.Range].m_newBar.SetValue( selectedResearch.next.m_uiStats.range );

		// In air mode only the three visible bars are relabelled; the hidden bars keep their
		// earlier names.
		if ( airMode )	
		{
			m_statBarForStat[Stat.Damage].m_nameLabel.text = Localization.Get("TEXT_Damage_Stat");
			m_statBarForStat[Stat.Range].m_nameLabel.text = Localization.Get("TEXT_ExplosionRange_Stat");
			m_statBarForStat[Stat.Speed].m_nameLabel.text = Localization.Get("TEXT_ResponseSpeed_Stat");	//We repurposed this to be response speed. Hacky but works for now
		}
		else
		{
			m_statBarForStat[Stat.Damage].m_nameLabel.text = Localization.Get("TEXT_Damage_Stat");
			m_statBarForStat[Stat.Range].m_nameLabel.text = Localization.Get("TEXT_Range_Stat");
			m_statBarForStat[Stat.Speed].m_nameLabel.text = Localization.Get("TEXT_Speed_Stat");
			m_statBarForStat[Stat.Health].m_nameLabel.text = Localization.Get("TEXT_Health_Stat");
			m_statBarForStat[Stat.FireRate].m_nameLabel.text = Localization.Get("TEXT_FireRate_Stat");
		}
		
		int currentOil = PlayerData.GetResourceInventory().GetOil();
		int cost = selectedResearch.next.m_researchCost.m_oil;
		
		m_oilTotalCostLabel.text = NGUIUtils.GetNiceNumber(selectedResearch.next.m_researchCost.m_oil);
		// The cost turns red only when it exceeds the oil held: 500 against 400 is red, and 500
		// against 500 is white.
		m_oilTotalCostLabel.color = cost > currentOil ? Color.red : Color.white;
		
		// The research time is multiplied by 60 before formatting, so 90 becomes 5,400 seconds.
		m_prospectiveBuildTimeLabel.text = TimeString.FormatSecondsAsTime( selectedResearch.next.m_timeToResearch*60 );
		
		m_startProductionButton.SetActive(true);
	}
	
	private void OnResearchStart()
	{
		if (!PlayerData.GetResourceInventory().CanAfford(m_selectedResearch.next.m_researchCost))
		{
			// The dialog receives ResearchStart as its continuation rather than starting the
			// research here.
			UnableToAffordDialog.ShowForResources(m_selectedResearch.next.m_researchCost, ResearchStart, "start research");
			return;
		}

		ResearchStart();
	}

	void ResearchStart()
	{
		new StartVehicleResearchLogic(m_labInstance, m_selectedResearch.next).Submit(null);

		// Runs after the submit because SetBusyState reads the lab's current research and its
		// finish event.
		SetBusyState();
	}
	
	private void OnResearchCollect()
	{
		BuildingMapObject.activeBuilding.GetComponent<ResearchLabMapObject>().OnCollectClicked();
		SetAvailableState();
	}

	private void OnPayToComplete()
	{
		// The gem price uses the remaining time at the moment of the click, the same formula
		// Update displays. Paying is allowed when the price equals the gems held.
		int cost = SegmentParams.Instance().m_gems.GetGemCostForTime( m_tankEvent.GetTimeRemaining() );
		if (cost <= PlayerData.GetResourceInventory().GetGems())
		{
			// The tank definition is read and the unlock screen pushed before the instant-collect
			// request is submitted.
			TankDefinition def = m_labInstance.GetCurrentResearchTankDef();
			
			UnitUnlockScreen unitUnlockScreen = FEScreenManager.Instance().FindScreenComponent<UnitUnlockScreen>( "UnitUnlock" );
			unitUnlockScreen.Init( def );
			FEScreenManager.Instance().PushScreen( "UnitUnlock" );
			
			new InstantCollectVehicleResearchLogic(m_labInstance, cost).Submit(null);
			SetAvailableState();
		}
		else
		{
			UnableToAffordDialog.ShowForGems("complete research");
		}
	}
	
	private void OnCancel()
	{
		Debug.LogWarning("No transaction!");
	}
	
	void InitUpgrades()
	{
		
		TankFactoryDefinition factory = null;
		
		// Picks the highest-level tank factory the player owns; on a tie the first one found is
		// kept.
		foreach (TankFactoryInstance instance in PlayerData.GetBuildingInventory().m_tankFactories)
		{
			TankFactoryDefinition def = (TankFactoryDefinition)BuildingStore.Instance().FindBuilding(instance.m_defID);
			
			if ( null == factory || def.m_level > factory.m_level )
			{
				factory = def;
			}
		}
		
		m_researchOptions.Clear();
		
		// With no tank factory there are no options, and the list is set to zero entries.
		if ( null != factory )
		{
			// Walks the first four tank definitions and casts the index to a TankType, so
			// definition order must match the TankType order.
			for (int i = 0; i < 4; i++)
			{
				TankDefinition oldDef = PlayerData.GetTankInventory().m_definitions[i];
				
				// Units already at their type's maximum level are left out of the list.
				if (oldDef.m_level == TankStore.Instance().GetMaxLevel(oldDef.m_type))
				{
					continue;
				}
				
				TankDefinition newDef = TankStore.Instance().GetTankAtLevel(oldDef.m_type, oldDef.m_level+1);
				bool typeUnlocked = factory.m_unlockedUnitTypes.Contains((TankDefinition.TankType)i);
				
				// look for lab
				int requiredLabLevel = -1;
				// Takes the first lab definition whose vehicle list holds the next level's ID. If
				// none does, -1 stays, and ConfigureButton never locks it for a lab level of 0 or
				// above.
				foreach( ResearchLabDefinition def in BuildingStore.Instance().m_researchLabs )
				{
					if ( Array.IndexOf( def.m_vehicles, newDef.ID ) != -1 )
					{
						requiredLabLevel = def.m_level;
						break;
					}
				}
				
				Research research = new Research( oldDef, newDef, typeUnlocked, requiredLabLevel );
				
				m_researchOptions.Add( research );
			}
		}
		
		// all the options, list
		m_list.SetSourceDataCount(ConfigureButton, m_researchOptions.Count);
	}
	
	private void ConfigureButton(Transform button, int index)
	{
		SelectResearchOnClick buttonController = button.GetComponent<SelectResearchOnClick>();
		
		// If we are recycling an object that was the selected object, deselect it first
		if ( buttonController == m_selectedButton )
		{
			m_selectedButton = null;
		}
		
		Research research = m_researchOptions[index];
		research.button = buttonController;
		
		// Checked in priority order: an unknown type, then a lab-level lock, then the current
		// selection, then available. For example, an unlocked type needing lab level 2 in a
		// level-1 lab shows as locked.
		if (!research.typeUnlocked)
		{
			buttonController.SetUnknown();
		}
		else if ( research.labLevel > m_labDefinition.m_level )
		{
			buttonController.SetLocked(research.next, research.labLevel);
			
		}
		else if ( research == m_selectedResearch )
		{
			// Re-marks the selection when its Research comes back onto a recycled button.
			m_selectedButton = buttonController;
			buttonController.SetSelected(research.next);
		}
		else
		{
			buttonController.SetAvailable(research.next);
		}
		
	}
	
	private void OnInfoButton()
	{
		// Shows stats for the tank the lab is currently researching.
		TankDefinition tankDef = m_labInstance.GetCurrentResearchTankDef();
		
		UnitStatsScreen statsScreen = FEScreenManager.Instance().FindScreenComponent<UnitStatsScreen>( "UnitStats" );
		statsScreen.SetTank(tankDef);
		FEScreenManager.Instance().PushScreen( "UnitStats" );
		
	}
}
