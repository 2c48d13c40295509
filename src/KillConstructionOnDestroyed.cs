/*
 * Forwards OnDestroyInBattle to BattleController as a destroyed construction, with its id.
 */
using UnityEngine;

public class KillConstructionOnDestroyed : MonoBehaviour
{
	public int m_buildingInstanceId;

	private void OnDestroyInBattle()
	{
		BattleController.Instance().OnConstructionDestroyed(this);
	}
}
