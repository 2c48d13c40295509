using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Battle panel listing the tank types in the player's inventory with their remaining counts,
/// tracking which type is active for deployment.
/// </summary>
public class AttackTankSelectionPanelV3 : MonoBehaviour
{
	private Dictionary<TankDefinition, int> tankCounts = new Dictionary<TankDefinition, int>();
	private SelectAttackTankUnitOnClick m_activeUnitButton;
	private TankDefinition m_activeTankDef;
	private List<TankDefinition> m_tankDefs;
	
	private Transform m_background;
	private DraggableList m_list;
	
	private Transform m_airstrikeCooldown;
	private UISlider m_airstrikeCooldownSlider;

	private GameObject m_maxActiveTanks;

	private void Awake()
	{
        m_background = GameObjectUtils.FindChildTransform(transform, "BackgroundSprite");
		m_list = GetComponent<DraggableList>();

		m_airstrikeCooldown = GameObjectUtils.FindChildTransform(transform, "AirstrikeCooldown");
		m_airstrikeCooldownSlider = m_airstrikeCooldown.GetComponentInChildren<UISlider>();
		m_airstrikeCooldown.gameObject.SetActive(false);

		m_maxActiveTanks = GameObjectUtils.FindChildGameObject(transform, "MaxActiveTanks");
		m_maxActiveTanks.SetActive(false);

	}

	private void OnTransitionToScreenStarted()
	{
		BattleController.Instance().m_attackTankPanel = this;
		m_maxActiveTanks.SetActive(false);

		if (m_activeUnitButton)
		{
			m_activeUnitButton.Deselect();
		}
		m_activeUnitButton = null;
		
		// Tracking which tank types we have already displayed
		tankCounts.Clear();
		
		TankInventory inventory = PlayerData.GetTankInventory();
		// Reads exactly four inventory slots, so the inventory must hold at least four entries. A
		// definition appearing twice keeps the later count.
		for (int i=0; i<4; i++)
		{
			TankDefinition def = inventory.m_definitions[i];
			int count = (int)inventory.m_unitCounts[i];
			tankCounts[def] = count;
		}
		
		// Create a list of tankDefs so we can access arbitrarily
		m_tankDefs = new List<TankDefinition>(tankCounts.Keys);

		// Sort such that ground tanks come first
		m_tankDefs.Sort((TankDefinition a, TankDefinition b)=> {
			if (a.m_type != b.m_type)
			{
				return a.m_type.CompareTo(b.m_type);
			}
			return a.m_level.CompareTo(b.m_level);
		});
		
		// Set the active tank to the 1st one with > 0
		foreach (TankDefinition def in m_tankDefs)
		{
			if (tankCounts[def] > 0)
			{
				m_activeTankDef = def;
				break;
			}
		}

		// Populate the list
		m_list.SetSourceDataCount(this.ConfigureButton, m_tankDefs.Count);
		
		// Stretch the background
		Vector3 scale = m_background.transform.localScale;
		// The background is scaled in X to the list width, so the sprite's unit scale must equal
		// one list unit.
		scale.x = m_list.GetWidth();
		m_background.transform.localScale = scale;

		// Initialize the airstrike block
		m_airstrikeCooldown.gameObject.SetActive(false);
    }
		
	public void OnUnitSelect(SelectAttackTankUnitOnClick button)
	{
		if (button == m_activeUnitButton)
		{
			return;
		}
		
		if (m_activeUnitButton)
		{
			m_activeUnitButton.Deselect();
		}
		m_activeUnitButton = button;
		m_activeTankDef = m_activeUnitButton.GetTankDefinition();
		m_activeUnitButton.Select();
		
		BattleController.Instance().SetActiveTank(m_activeTankDef);
    }
	
	public TankDefinition GetCurrentTankDefinition()
	{
		return m_activeTankDef;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException if no tank type was ever made active.
	/// </summary>
	public bool HasTanksOfCurrentType()
	{
		return tankCounts[m_activeTankDef] > 0;
	}

	/// <summary>
	/// Callers should check HasTanksOfCurrentType first; nothing here stops the count going below
	/// zero.
	/// </summary>
	public void ConsumeTank()
	{
		// Decrement the count and update the UI for this tank type
		tankCounts[m_activeTankDef]--;
		
		if (m_activeUnitButton)
		{
			m_activeUnitButton.SetCount(tankCounts[m_activeTankDef]);
		}
		
		// If we are out of these tanks, deactivate this button
		if (tankCounts[m_activeTankDef] == 0 && m_activeUnitButton != null)
		{
			m_activeUnitButton.Deselect();
			m_activeUnitButton = null;
		}
    }

	/// <summary>
	/// The definition must already be a key in the dictionary, or the read throws. The whole list
	/// is rebuilt to refresh the counts.
	/// </summary>
	public void AddTanks(TankDefinition def, int count)
	{
		tankCounts[def] = tankCounts[def] + count;
		m_list.SetSourceDataCount(this.ConfigureButton, m_tankDefs.Count);
    }
	
    /// <summary>
    /// Buttons can be reused for other indices, so a reused button that was active for a different
    /// definition is deselected.
    /// </summary>
    private void ConfigureButton(Transform button, int unitIndex)
	{
		SelectAttackTankUnitOnClick unitButton = button.GetComponent<SelectAttackTankUnitOnClick>();
		TankDefinition def  = m_tankDefs[unitIndex];
		unitButton.SetTank(def);
		unitButton.SetCount(tankCounts[def]);

		// If we have a new def and the active button is this, set it
		if (m_activeTankDef == def)
		{	
			OnUnitSelect(unitButton);
		}
		else if (unitButton == m_activeUnitButton)
		{
			m_activeUnitButton.Deselect();
			m_activeUnitButton = null;
		}

		// Configure the airstrike cooldown if its an aircraft
		if (def.m_type == TankDefinition.TankType.Air)
		{
			UIPanel bgPanel = button.GetComponentInChildren<UIPanel>();
			// The cooldown overlay is moved under the air button's panel so it draws and clips
			// with that button.
			m_airstrikeCooldown.parent = bgPanel.transform;
			m_airstrikeCooldown.position = button.position;
		}
	}

	public void SetAirstrikeCooldown(float remainingProgress)
	{
		// If the airstrike cooldown field is null, airstrikes are permanently
		// on cooldown
		if (m_airstrikeCooldown == null)
		{
			return;
		}

		// Exactly zero hides the overlay; any other value shows it with that fill.
		if (remainingProgress == 0.0f)
		{
			m_airstrikeCooldown.gameObject.SetActive(false);
		}
		else
		{
			if (!m_airstrikeCooldown.gameObject.activeSelf)
			{
				m_airstrikeCooldown.gameObject.SetActive(true);
			}
			m_airstrikeCooldownSlider.sliderValue = remainingProgress;
		}
	}

	public void SetAtMaxActiveTankLimit(bool atLimit)
	{
		m_maxActiveTanks.SetActive(atLimit);
	}
}
