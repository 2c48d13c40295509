using UnityEngine;

/// <summary>
/// Registers a powerup as being used when the child has caused damage
/// </summary>
public class PowerupUsedOnCausedDamage : MonoBehaviour
{
	private PowerupData.Powerup m_powerup;
	private PowerupData m_data;

	public void Init(PowerupData.Powerup powerup)
	{
		m_powerup = powerup;
		m_data = PlayerData.GetPowerupData();
	}

	private void OnCausedDamage(GameObject opponent)
	{
		// This fires on every damaging hit, so the use may be registered more than once.
		m_data.OnPowerupUsed(m_powerup);
	}
}
