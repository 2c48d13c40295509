/*
 * Registers this object with the ThreatController singleton under its range when the team is set,
 * and unregisters it both on battle destruction and in OnDestroy. The range float is passed at
 * registration, so the definition message must arrive before OnSetTeam.
 */
using UnityEngine;

public class RangedThreat : MonoBehaviour
{
	private float m_range;
	
	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_range = tankDef.m_range;
	}

	public void OnSetTurretDefinition(TurretDefinition turretDef)
	{
		m_range = turretDef.m_range;
	}

	void OnSetTeam( bool isAttacker)
	{
		ThreatController.Instance().RegisterThreat( this, m_range);
	}

	void OnDestroyInBattle()
	{
		ThreatController.Instance().UnRegisterThreat( this);
	}

	void OnDestroy()
	{
		ThreatController.Instance().UnRegisterThreat( this);
	}
}
