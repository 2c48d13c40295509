/*
 * Sets up the sibling PriorityTargetChooser once in Awake and then asks it to choose a target
 * every frame until the object is destroyed in battle.
 */
using UnityEngine;

// Targets artillery first, then units over buildings
[RequireComponent(typeof(BattleTargetChoice))]
[RequireComponent(typeof(PriorityTargetChooser))]
public class AntiArtilleryTargetChooser : MonoBehaviour
{
	private PriorityTargetChooser m_priorityTargetChooser = null;
	
	private void Awake()
	{
		m_priorityTargetChooser = GetComponent<PriorityTargetChooser>();
		// Unlike the scout and tank choosers, this chooser lets targets be picked without line of
		// sight.
		m_priorityTargetChooser.m_needLineOfSight = false;
		m_priorityTargetChooser.AddPriorityFunc(a => a.m_type == BattleTarget.Type.Artillery);
		m_priorityTargetChooser.AddPriorityFunc(a => BattleTarget.IsUnitType(a.m_type));
	}
	
	private void Update()
	{
		m_priorityTargetChooser.ChooseTarget();
	}
	
	private void OnDestroyInBattle()
	{
		enabled = false;
	}
}
