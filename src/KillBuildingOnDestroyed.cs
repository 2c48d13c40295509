/*
 * Forwards OnDestroyInBattle to BattleController as a destroyed building, with its id.
 */
using UnityEngine;

public class KillBuildingOnDestroyed : MonoBehaviour
{
	public int m_buildingInstanceId;

	private void OnDestroyInBattle()
	{
		BattleController.Instance().OnBuildingDestroyed(this);
	}
}
