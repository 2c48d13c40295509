using UnityEngine;

/// <summary>
/// Registers a powerup as being used when the child has taken damage
/// </summary>
public class PowerupUsedOnTakeDamage : MonoBehaviour
{
	private PowerupData.Powerup m_powerup;
	private PowerupData m_data;

	public void Init(PowerupData.Powerup powerup)
	{
		m_powerup = powerup;
		m_data = PlayerData.GetPowerupData();
	}

	private void OnTakeDamage(int damage)
	{
		// Zeroed damage from spawn invincibility still sends OnTakeDamage, so it counts as a use.
		m_data.OnPowerupUsed(m_powerup);
	}
}
