using UnityEngine;

// Which side a battle object fights for; every unit, building and base in a battle has one.
public class TeamObject : TrackedActiveObject<TeamObject>
{
	public bool m_isAttacker;
	public float radius;

	private Health m_health;

	public void SetIsAttackerTeam(bool isAttacker)
	{
		m_isAttacker = isAttacker;
		SendMessage("OnSetTeam", isAttacker, SendMessageOptions.DontRequireReceiver);
	}

	public bool IsDead()
	{
		// A destroyed object counts as dead, so lists holding it drop it.
		if (this == null)
		{
			return true;
		}
		if (m_health == null)
		{
			m_health = GetComponent<Health>();
		}
		return m_health != null && m_health.IsDead();
	}

	private void OnSetTankDefinition(TankDefinition tankDef)
	{
		radius = tankDef.m_unitRadius;
	}
}
