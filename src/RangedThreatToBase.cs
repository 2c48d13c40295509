/*
 * Each frame finds enemy colliders within 1.1 times the range, sends OnThreatGain the first frame
 * a collider appears and OnThreatLost the first frame it is missing. It detects changes by
 * stamping each collider with the frame it was last seen.
 */
using UnityEngine;
using System.Collections.Generic;

// for showing which tanks are being threatened near a base
public class RangedThreatToBase : MonoBehaviour
{
	private float m_range;
	private LayerMask m_enemyLayerMask;
	private Collider[] m_enemiesInRange;
	/// <summary>
	/// Colliders currently treated as threatened; m_threatFrame holds each one's last-seen frame
	/// number.
	/// </summary>
	private List<Collider> m_threatenedEnemies = new List<Collider>();
	private Dictionary<Collider, int> m_threatFrame = new Dictionary<Collider, int>();

	public void OnSetTankDefinition(TankDefinition tankDef)
	{
		m_range = tankDef.m_range;
	}

	public void OnSetTurretDefinition(TurretDefinition turretDef)
	{
		m_range = turretDef.m_range;
	}

	private void Update()
	{
		// A 10% margin: a range of 10 scans a radius of 11.
		m_enemiesInRange = Physics.OverlapSphere(transform.position, m_range * 1.1f, m_enemyLayerMask);
		foreach ( Collider collider in m_enemiesInRange)
		{
			if ( !m_threatenedEnemies.Contains( collider))
			{
				m_threatenedEnemies.Add( collider);
				collider.SendMessage("OnThreatGain", GetComponent<TeamObject>(), SendMessageOptions.DontRequireReceiver);
			}
			m_threatFrame[collider] = Time.frameCount;
		}
		foreach ( Collider collider in m_threatenedEnemies)
		{
			// Destroyed colliders compare equal to null under Unity's equality, so they get no
			// lost message.
			if ( collider == null || m_threatFrame[collider] == Time.frameCount)
			{
				continue;
			}
			collider.SendMessage("OnThreatLost", GetComponent<TeamObject>(), SendMessageOptions.DontRequireReceiver);
		}
		// Drops every entry not stamped this frame, including destroyed colliders.
		m_threatenedEnemies.RemoveAll( a => m_threatFrame[a] != Time.frameCount);
	}

	void OnSetTeam( bool isAttacker)
	{
		if (isAttacker)
		{
			m_enemyLayerMask = LayerManager.g_defenderMask;
		}
		else
		{
			m_enemyLayerMask = LayerManager.g_attackerMask;
		}
	}
}
