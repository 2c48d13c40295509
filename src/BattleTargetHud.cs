/*
 * Builds and animates a floating overlay with a health bar, warning icon and shield icon for a
 * battle object, driven by messages sent to its GameObject. OnSetTankDefinition, when it arrives,
 * marks the object as a tank, and OnSetTeam then picks the overlay prefab, so both must reach it
 * before Start, which instantiates the overlay only if a prefab was chosen. Update eases each
 * icon's scale toward a target between 0.001 and full size, switching the icon's object off at
 * 0.001, while the damage, warning and shield messages only set those targets.
 */
using UnityEngine;

/// <summary>   Script component attached to a BattleTarget. Shows the BattleTarget's HUD (heads-up display). </summary>
public class BattleTargetHud : MonoBehaviour
{
	/// <summary>
	/// The two flash states swap every frame in Update, so a flashing shield blinks between full
	/// and 0.001 scale until OnHideShield sets Off.
	/// </summary>
	private enum ShieldState
	{
		Off,
		On,
		FlashOff,
		FlashOn,
	}

	public float m_timeUntilHideHealthBar = 4;
	public float m_healthBarAnimSpeed = 2;
	public float m_warningAnimSpeed = 4;

	UnitHealthOverlay m_healthOverlayPrefab;
	UnitHealthOverlay m_healthOverlay;

	public Vector3 m_overlayWorldPosOffset;

	private float m_timeRemainingUntilHideHealthBar;
	private float m_healthBarScale;
	/// <summary>
	/// Starts at the same 0.001 scale that Start gives the warning icon, so no animation runs until
	/// a warning is requested.
	/// </summary>
	private float m_warningScale = 0.001f;
	private bool m_isTank = false;

	private Health m_health;

	// used for non-units (buildings)
	private Transform m_healthBarUi;
	private Transform m_warningUi;
	private Transform m_shieldUi;

	private Vector3 m_defaultHealthScale;
	private Vector3 m_defaultWarningScale;
	private bool m_showWarningUi;
	private bool m_showVictoryUi;
	private ShieldState m_shieldState;
	private ShieldState m_targetShieldState;
	
	private void Awake()
	{
		m_health = GetComponent<Health>();
	}

	public void OnSetTankDefinition( TankDefinition tankDef )
	{
		m_isTank = true;
	}

	private void SetHealthOverlayPrefab(string prefabName)
	{
		m_healthOverlayPrefab = ((GameObject)Resources.Load( "UI/"+prefabName )).GetComponent<UnitHealthOverlay>();
	}


	private void OnSetTeam( bool isAttacker )
	{
		// if we are recording or in live battle, respect the isAttacker as passed
		if ( ReplayManager.Instance().Mode == ReplayManager.eMode.PLAYBACK )
		{
			// In playback the flag is inverted, so an attacker gets the defender overlay and a
			// defender gets the attacker overlay.
			isAttacker = !isAttacker;
		}

		if (m_isTank)
		{
			if (isAttacker)
			{
				SetHealthOverlayPrefab("AttackerHealthOverlay");
			}
			else
			{
				SetHealthOverlayPrefab("DefenderHealthOverlay");
			}
		}
		else
		{
			// Any object that never received a tank definition uses the building overlay and keeps
			// its health bar up longer after each hit.
			SetHealthOverlayPrefab("BuildingHealthOverlay");
			m_timeUntilHideHealthBar = 10;	// show health bar for 10 seconds
		}
	}

	// Use this for initialization
	void Start()
	{
		//create the ui
		if(m_healthOverlayPrefab)
		{
			m_healthOverlay = Object.Instantiate(m_healthOverlayPrefab, transform.position, Quaternion.identity) as UnitHealthOverlay;
			m_healthOverlay.attachedObject = this.transform;
			m_healthOverlay.offset = m_overlayWorldPosOffset;


			m_healthBarUi = GameObjectUtils.FindChildTransform(m_healthOverlay.transform, "HealthBar");
			m_warningUi = GameObjectUtils.FindChildTransform(m_healthOverlay.transform, "Warning");
			m_shieldUi = GameObjectUtils.FindChildTransform(m_healthOverlay.transform, "Shield");
			if (m_healthBarUi)
			{
				m_defaultHealthScale = m_healthBarUi.localScale;
				// Hidden at a near-zero scale rather than zero, since Update compares against
				// 0.001 to decide when to switch the bar's object on and off.
				m_healthBarUi.localScale = Vector3.one * 0.001f;
				m_healthBarUi.gameObject.SetActive(false);
			}
			if (m_warningUi)
			{
				m_defaultWarningScale = m_warningUi.localScale;
				m_warningUi.localScale = Vector3.one * m_warningScale;
				m_warningUi.gameObject.SetActive(false);
			}
			if (m_shieldUi)
			{
				m_shieldUi.localScale = Vector3.one * m_warningScale;
				m_shieldUi.gameObject.SetActive(false);
			}
		}
	}

