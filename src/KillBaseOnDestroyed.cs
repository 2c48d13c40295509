/*
 * Forwards OnDestroyInBattle to BattleController as the base being destroyed.
 */
using UnityEngine;

public class KillBaseOnDestroyed : MonoBehaviour
{
	private void OnDestroyInBattle()
	{
		BattleController.Instance().OnBaseDestroyed(this);
	}
}
