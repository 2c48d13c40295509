/*
 * Runs the home-base HUD, where one menu state (off, context, attack or misc) decides which panel
 * is open. SwitchMenuState closes the old panel, either by playing its exit animation or by hiding
 * the context menu, before it records and opens the new one. The current selection is held in the
 * static active fields of BuildingMapObject, ConstructionMapObject and BaseMapObject.
 * ShowContextMenu lays out buttons and a selection widget around that selection, and Update
 * refreshes its timer and gem cost every frame. Screen transition messages subscribe and
 * unsubscribe inventory and base events, whose handlers send OnShowContextMenu to the selected
 * object so the menu rebuilds. When constructions or upgrades finish, a guarded coroutine waits
 * for this screen to be idle and shows a unit unlock screen for a new tank factory tier.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ViewBaseScreen : MonoBehaviour
{										     
	/// <summary>
	/// Each member is a separate bit so callers can OR several together. ShowContextMenu and
	/// HideContextMenu look up a child named after each member plus "Button", so a new member needs
	/// a child object with that name under this screen.
	/// </summary>
	[Flags]
	public enum ContextMenuItems
	{
		Info = 1 << 0,
		BuildTanks = 1 << 1,
		SetDefences = 1 << 2,
		UpgradeUnits = 1 << 3,
		Powerup = 1 << 4,
		Upgrade = 1 << 5,
		Finish = 1 << 6,
		Reposition = 1 << 7,
	}

	/// <summary>
	/// Records which panel is open; only one can be open at a time, and SwitchMenuState is the only
	/// place that changes it.
	/// </summary>
	enum MenuState
	{
		Off,
		Context,
		Attack,
		Misc,
	}

	MenuState m_menuState = MenuState.Off;
	/// <summary>
	/// Set by ShowContextMenu and cleared by HideContextMenu; Update's timer refresh and the
	/// inventory event handlers do nothing while it is false.
	/// </summary>
	bool m_contextMenuShowing = false;
	/// <summary>
	/// Set once the CommonBase screen has been inserted into this screen's input receivers, so
	/// OnTransitionToScreenStarted does that insertion only once.
	/// </summary>
	bool m_addedCommonBase = false;

	// widgets
	public UILabel m_finishGemAmountLabel = null;
	public GameObject m_retaliateButton;
	/// <summary>
	/// Badge on the rival list button showing how many revenges are available, with its label held
	/// in the next field.
	/// </summary>
	GameObject m_numRivals;
	UILabel m_numRivalsLabel;
	GameObject m_unclaimedAchievementsButton;

	/// <summary>
	/// The whole context panel is toggled by this object, and its stretchable background is resized
	/// in ShowContextMenu to fit the number of visible buttons.
	/// </summary>
	public GameObject m_contextMenuBackground;
	public UISprite m_contextMenuScalableBackground;
	public UILabel m_contextMenuNameLabel;
	public GameObject m_contextMenuTimeObject;
	UILabel m_contextMenuTimeLabel;
	UILabel m_contextMenuRoadLabel;
	/// <summary>
	/// Created from a resource in Awake rather than found as a child, then moved onto the selected
	/// building, construction or base in world space.
	/// </summary>
	GameObject m_selectionWidget;

	GameObject m_attackMenuObject;
	GameObject m_miscMenuObject;

	GameObject m_rivalListButton;
	GameObject m_eventsButton;
	UILabel m_eventTimeLabel;
	/// <summary>
	/// True while a region event is running; Update counts the event label down until the time
	/// reaches zero and then clears it.
	/// </summary>
	bool m_updateEventsLabel = false;
	GameObject m_leaderboardButton;

	GameObject m_achievementsButton;
	TutorialMessageScreen m_tutorialMessageScreen;
	/// <summary>
	/// Holds one shown state at a time, "Retaliate", "War", "Leaderboard" or "Quick" (or an empty
	/// name); UpdateQuickActionButton picks which.
	/// </summary>
	SimpleStateMachine m_quickAction;

	// drag gesture tracking
	Vector2 m_totalDrag = Vector2.zero;
	float m_lastDragTime = 0f;

	/// <summary>
	/// Guard that stops DoCheckForUnlocks from running twice at once;
	/// OnTransitionAwayFromScreenStarted resets it because stopping the coroutines skips the
	/// coroutine's own reset.
	/// </summary>
	bool m_checkForUnlocksRunning = false;

	// init
	void Awake()
	{
		// context menu
		m_contextMenuTimeLabel = m_contextMenuTimeObject.GetComponentInChildren<UILabel>();
		m_contextMenuRoadLabel = GameObjectUtils.FindChildGameObject( transform, "RoadLabel" ).GetComponent<UILabel>();
		GameObject selectionWidgetPrefab = Resources.Load("Buildings/Widgets/SelectionWidget") as GameObject;
		m_selectionWidget = UnityEngine.Object.Instantiate(selectionWidgetPrefab) as GameObject;
		m_selectionWidget.SetActive(false);
		// Runs after the selection widget exists because HideContextMenu deactivates it along with
		// every context button.
		HideContextMenu();

		m_attackMenuObject = GameObjectUtils.FindChildGameObject(transform, "AttackMenu");
		m_miscMenuObject = GameObjectUtils.FindChildGameObject(transform, "MenuButtons");

		m_rivalListButton = GameObjectUtils.FindChildGameObject(transform, "3_RivalList");
		m_numRivals = GameObjectUtils.FindChildGameObject(m_rivalListButton.transform, "CODE_NumRivals");
		m_numRivalsLabel = m_numRivals.GetComponentInChildren<UILabel>();

		m_eventsButton = GameObjectUtils.FindChildGameObject(transform, "1_Events");
		m_leaderboardButton = GameObjectUtils.FindChildGameObject(transform, "0_Map");

		m_achievementsButton = GameObjectUtils.FindChildGameObject(transform, "Achievements");
		m_tutorialMessageScreen = FEScreenManager.Instance().FindScreen("TutorialOverlay").GetComponent<TutorialMessageScreen>();

		m_unclaimedAchievementsButton = GameObjectUtils.FindChildGameObject(transform, "NewAchievementsButton");

		m_quickAction = GameObjectUtils.GetChildComponent<SimpleStateMachine>( transform, "QuickAction" );
		// The event countdown label sits inside the "War" state object of the quick action
		// machine, not directly under this screen.
		m_eventTimeLabel = GameObjectUtils.GetChildComponent<UILabel>(m_quickAction.GetStateObject("War").transform, "CODE_TimeRemaining");
	}

	/// <summary>
	/// Toggles the attack panel between open and closed. Clicks are ignored while its animation
	/// plays so an in and out clip never overlap, and the selection is cleared first so no building
	/// stays highlighted behind the panel.
	/// </summary>
	void OnAttackMenuClicked()
	{
		if (m_attackMenuObject.animation.isPlaying)
		{
			return;
		}
		ClearSelectedBuilding();

		if (m_menuState == MenuState.Attack)
		{
			SwitchMenuState(MenuState.Off);
		}
		else
		{
			SwitchMenuState(MenuState.Attack);
		}
	}

	/// <summary>
	/// Toggles the misc panel the same way as the attack panel, but without the check for a running
	/// animation.
	/// </summary>
	void OnMiscMenuClicked()
	{
		ClearSelectedBuilding();

		if (m_menuState == MenuState.Misc)
		{
			SwitchMenuState(MenuState.Off);
		}
		else
		{
			SwitchMenuState(MenuState.Misc);
		}
	}

	/// <summary>
	/// Leaves the base for the map screen, crossfading to the pre-battle music and closing any open
	/// menu before the state switch.
	/// </summary>
	void OnAttackMapButton()
	{
		MusicManager.Instance().TransitionMusic("PreBattleMusic", 0.25f, 0.25f);
		OnClearContextMenu();
		GameStateController.Instance().SwitchToState(GameStateController.eState.Map);
	}
	
	void OnShopClicked()
	{
		FEScreenManager.Instance().PushScreen("ShopTopLevel");
		OnClearContextMenu();
	}

	/// <summary>
	/// Opens the context menu for whichever of the three static selections is set. It shows only
	/// the allowed buttons, centres them, sizes the background to fit, places the selection widget
	/// and fills in the name and road labels.
	/// </summary>
	public void ShowContextMenu(ContextMenuItems optionsToShow)
	{
		if (TutorialController.Instance().IsInLesson())
		{
			// During a tutorial lesson the controller may narrow the requested items before any
			// button is shown.
			optionsToShow = TutorialController.Instance().GetContextItems(optionsToShow);
		}

		// If the context menu is already open, this hides it first, so a rebuild starts from blank
		// labels and hidden buttons.
		SwitchMenuState(MenuState.Context);
		List<Transform> menuItemTransforms = new List<Transform>();
		foreach (ContextMenuItems item in Enum.GetValues(typeof(ContextMenuItems)))
		{
			GameObject itemButton = GameObjectUtils.FindChildGameObject(transform, item.ToString() + "Button");
			// A button is shown only if its bit is present in the mask; buttons for the other bits
			// are deactivated explicitly.
			bool enabled = (optionsToShow & item) != 0;
			itemButton.SetActive(enabled);
			if (enabled)
				menuItemTransforms.Add(itemButton.transform);
		}

		// distribute menu items
		int width = 150;
		// Centres the row on x = 0. With 3 buttons the offset is (2 * -150) / 2 = -150, giving x =
		// -150, 0 and 150; with 4 it is -225, giving -225, -75, 75 and 225.
		int offsetToFirstButton = ((menuItemTransforms.Count - 1) * -width) / 2;
		for (var i = 0; i < menuItemTransforms.Count; ++i)
		{
			Vector3 pos = menuItemTransforms[i].localPosition;
			pos.x = offsetToFirstButton + width * i;
			menuItemTransforms[i].localPosition = pos;
		}

		m_contextMenuShowing = true;
		m_contextMenuBackground.SetActive(true);

		Vector3 scale = m_contextMenuScalableBackground.transform.localScale;
		// Divides by the parent's x scale so the background's width on screen matches 150 per
		// button; for example, 3 buttons under a parent of scale 1 give an x scale of 450.
		scale.x = width * menuItemTransforms.Count / m_contextMenuScalableBackground.transform.parent.localScale.x;
		m_contextMenuScalableBackground.transform.localScale = scale;

		m_selectionWidget.SetActive(true);
		// Kept hidden here; Update shows it on the next frame if the selection has time remaining.
		m_contextMenuTimeObject.SetActive(false);

		// find out which road our current object is attached to
		NavPointManager.Connection roadAttachedTo = null;

		// build mode - show nav points
		if (BuildingMapObject.activeBuilding != null)
		{
			m_selectionWidget.transform.localScale = Vector3.one;
			m_selectionWidget.transform.position = BuildingMapObject.activeBuilding.transform.position;
			m_selectionWidget.transform.rotation = BuildingMapObject.activeBuilding.transform.rotation;
			m_contextMenuNameLabel.text = BuildingStore.Instance().GetNiceName(BuildingMapObject.activeBuilding.GetBuildingInstance().m_defID);

			DraggableBuildingPlacer placer = BuildingMapObject.activeBuilding.GetComponent<DraggableBuildingPlacer>();
			roadAttachedTo = placer.GetClosestConnection();
		}
		
		if (ConstructionMapObject.activeConstruction != null)
		{
			m_selectionWidget.transform.localScale = Vector3.one;
			m_selectionWidget.transform.position = ConstructionMapObject.activeConstruction.transform.position;
			m_selectionWidget.transform.rotation = ConstructionMapObject.activeConstruction.transform.rotation;
			m_contextMenuNameLabel.text = BuildingStore.Instance().GetNiceName(ConstructionMapObject.activeConstruction.GetConstructionInstance().m_defID);

			DraggableBuildingPlacer placer = ConstructionMapObject.activeConstruction.GetComponent<DraggableBuildingPlacer>();
			roadAttachedTo = placer.GetClosestConnection();
		}

		if (BaseMapObject.activeBase != null)
		{
			// A base's road collision radius differs from a building's, so the ring is scaled by
			// their ratio on x and z to match the base footprint.
			float scaleRatio = Tweakables.Instance().baseRoadCollisionRadius / Tweakables.Instance().buildingRoadCollisionRadius;
			m_selectionWidget.transform.localScale = new Vector3(scaleRatio, 1, scaleRatio);
			m_selectionWidget.transform.position = BaseMapObject.activeBase.transform.position;
			m_selectionWidget.transform.rotation = BaseMapObject.activeBase.transform.rotation;
			// The label is passed one more than the value GetBaseLevel returns.
			m_contextMenuNameLabel.text = Localization.Get("TEXT_Base_Level", PlayerData.GetBaseData().GetBaseLevel() + 1);

			DraggableBuildingPlacer placer = BaseMapObject.activeBase.GetComponent<DraggableBuildingPlacer>();
			roadAttachedTo = placer.GetClosestConnection();
		}

		// set road name
		if (roadAttachedTo != null)
		{
			string streetName = roadAttachedTo.a.GetStreetName(roadAttachedTo.b);
			// An empty street name falls back to the localized public footpath text.
			m_contextMenuRoadLabel.text = (streetName != string.Empty) ? streetName : Localization.Get("TEXT_Public_Footpath");
		}
	}

	// Context menu buttons

	void OnBuildingActionButton()
	{
		if (BuildingMapObject.activeBuilding != null)
		{
			BuildingMapObject.activeBuilding.SendMessage("OnBuildingActionButton");
		}
	}
	
	/// <summary>
	/// Info is forwarded to a selected building and to a selected base; a selected construction
	/// gets nothing.
	/// </summary>
	void OnInfoButton()
	{
		if (BuildingMapObject.activeBuilding != null)
		{
			BuildingMapObject.activeBuilding.SendMessage("OnInfoButton");
		}

		if (BaseMapObject.activeBase != null)
		{
			BaseMapObject.activeBase.SendMessage("OnInfoButton");
		}
	}

	/// <summary>
	/// The upgrade screen is given the selected building's instance, or null when no building is
	/// selected (for example when the base is selected), before it is pushed.
	/// </summary>
	void OnUpgradeButton()
	{
		UpgradeScreen upgradeScreen = FEScreenManager.Instance().FindScreenComponent<UpgradeScreen>("UpgradeScreen");
		
		if (BuildingMapObject.activeBuilding != null)
		{
			upgradeScreen.SetBuilding(BuildingMapObject.activeBuilding.GetBuildingInstance());
		}
		else
		{
			upgradeScreen.SetBuilding(null);
		}

		FEScreenManager.Instance().PushScreen("UpgradeScreen");
	}

	void OnShowConstructionTanks()
	{
		ConstructionTanksScreen.Show();
	}

	/// <summary>
	/// Picks the target in priority order: construction, then building, then base. Each branch
	/// converts the time left into gems with the same conversion Update uses for the label, submits
	/// an instant-finish logic if the player has enough gems, and otherwise shows the can't-afford
	/// dialog.
	/// </summary>
	void OnFinishButton()
	{
		if (ConstructionMapObject.activeConstruction != null)
		{
			ConstructionInstance constructionInstance = ConstructionMapObject.activeConstruction.GetConstructionInstance();
			float timeLeft = constructionInstance.GetTimeRemaining();
			if (timeLeft > 0f)
			{
				int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(timeLeft);
				if (gemCost <= PlayerData.GetResourceInventory().GetGems())
				{
					// logic
					InstantFinishConstructionLogic logic = new InstantFinishConstructionLogic(constructionInstance.m_instanceID, gemCost);
					logic.Submit();
				}
				else
				{
					// can't afford
					UnableToAffordDialog.ShowForGems("finish construction " + constructionInstance.m_defID);
				}
			}
			else
			{
				// A construction with no time left is only logged; no gems are spent.
				FEScreenManager.Instance().LogTrackedTransitions("Context Menu: Trying to finish construction " + constructionInstance.m_instanceID + " which is already finished");
			}
		}
		else if (BuildingMapObject.activeBuilding != null)
		{
			BuildingInstance buildingInstance = BuildingMapObject.activeBuilding.GetBuildingInstance();
			// An upgrade in progress takes priority over a running building action on the same
			// building.
			if (buildingInstance.IsUpgrading())
			{
				float timeLeft = buildingInstance.GetUpgradeTimeRemaining();
				if (timeLeft > 0f)
				{
					int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(timeLeft);
					if (gemCost <= PlayerData.GetResourceInventory().GetGems())
					{
						// logic
						InstantFinishBuildingUpgradeLogic logic = new InstantFinishBuildingUpgradeLogic(buildingInstance, gemCost);
						logic.Submit();
					}
					else
					{
						// can't afford
						UnableToAffordDialog.ShowForGems("finish building upgrade " + buildingInstance.m_defID);
					}
				}
				else
				{
					FEScreenManager.Instance().LogTrackedTransitions("Context Menu: Trying to finish upgrade " + buildingInstance.ID + " which is already finished");

				}
			}
			else if (buildingInstance.IsBusyWithBuildingAction())
			{
				// Unlike the other branches, this one does not check for zero time left before
				// pricing the action.
				int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(buildingInstance.GetBuildingActionTimeLeft());
				if (gemCost <= PlayerData.GetResourceInventory().GetGems())
				{
					// logic
					if (buildingInstance is TankFactoryInstance)
					{
						// building action finish
						TankFactoryInstance tankFactoryInstance = (TankFactoryInstance)buildingInstance;
						InstantCollectTankLogic logic = new InstantCollectTankLogic(tankFactoryInstance, gemCost);			
						logic.Submit();

						// the visual garrison is updated on input - we need to update it here for the immediate finish so it doesn't stay hidden until the player taps somewhere
						PlayerData.GetBaseData().AssignTanksToGarrisons();
						foreach (GarrisonMapObject garrison in TrackedObject<GarrisonMapObject>.GetInstances())
						{
							garrison.UpdateUI();
						}
					}
					else if (buildingInstance is ResearchLabInstance)
					{
						ResearchLabInstance researchLabInstance = (ResearchLabInstance)buildingInstance;

						// show unlock screen
						TankDefinition tankDefinition = researchLabInstance.GetCurrentResearchTankDef();
						// The unit unlock screen is set up with the tank definition read before
						// the collect logic is submitted, and it is pushed before that logic runs.
						UnitUnlockScreen unitUnlockScreen = FEScreenManager.Instance().FindScreenComponent<UnitUnlockScreen>("UnitUnlock");
						unitUnlockScreen.Init(tankDefinition);
						FEScreenManager.Instance().PushScreen("UnitUnlock");

						InstantCollectVehicleResearchLogic logic = new InstantCollectVehicleResearchLogic(researchLabInstance, gemCost);
						logic.Submit();
					}

					// refresh the menu
					BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
				}
				else
				{
					// can't afford
					UnableToAffordDialog.ShowForGems("building action " + buildingInstance.m_defID);
				}
			}
		}
		else if (BaseMapObject.activeBase != null)
		{
			BaseData baseData = PlayerData.GetBaseData();
			float timeLeft = baseData.GetUpgradeTimeRemaining();
			if (timeLeft > 0f)
			{
				int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(timeLeft);
				if (gemCost <= PlayerData.GetResourceInventory().GetGems())
				{
					// logic
					InstantFinishBaseUpgradeLogic logic = new InstantFinishBaseUpgradeLogic(gemCost);
					logic.Submit();
				}
				else
				{
					// can't afford
					UnableToAffordDialog.ShowForGems("finish base upgrade");
				}
			}
			else
			{
				FEScreenManager.Instance().LogTrackedTransitions("Context Menu: Trying to finish base upgrade which is already finished");
			}
		}
		else
		{
			Debug.LogError("Don't know what entity to finish");
		}
	}

	void OnRepositionButton()
	{
		// Expects a selected building; activeBuilding is used without a null check.
		BuildingMapObject.activeBuilding.transform.parent = MiscObjectsContainer.Instance().transform; // reparent to the same parent as the check lines so they don't move with the building
		DraggableBuildingPlacer placer = BuildingMapObject.activeBuilding.GetComponent<DraggableBuildingPlacer>();

		if (BuildingMapObject.activeBuilding.GetComponent<GarrisonMapObject>() != null)
		{
			// Passing the snap distance limits the preview distance for garrisons, while other
			// buildings use the placer's default reposition mode.
			placer.SetRepositionMode(Tweakables.Instance().garrisonMaxDistanceToSnapToRoad);	// garrisons can only preview distance to road that would be connected to
		}
		else
		{
			placer.SetRepositionMode();
		}

		// The building's map object component is disabled while the confirm screen handles the
		// move.
		BuildingMapObject.activeBuilding.enabled = false;

		ConfirmBuildingScreen confirmScreen = FEScreenManager.Instance().FindScreenComponent<ConfirmBuildingScreen>("ConfirmBuilding");
		// The flag is set before the push so the confirm screen starts in reposition mode.
		confirmScreen.m_isRepositionMode = true;
		FEScreenManager.Instance().PushScreen("ConfirmBuilding");
	}

	// view base screen events
	void OnTransitionToScreenStarted()
	{
		AchievementNotificationWidget.Instance().Init( transform );

		// Fills the first null slot in the first external input receiver's roots with the
		// CommonBase screen. The loop stops at the first null slot whether or not that screen is
		// found, and the flag stays false when no slot is filled, so the attempt repeats on the
		// next transition.
		if (!m_addedCommonBase)
		{
			FEScreen viewBaseScreen = gameObject.GetComponent<FEScreen>();
			if (viewBaseScreen.m_externalInputReceivers.Length > 0)
			{
				for (int i = 0; i < viewBaseScreen.m_externalInputReceivers[0].m_roots.Length; i++)
				{
					if (viewBaseScreen.m_externalInputReceivers[0].m_roots[i] == null)
					{
						FEScreen commonBaseScreen = FEScreenManager.Instance().FindScreen("CommonBase");
						if (commonBaseScreen != null)
						{
							viewBaseScreen.m_externalInputReceivers[0].m_roots[i] = commonBaseScreen.transform;
							m_addedCommonBase = true;
						}
						break;
					}
				}
			}
		}

		BuildingsController.Instance().ForceBuildingsToNeutral(false, true);

		GameObjectPoolController.Instance().EnsurePool("RangeCircle", "UI/RangeCircle", 1, false);

		// These subscriptions must match the unsubscriptions in OnTransitionAwayFromScreenStarted.
		// Factories and labs that finish construction later are subscribed in FinishConstruction.
		BuildingInventory inventory = PlayerData.GetBuildingInventory();
		inventory.finishConstructionCallback += FinishConstruction;
		inventory.startUpgradeCallback += StartUpgrade;
		inventory.finishUpgradeCallback += FinishUpgrade;
		PlayerData.GetBaseData().upgradeFinishedEvent += FinishBaseUpgrade;
		foreach (TankFactoryInstance tankFactory in inventory.m_tankFactories)
		{
			tankFactory.readyToCollectEvent += TankFactoryReadyToCollect;
		}
		foreach (ResearchLabInstance researchLab in inventory.m_researchLabs)
		{
			researchLab.readyToCollectEvent += ResearchLabReadyToCollect;
		}

		// The rival list button appears only when there are rivals and no lesson is running. The
		// revenge badge appears only when its count is above zero, and during a lesson the badge
		// is hidden while the button's active state is left unchanged.
		int numRivals = PlayerData.GetBattleData().GetNumRivals();
		if (numRivals > 0)
		{
			if (!TutorialController.Instance().IsInLesson())
			{
				m_rivalListButton.SetActive(true);

				int numRevenges = PlayerData.GetBattleData().GetNumRevengesAvailable();
				m_numRivals.SetActive(numRevenges > 0);
				m_numRivalsLabel.text = numRevenges.ToString();
			}
			else
			{
				m_numRivals.SetActive(false);
			}
		}
		else
		{
			m_rivalListButton.SetActive(false);
		}

		// The event button and countdown are shown only for an event that is running and is not
		// new.
		bool isInRegionEvent = PlayerData.GetRegionEventData().IsInEvent() && !PlayerData.GetRegionEventData().IsInNewEvent();
		m_eventsButton.SetActive( isInRegionEvent );
		m_updateEventsLabel = isInRegionEvent;

		bool isReadyForWorldWar = PlayerData.IsReadyForWorldWar();
		m_leaderboardButton.SetActive( isReadyForWorldWar );

		// Rechecks revenge, event and leaderboard state every time the screen is entered.
		UpdateQuickActionButton();

		// Don't allow access to Achievements screen during a tutorial lesson
		m_achievementsButton.SetActive(!TutorialController.Instance().IsInLesson()); 

		// Show indicator on Achievements button if there are unclaimed achievements
		bool unclaimedAchievements = PlayerData.GetAchievements().HasUnclaimedAchievements();
		m_unclaimedAchievementsButton.SetActive(unclaimedAchievements);

		// clear context menu state
		if (ConstructionMapObject.activeConstruction != null)
			ConstructionMapObject.activeConstruction.SendMessage("OnClick");

		if (BuildingMapObject.activeBuilding != null)
			BuildingMapObject.activeBuilding.SendMessage("OnClick");

		if (BaseMapObject.activeBase != null)
			BaseMapObject.activeBase.SendMessage("OnClick");
	}

	/// <summary>
	/// Picks one quick action in priority order: a pending revenge, then a running non-new region
	/// event, then the leaderboard (ready for world war, the "Contextual_Leaderboard" tutorial step
	/// recorded, and at least 10 medals), then quick match outside a lesson, and otherwise the
	/// empty state.
	/// </summary>
	void UpdateQuickActionButton()
	{
		bool hasRevenge = PlayerData.GetBattleData().GetQuickRevengePlayerID() != null;
		bool inRegionEvent = PlayerData.GetRegionEventData().IsInEvent() && !PlayerData.GetRegionEventData().IsInNewEvent();
		bool isReadyForWorldWar = PlayerData.IsReadyForWorldWar();

		if (hasRevenge)
		{
			Dictionary<string, string> eventParams = AnalyticsTracker.Instance().GetParamsDictionary();
			eventParams.Add("revenge_player_id", PlayerData.GetBattleData().GetQuickRevengePlayerID());
			// An analytics event is logged every time this method selects the retaliate state,
			// including repeat calls from RetaliateImmuneCallback.
			AnalyticsTracker.Instance().LogEvent("retaliate_button_shown", eventParams);

			m_quickAction.SetState("Retaliate");
		}
		else if (inRegionEvent)
		{
			m_quickAction.SetState("War");
		}
		else if (isReadyForWorldWar && PlayerData.GetBaseData().GetTutorialSteps().ContainsKey("Contextual_Leaderboard") && PlayerData.GetMedals() >= 10 )
		{
			m_quickAction.SetState("Leaderboard");
		}
		else if (!TutorialController.Instance().IsInLesson())
		{
			m_quickAction.SetState("Quick");
		}
		else
		{
			m_quickAction.SetState(string.Empty);
		}
	}

	/// <summary>
	/// Rebuilds the context menu only when the factory that became ready is the one currently
	/// selected.
	/// </summary>
	public void TankFactoryReadyToCollect(TankFactoryInstance tankFactoryInstance)
	{
		if (BuildingMapObject.activeBuilding != null && BuildingMapObject.activeBuilding.GetBuildingInstance() == tankFactoryInstance)
		{
			BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
		}
	}

	public void ResearchLabReadyToCollect(ResearchLabInstance labInstance)
	{
		if (BuildingMapObject.activeBuilding != null && BuildingMapObject.activeBuilding.GetBuildingInstance() == labInstance)
		{
			BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
		}
	}

	/// <summary>
	/// The input manager's selection is reset only when a building was selected, but all three
	/// static selection fields are nulled in every case.
	/// </summary>
	void ClearSelectedBuilding()
	{
		if (BuildingMapObject.activeBuilding != null)
		{
			FEScreenManagerInput.Instance().SetSelectedGameObject(null);
		}

		ConstructionMapObject.activeConstruction = null;
		BuildingMapObject.activeBuilding = null;
		BaseMapObject.activeBase = null;
	}

	void OnTransitionAwayFromScreenStarted()
	{
		m_checkForUnlocksRunning = false;
		// Also stops a pending DoCheckForUnlocks, so its guard is reset on the line before.
		StopAllCoroutines();

		BuildingInventory inventory = PlayerData.GetBuildingInventory();
		inventory.finishConstructionCallback -= FinishConstruction;
		inventory.startUpgradeCallback -= StartUpgrade;
		inventory.finishUpgradeCallback -= FinishUpgrade;
		PlayerData.GetBaseData().upgradeFinishedEvent -= FinishBaseUpgrade;
		foreach (TankFactoryInstance tankFactory in inventory.m_tankFactories)
		{
			tankFactory.readyToCollectEvent -= TankFactoryReadyToCollect;
		}
		foreach (ResearchLabInstance researchLab in inventory.m_researchLabs)
		{
			researchLab.readyToCollectEvent -= ResearchLabReadyToCollect;
		}
	}

	void OnTransitionAwayFromScreenFinished()
	{
		// The panel is closed only after the away transition finishes.
		SwitchMenuState(MenuState.Off);
	}

	void OnTransitionToScreenFinished()
	{
		if (MusicManager.Instance().IsPlaying("ThemeMusic"))
		{
			// Coming from the theme music, the crossfade to ambient uses longer explicit
			// durations; otherwise the manager's default timing is used.
			MusicManager.Instance().TransitionMusic("AmbientBaseMusic", 10f, 1f);
		}
		else
		{
			MusicManager.Instance().TransitionMusic("AmbientBaseMusic");
		}

		PurchaseController.Instance().CheckForPurchases();
		if (!TutorialController.Instance().IsInLesson())
		{
			Appirater.CheckForInit();
		}

		CheckForUnlocks(true);
	}

	/// <summary>
	/// Called when an overlay closes. It restores the base music and pushes the client message
	/// dialog if a message is waiting.
	/// </summary>
	void OnResumeFromOverlay(string screenName)
	{
		MusicManager.Instance().TransitionMusic("AmbientBaseMusic");

		// if we have a client message pending, show it now
		if (PlayerData.GetMessageData().IsMessagePending())
		{
			FEScreenManager.Instance().PushScreen("ClientMessageDialog");
		}
	}
	// end view base screen events

	void OnClick()
	{
		// A tap on empty screen space closes any open menu and clears the selection.
		OnClearContextMenu();
	}

	void OnDragGesture(Vector2 delta)
	{
		// Drags are ignored while the tutorial overlay is on the stack, or during a transition in
		// a lesson, unless the tutorial message is persistent.
		if ((FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay")
			|| (FEScreenManager.Instance().IsTransitioning() && TutorialController.Instance().IsInLesson()))
			&& (m_tutorialMessageScreen == null || !m_tutorialMessageScreen.IsPersistant()))
		{
			return;
		}

		if (Time.realtimeSinceStartup - m_lastDragTime > 1.0f)
		{
			m_totalDrag = Vector2.zero;
		}
		m_lastDragTime = Time.realtimeSinceStartup;

		m_totalDrag += delta;
		// Compares squared lengths against 10% of the screen height. At a height of 1080 the
		// threshold is 108 pixels (11664 squared), summed across drags that come less than a
		// second apart.
		if (m_totalDrag.sqrMagnitude > Screen.height * 0.1f * (Screen.height * 0.1f))
		{
			OnClearContextMenu();
		}
	}

	public void OnClearContextMenu()
	{
		ClearSelectedBuilding();
		SwitchMenuState(MenuState.Off);
	}

	/// <summary>
	/// Deactivates every context button, the background, the selection widget and the time row, and
	/// blanks the name and road labels.
	/// </summary>
	void HideContextMenu()
	{
		// hide all context menu buttons
		foreach (ContextMenuItems item in Enum.GetValues(typeof(ContextMenuItems)))
		{
			GameObject itemButton = GameObjectUtils.FindChildGameObject(transform, item.ToString() + "Button");
			itemButton.SetActive(false);
		}

		m_contextMenuShowing = false;
		m_contextMenuBackground.SetActive(false);
		m_selectionWidget.SetActive(false);

		// don't want the name to still show while it's fading out
		m_contextMenuNameLabel.text = "";
		m_contextMenuRoadLabel.text = "";

		m_contextMenuTimeObject.SetActive(false);
	}

	/// <summary>
	/// Runs an unlock check and subscribes a newly built factory or lab, so buildings finished
	/// while on this screen get the same ready-to-collect refresh as those subscribed on entry.
	/// </summary>
	void FinishConstruction(ConstructionInstance construction, BuildingInstance building)
	{
		CheckForUnlocks(false);

		if (building is TankFactoryInstance)
		{
			((TankFactoryInstance)building).readyToCollectEvent += TankFactoryReadyToCollect;
		}
		if (building is ResearchLabInstance)
		{
			((ResearchLabInstance)building).readyToCollectEvent += ResearchLabReadyToCollect;
		}

		if (!m_contextMenuShowing)
			return;

		// If the finished construction was selected, the selection moves to the BuildingMapObject
		// holding the new building instance and its menu is rebuilt; if several objects match, the
		// last one found wins.
		if (ConstructionMapObject.activeConstruction != null && construction == ConstructionMapObject.activeConstruction.GetConstructionInstance())
		{
			// update active building
			BuildingMapObject[] buildingMapObjects = BuildingsController.Instance().GetComponentsInChildren<BuildingMapObject>();
			foreach (BuildingMapObject buildingMapObject in buildingMapObjects)
			{
				if (buildingMapObject.GetBuildingInstance() == building)
				{
					ConstructionMapObject.activeConstruction = null;
					BuildingMapObject.activeBuilding = buildingMapObject;
					BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the open context menu when the selected building begins upgrading.
	/// </summary>
	void StartUpgrade(BuildingInstance building)
	{
		if (!m_contextMenuShowing)
			return;

		if (BuildingMapObject.activeBuilding != null && building == BuildingMapObject.activeBuilding.GetBuildingInstance())
		{
			BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
		}
	}

	void FinishUpgrade(BuildingInstance building)
	{
		CheckForUnlocks(false);

		if (!m_contextMenuShowing)
			return;

		// Looks the upgraded instance up again among the map objects and reselects the match
		// before rebuilding its menu.
		if (BuildingMapObject.activeBuilding != null && building == BuildingMapObject.activeBuilding.GetBuildingInstance())
		{
			BuildingMapObject[] buildingMapObjects = BuildingsController.Instance().GetComponentsInChildren<BuildingMapObject>();
			foreach (BuildingMapObject buildingMapObject in buildingMapObjects)
			{
				if (buildingMapObject.GetBuildingInstance() == building)
				{
					BuildingMapObject.activeBuilding = buildingMapObject;
					BuildingMapObject.activeBuilding.SendMessage("OnShowContextMenu");
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the context menu for a selected base once its upgrade completes.
	/// </summary>
	void FinishBaseUpgrade(BaseData baseData)
	{
		if (!m_contextMenuShowing)
			return;

		if (BaseMapObject.activeBase != null)
		{
			BaseMapObject.activeBase.SendMessage("OnShowContextMenu");
		}
	}

	void Update()
	{
		if (m_contextMenuShowing)
		{
			// Time is taken in the same priority order as OnFinishButton: construction, then
			// building upgrade, then building action, then base. It stays zero when nothing is
			// running, which hides the time row.
			float upgradeTimeRemaining = 0f;
			if (ConstructionMapObject.activeConstruction != null)
			{
				ConstructionInstance constructionInstance = ConstructionMapObject.activeConstruction.GetConstructionInstance();
				upgradeTimeRemaining = constructionInstance.GetTimeRemaining();
			}
			else if (BuildingMapObject.activeBuilding != null)
			{
				BuildingInstance buildingInstance = BuildingMapObject.activeBuilding.GetBuildingInstance();
				if (buildingInstance.IsUpgrading())
				{
					upgradeTimeRemaining = buildingInstance.GetUpgradeTimeRemaining();
				}
				else if (buildingInstance.IsBusyWithBuildingAction())
				{
					upgradeTimeRemaining = buildingInstance.GetBuildingActionTimeLeft();
				}
			}
			else if (BaseMapObject.activeBase != null)
			{
				upgradeTimeRemaining = PlayerData.GetBaseData().GetUpgradeTimeRemaining();
			}

			int gemCost = SegmentParams.Instance().m_gems.GetGemCostForTime(upgradeTimeRemaining);
			m_finishGemAmountLabel.text = gemCost.ToString();
			
			// Rounds up so a remaining 12.3 seconds shows as 13 and the timer never reads zero
			// while time is left.
			m_contextMenuTimeLabel.text = TimeString.FormatSecondsAsTime(Mathf.CeilToInt(upgradeTimeRemaining));
			m_contextMenuTimeObject.SetActive(upgradeTimeRemaining > 0);
		}

		if (m_updateEventsLabel)
		{
			// Truncates the event time to whole seconds; once it reaches zero or less the label
			// shows the finished text and stops updating.
			int timeRemaining = (int)PlayerData.GetRegionEventData().GetTimeRemaining();
			
			if (timeRemaining <= 0)
			{
				// Event is over - stop updating the label.
				// Stepping through the alert will get the player back to normal, just convert the text string to say 'event ended' for now.
				m_eventTimeLabel.text = Localization.Get("TEXT_Finished");
				m_updateEventsLabel = false;
			}
			else
			{
				m_eventTimeLabel.text = TimeString.FormatSecondsAsTime(timeRemaining);
			}
		}
	}

	// detect new factory unlocks
	bool IsNewFactoryUnlock(BuildingInstance factory)
	{
		BuildingDefinition factoryDef = BuildingStore.Instance().FindBuilding(factory.m_defID);
		List<TankFactoryInstance> factories = PlayerData.GetBuildingInventory().m_tankFactories;
		foreach (TankFactoryInstance existingFactory in factories)
		{
			if (existingFactory.ID != factory.ID)
			{
				BuildingDefinition existingFactoryDef = BuildingStore.Instance().FindBuilding(existingFactory.m_defID);
				if (existingFactoryDef.m_level >= factoryDef.m_level)
				{
					return false;
				}
			}
		}

		return true;
	}

	/// <summary>
	/// The argument is not used; every call starts a coroutine, and the guard inside it makes extra
	/// calls exit at once.
	/// </summary>
	void CheckForUnlocks(bool isTransitioning)
	{
		StartCoroutine(DoCheckForUnlocks());
	}

	IEnumerator DoCheckForUnlocks()
	{
		if (m_checkForUnlocksRunning)
		{
			yield break;
		}

		m_checkForUnlocksRunning = true;
		
		// wait until we're at this screen with no transitions running and no overlays
		while (!FEScreenManager.Instance().IsAtScreen(name) || FEScreenManager.Instance().IsTransitioning())
		{
			yield return 0;
		}
		
		// Upgraded buildings are checked before newly finished constructions. The first building
		// that triggers an unlock clears every unseen building and ends the check, so only one
		// unlock screen is shown per pass.
		if (PlayerData.GetBuildingInventory().HasUnseenActivity())
		{
			List<BuildingInstance> upgradedBuildings = PlayerData.GetBuildingInventory().GetUnseenUpgradedBuildings();
			foreach (BuildingInstance building in upgradedBuildings)
			{
				if (CheckBuildingForUnlocks(building))
				{
					PlayerData.GetBuildingInventory().ClearUnseenBuildings();
					yield break;
				}
			}
			
			List<BuildingInstance> newBuildings = PlayerData.GetBuildingInventory().GetUnseenFinishedConstructions();
			foreach (BuildingInstance building in newBuildings)
			{
				if (CheckBuildingForUnlocks(building))
				{
					PlayerData.GetBuildingInventory().ClearUnseenBuildings();
					yield break;
				}
			}
		}
		
		m_checkForUnlocksRunning = false;
	}

	/// <summary>
	/// Shows the unlock screen for the level 0 tank of the type a new top-tier factory unlocks,
	/// popping the tutorial overlay first.
	/// </summary>
	bool CheckBuildingForUnlocks(BuildingInstance building)
	{
		// check for new factories
		if (building.m_type == eBuildingType.TANK_FACTORY && IsNewFactoryUnlock(building))
		{
			if (FEScreenManager.Instance().IsScreenOnStack("TutorialOverlay"))
			{
				FEScreenManager.Instance().PopScreen("TutorialOverlay");
			}

			TankFactoryDefinition factoryDef = BuildingStore.Instance().FindBuilding(building.m_defID) as TankFactoryDefinition;
			TankDefinition.TankType tankType = factoryDef.GetUnlockedUnitType();
			TankDefinition tankDef = TankStore.Instance().GetTankAtLevel(tankType, 0);
			UnitUnlockScreen unitUnlockScreen = FEScreenManager.Instance().FindScreenComponent<UnitUnlockScreen>("UnitUnlock");
			unitUnlockScreen.Init(tankDef);
			FEScreenManager.Instance().PushScreen("UnitUnlock");
			return true;
		}

		return false;
	}

	void OnRetaliateButton()
	{
		// The attack flow starts only for a non-empty player ID, but the menu is closed either
		// way.
		string imminentAttacker = PlayerData.GetBattleData().GetQuickRevengePlayerID();
		if (!string.IsNullOrEmpty(imminentAttacker))
		{
			TargetBaseOverviewScreen targetBaseOverviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
			targetBaseOverviewScreen.StartPreAttackFlow(imminentAttacker, true, "retaliate_button", RetaliateImmuneCallback);
		}

		OnClearContextMenu();
	}

	/// <summary>
	/// Runs when the revenge target cannot be attacked. It clears the stored revenge ID and
	/// rechecks the quick action before the default handler shows the error, so the retaliate
	/// button is not offered again.
	/// </summary>
	void RetaliateImmuneCallback(GetAttackDataLogic logic)
	{
		// clear the quick counterattack if they aren't shielded before we show the error
		PlayerData.GetBattleData().ClearQuickRevengePlayerID();
		UpdateQuickActionButton();
		TargetBaseOverviewScreen.DefaultPlayerImmuneCallback(logic);
	}

	void OnRivalListButton()
	{
		FEScreenManager.Instance().PushScreen("RivalsList");
		OnClearContextMenu();
	}

	void OnEventButton()
	{
		FEScreenManager.Instance().PushScreen("EventGlobalWar");
		OnClearContextMenu();
	}

	void OnRandomAttackButton()
	{
		TargetBaseOverviewScreen targetBaseOverviewScreen = FEScreenManager.Instance().FindScreenComponent<TargetBaseOverviewScreen>("TargetBaseOverview");
		// Starts a quick match attack flow through the target overview screen and then closes any
		// open menu.
		targetBaseOverviewScreen.StartQuickMatchFlow("quick_match");
		OnClearContextMenu();
	}

	/// <summary>
	/// Closes the old panel before opening the new one, even when they are the same. Switching from
	/// Context to Context hides the menu and leaves it hidden until ShowContextMenu fills it in
	/// again, and the misc panel reuses the attack menu's clip names on its own animation.
	/// </summary>
	void SwitchMenuState(MenuState menuState)
	{
		switch(m_menuState)
		{
		case MenuState.Attack:
			m_attackMenuObject.animation.Play("AttackMenu_OUT");
			break;
		case MenuState.Misc:
			m_miscMenuObject.animation.Play("AttackMenu_OUT");
			break;
		case MenuState.Context:
			HideContextMenu();
			break;
		}

		m_menuState = menuState;

		switch(m_menuState)
		{
		case MenuState.Attack:
			m_attackMenuObject.animation.Play("AttackMenu_IN");
			break;
		case MenuState.Misc:
			m_miscMenuObject.animation.Play("AttackMenu_IN");
			break;
		case MenuState.Context:
			break;
		}
	}

	void OnFacebookClicked()
	{
		FEScreenManager.Instance().PushScreen("FBMain");
	}

	private void OnAchievementsClicked()
	{
		FEScreenManager.Instance().PushScreen("AchievementsScreen");
	}

	/// <summary>
	/// Turns on the unclaimed achievements indicator when an achievement unlocks while this screen
	/// is active.
	/// </summary>
	private void OnAchievementUnlocked()
	{
		m_unclaimedAchievementsButton.SetActive(true);
	}
}
