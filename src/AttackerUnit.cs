/*
 * Keeps the tank definition delivered by OnSetTankDefinition and returns it, or its unit type, to
 * callers; GetUnitType dereferences it, so that message must arrive first.
 */
using UnityEngine;

public class AttackerUnit : MonoBehaviour
{
	private TankDefinition m_definition;
	
	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_definition = tankDef;
	}

	public TankDefinition GetDefinition()
	{
		return m_definition;
	}

	public TankDefinition.TankType GetUnitType()
	{
		return m_definition.m_type;
	}
}
