/*
 * On the OnDestroyInBattle message, reports the tank's GameObject, position and last-received
 * definition to the BattleController singleton; the definition is null if OnSetTankDefinition
 * never ran.
 */
using UnityEngine;

public class KillTankOnDestroyed : MonoBehaviour
{
	TankDefinition m_tankDefiniton; // set when module data set

	void OnDestroyInBattle()
	{
		BattleController.Instance().OnTankDestroyed(gameObject, m_tankDefiniton, transform.position);
	}

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_tankDefiniton = tankDef;
	}
}
