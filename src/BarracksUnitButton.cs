/*
 * Barracks list button that shows a tank definition in one of three state-machine views. ACTIVE is
 * used when the definition is its type's current inventory definition, LOCKED when it needs
 * research or its type is not unlocked, and DEACTIVE otherwise. SetTankDefinition picks the state,
 * fills that state's icon and label, and records whether research is needed and the unlock level.
 * OnClick reads the same state to open the unit stats screen or show a locked or unavailable
 * message. Awake must run first so that the per-state references exist.
 */
using UnityEngine;

[RequireComponent (typeof (SimpleStateMachine))]
public class BarracksUnitButton : MonoBehaviour 
{
	private SimpleStateMachine m_state;

	private UISprite m_icon;
	private UILabel m_nameLabel;
	private UILabel m_countLabel;

	private UISprite m_inactiveIcon;
	private UILabel m_inactiveNameLabel;

	private UISprite m_lockedIcon;
	private UILabel m_lockedNameLabel;

	/// <summary>
	/// One star object per level, found under CODE_UnitLevel as children named 0 to 4.
	/// </summary>
	private GameObject[] m_starIcons = new GameObject[5];

	private TankDefinition m_tankDef;
	private bool m_needsResearch;
	private int m_unlockLevel;
	
	private void Awake()
	{
		m_state = GetComponent<SimpleStateMachine>();
		
		// Set up the state machine references
		//  - Reference for each state will only be found if they occur
		//    in this order, as per the name transition logic of the machine
		GameObject activeState = m_state.GetStateObject("ACTIVE");
		m_icon = GameObjectUtils.GetChildComponent<UISprite>(activeState.transform, "TankIcon");
		m_nameLabel = GameObjectUtils.GetChildComponent<UILabel>(activeState.transform, "NameLabel");
		m_countLabel = GameObjectUtils.GetChildComponent<UILabel>(activeState.transform, "CountLabel");
		Transform levelContainer = GameObjectUtils.FindChildTransform(activeState.transform, "CODE_UnitLevel");
		for (int i = 0; i < m_starIcons.Length; i++)
		{
			m_starIcons[i] = GameObjectUtils.FindChildGameObject(levelContainer, i.ToString());
		}

		GameObject deactiveState = m_state.GetStateObject("DEACTIVE");
		m_inactiveIcon = GameObjectUtils.GetChildComponent<UISprite>(deactiveState.transform, "TankIcon");
		m_inactiveNameLabel = GameObjectUtils.GetChildComponent<UILabel>(deactiveState.transform, "NameLabel");

		GameObject lockedState = m_state.GetStateObject("LOCKED");
		m_lockedIcon = GameObjectUtils.GetChildComponent<UISprite>(lockedState.transform, "TankIcon");
		m_lockedNameLabel = GameObjectUtils.GetChildComponent<UILabel>(lockedState.transform, "NameLabel");
    }

	public void SetTankDefinition(TankDefinition tankDef, bool typeUnlocked)
	{
		m_tankDef = tankDef;

		// Determine if this tank is unavailable because of new LAB research or new Tank level research
		int typeIndex = (int) tankDef.m_type;
		// The inventory holds one current definition per type, indexed by the type's integer
		// value. For example, an inventory definition at level 1 and this definition at level 2
		// means research is needed.
		m_needsResearch = tankDef.m_level > (PlayerData.GetTankInventory()).m_definitions[typeIndex].m_level;

		if (m_needsResearch || typeUnlocked == false)
		{
			// Locked, but should need research or need to unlock the tank type with a factory upgrade
			m_unlockLevel = -1;

			// m_unlockLevel stays -1 if no lab or factory lists this tank.
			if (m_needsResearch)
			{
				// The first research lab whose vehicle list contains this tank's ID supplies the
				// lab level that unlocks it.
				foreach (ResearchLabDefinition researchLab in BuildingStore.Instance().m_researchLabs)
				{
					if (System.Array.IndexOf(researchLab.m_vehicles, tankDef.ID) != -1)
					{
						m_unlockLevel = researchLab.m_level;
						break;
					}
				}
			}
			else
			{
				// Reached only when research is done but the type is locked, so the first factory
				// that lists the type supplies the level.
				foreach (TankFactoryDefinition factory in BuildingStore.Instance().m_tankFactories)
				{
					if (factory.m_unlockedUnitTypes.Contains(tankDef.m_type))
					{
						m_unlockLevel = factory.m_level;
						break;
					}
				}
			}
			
			m_state.SetState("LOCKED");
			TankSpriteUtils.SetSpriteForTank(m_lockedIcon, tankDef);
            m_lockedNameLabel.text = tankDef.m_niceName;
		}
		else if (tankDef == (PlayerData.GetTankInventory()).m_definitions[typeIndex])
		{
			// Unlocked
			m_state.SetState("ACTIVE");
			int unitCount = (int)PlayerData.GetTankInventory().m_unitCounts[typeIndex];	
			TankSpriteUtils.SetSpriteForTank(m_icon, tankDef);
		    m_nameLabel.text = tankDef.m_niceName;
			m_countLabel.text = "" + unitCount;

			for (int i = 0; i < m_starIcons.Length; i++)
			{
				// Stars are lit up to the definition's level, so level 2 shows stars 0, 1 and 2.
				m_starIcons[i].SetActive(i <= tankDef.m_level);
			}
			// Flags the stars' parent grid to reposition now that their visibility has changed.
			m_starIcons[0].transform.parent.GetComponent<SRUIGrid>().repositionNow = true;
		}
		else
		{
			// Deactivated
			Assert.Test(tankDef.ID != (PlayerData.GetTankInventory()).m_definitions[typeIndex].ID,
			                "Def copied " + tankDef.ID);

			// Reached when the definition is researched and its type unlocked, but it is not the
			// inventory's current definition for that type; a click then reports it as no longer
			// available.
			m_state.SetState("DEACTIVE");
			TankSpriteUtils.SetSpriteForTank(m_inactiveIcon, tankDef);
            m_inactiveNameLabel.text = tankDef.m_niceName;
		}
	}

	private void OnClick()
	{
		if (m_state.IsState("ACTIVE"))
		{
			UnitStatsScreen unitStatsScreen = FEScreenManager.Instance().FindScreenComponent<UnitStatsScreen>("UnitStats");
			unitStatsScreen.SetTank(m_tankDef);
			FEScreenManager.Instance().PushScreen("UnitStats");
		}
		else if (m_state.IsState("DEACTIVE"))
		{
			MessageDialog.Show(Localization.Get("TEXT_UnitNoLongerAvailable"), 0.0f, true);
			return;
		}
		else if (m_state.IsState("LOCKED"))
		{
			if (m_needsResearch)
			{
				// Levels are stored zero-based, so one is added for display; with the -1 default
				// the message shows level 0.
				MessageDialog.Show(Localization.Get("TEXT_ResearchAvailable_At_Lab_Level", (m_unlockLevel + 1)), 
					0.0f, true);
			}
			else
			{
				MessageDialog.Show(Localization.Get("TEXT_Unlocked_At_Factory_Level", (m_unlockLevel + 1)), 
					0.0f, true);
			}
		}
	}
}