	void Update()
	{
		if (m_timeRemainingUntilHideHealthBar > 0)
		{
			m_timeRemainingUntilHideHealthBar -= Time.deltaTime;
		}

		if (m_healthBarUi)
		{
			// With the default speed of 2, a bar hidden at 0.001 grows to 1.0 in about half a
			// second of frames, and shrinks back at the same rate once the timer runs out.
			float targetScale =  (m_timeRemainingUntilHideHealthBar > 0 ? 1.0f : 0.001f);
			if (m_healthBarScale != targetScale)
			{
				if (m_healthBarScale == 0.001f)
				{
					m_healthBarUi.gameObject.SetActive(true);
				}
				m_healthBarScale = Mathf.MoveTowards(m_healthBarScale, targetScale, Time.deltaTime * m_healthBarAnimSpeed);
				m_healthBarUi.localScale = m_defaultHealthScale * m_healthBarScale;
				if (m_healthBarScale == 0.001f)
				{
					m_healthBarUi.gameObject.SetActive(false);
				}
			}
		}

		if (m_warningUi)
		{
			// The warning icon gives way to the shield: it shrinks whenever the shield target is
			// anything but Off, even while a warning is requested.
			float targetScale = (m_showWarningUi || m_showVictoryUi) && m_targetShieldState == ShieldState.Off ? 1.0f : 0.001f;
			if (m_warningScale != targetScale)
			{
				if (m_warningScale == 0.001f)
				{
					m_warningUi.gameObject.SetActive(true);
				}
				m_warningScale = Mathf.MoveTowards(m_warningScale, targetScale, Time.deltaTime * m_warningAnimSpeed);
				m_warningUi.localScale = m_defaultWarningScale * m_warningScale;
				if (m_warningScale == 0.001f)
				{
					m_warningUi.gameObject.SetActive(false);
				}
			}
		}

		if (m_shieldUi)
		{
			if (m_targetShieldState == ShieldState.FlashOff)
			{
				m_targetShieldState = ShieldState.FlashOn;
			}
			else if (m_targetShieldState == ShieldState.FlashOn)
			{
				m_targetShieldState = ShieldState.FlashOff;
			}
			if (m_shieldState != m_targetShieldState)
			{
				// Rescaling happens only on a state change; FlashOff keeps the object active at
				// 0.001 scale so it is ready for the next flash frame.
				bool targetState = m_targetShieldState == ShieldState.FlashOn || m_targetShieldState == ShieldState.On;
				m_shieldUi.localScale = Vector3.one * (targetState ? 1.0f : 0.001f);
				m_shieldUi.gameObject.SetActive( m_targetShieldState != ShieldState.Off);
				m_shieldState = m_targetShieldState;
			}
		}
	}

	private void OnDestroy()
	{
		if (m_healthOverlay)
		{
			Destroy(m_healthOverlay.gameObject);
		}
	}

	private void OnShowWarningIcon()
	{
		m_showWarningUi = true;
	}
	
	private void OnHideWarningIcon()
	{
		m_showWarningUi = false;
	}
	
	private void OnTakeDamage( int amount )
	{
		m_healthOverlay.SetHealth(m_health.GetHealth(), m_health.GetStartHealth());
		// Each hit restarts the full visibility window, 4 seconds by default or 10 for buildings.
		m_timeRemainingUntilHideHealthBar = m_timeUntilHideHealthBar;
	}

	private void OnDestroyInBattle()
	{
		if (m_healthOverlay != null)
		{
			m_healthOverlay.Hide();
		}
	}
	
	private void OnLastEnemyDead()
	{
	}
	
	private void OnShowShield()
	{
		m_targetShieldState = ShieldState.On;
	}
	private void OnHideShield()
	{
		m_targetShieldState = ShieldState.Off;
	}
	private void OnFlashShield()
	{
		m_targetShieldState = ShieldState.FlashOn;
	}
}
