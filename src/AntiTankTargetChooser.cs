/*
 * Gives the sibling PriorityTargetChooser a tank predicate and a unit-type predicate, then picks a
 * target again each frame while the component is enabled.
 */
using UnityEngine;

// Targets tanks first, then units over buildings
[RequireComponent(typeof(PriorityTargetChooser))]
[RequireComponent(typeof(BattleTargetChoice))]
public class AntiTankTargetChooser : MonoBehaviour
{
	private PriorityTargetChooser m_priorityTargetChooser = null;

	private void Awake()
	{
		m_priorityTargetChooser = GetComponent<PriorityTargetChooser>();
		m_priorityTargetChooser.AddPriorityFunc(a => a.m_type == BattleTarget.Type.Tank);
		m_priorityTargetChooser.AddPriorityFunc(a => BattleTarget.IsUnitType(a.m_type));
	}
	
	private void Update()
	{
		m_priorityTargetChooser.ChooseTarget();
	}
	
	private void OnDestroyInBattle()
	{
		// Disabling stops Update, so no targets are chosen after destruction in battle.
		enabled = false;
	}
}
