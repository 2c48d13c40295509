using UnityEngine;

/// <summary>
/// Registers a powerup as being used when the child has moved
/// </summary>
public class PowerupUsedOnMovement : MonoBehaviour
{
	private PowerupData.Powerup m_powerup;
	private PowerupData m_data;

	public void Init(PowerupData.Powerup powerup)
	{
		m_powerup = powerup;
		m_data = PlayerData.GetPowerupData();
	}

	private void OnStartMoving()
	{
		// This registers the use on every OnStartMoving message received.
		m_data.OnPowerupUsed(m_powerup);
	}
}
