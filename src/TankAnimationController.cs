/*
 * Drives a tank's Animation components from the messages and movement it receives. Update reads
 * the PathFinder each frame to set the speed and on/off state of the body, track and turning
 * loops. Damage messages play hit animations and a stun that lasts as long as the hit clip.
 * One-shot firing queues shots into shared reload and missile-callback timers, which a single
 * PlayFireAnimation coroutine drains frame by frame. Continuous weapons instead drive the firing
 * clip directly through the warm-up messages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TankAnimationController : MonoBehaviour
{
	/// <summary>
	/// Pairs an Animation with the name of one of its clips and the blend weight to apply whenever
	/// that clip is enabled.
	/// </summary>
	[Serializable]
	public class ObjectAnimation
	{
		public Animation target;
		public string animationName;
		public float weight = 1f;
	}

	public ObjectAnimation turretFiring;

	public bool turretFireContinuous;

	public ObjectAnimation turretHit;

	public ObjectAnimation bodyHit;

	public ObjectAnimation bodyMoving;

	public ObjectAnimation tracksMoving;

	public ObjectAnimation tracksTurning;

	/// <summary>
	/// Damage below this amount plays no hit animation at all.
	/// </summary>
	public int m_damageThreshold = 10;

	/// <summary>
	/// True while the firing clip owns the turret, either in PlayFireAnimation or during a
	/// continuous warm-up; a turret hit is skipped while it is set.
	/// </summary>
	private bool m_playingFireAnimation;

	private PathFinder m_pathfinder;

	private float m_fireSpeed = 1f;

	/// <summary>
	/// Reload time still owed for shots already queued, in clip-scaled seconds; it is the base for
	/// the next shot's missile callback time.
	/// </summary>
	private float m_queuedReloadTime;

	/// <summary>
	/// Real seconds left before PlayFireAnimation stops; each new shot resets it to the full clip
	/// length plus timemargin.
	/// </summary>
	private float m_timeUntilStopFireAnim = -1f;

	/// <summary>
	/// One countdown per queued shot; when a countdown drops below zero, OnLaunchMissile is sent
	/// and the entry is removed.
	/// </summary>
	private List<float> m_timesUntilLaunchMissileCallback = new List<float>();

	private float animLength;

	private float maxAnimTime;

	public float timemargin;

	public bool m_log;

	public float m_launchMissileDelay;

	private void Start()
	{
		m_pathfinder = GetComponent<PathFinder>();
		if ((bool)base.animation)
		{
			base.animation.Play("Unit_SpawnIn");
		}
	}

	private void OnSquash()
	{
		// If the spawn-in clip is still running, the scale change waits for it to finish instead
		// of cutting it off.
		if (base.animation["Unit_SpawnIn"].enabled)
		{
			base.animation.PlayQueued("Unit_ScaleDown");
		}
		else
		{
			base.animation.Play("Unit_ScaleDown");
		}
	}

	private void OnUnsquash()
	{
		if (base.animation["Unit_SpawnIn"].enabled)
		{
			base.animation.PlayQueued("Unit_ScaleUp");
		}
		else
		{
			base.animation.Play("Unit_ScaleUp");
		}
	}

	private void Update()
	{
		PathFinder pathfinder = GetComponent<PathFinder>();
		UpdateBody(pathfinder);
		UpdateTracks(pathfinder);
	}

	private void UpdateBody(PathFinder pathfinder)
	{
		if (bodyMoving.target != null)
		{
			AnimationState animationState = bodyMoving.target[bodyMoving.animationName];
			animationState.enabled = pathfinder.HasMovedThisFrame();
			// Movement speed maps to clip speed at a ratio of 10 to 1, so a speed of 5 plays the
			// loop at half rate.
			animationState.speed = pathfinder.GetSpeed() / 10f;
			animationState.weight = bodyMoving.weight;
		}
	}

	private void UpdateTracks(PathFinder pathfinder)
	{
		if (tracksMoving.target != null)
		{
			AnimationState animationState = tracksMoving.target[tracksMoving.animationName];
			animationState.enabled = pathfinder.HasMovedThisFrame();
			animationState.speed = pathfinder.GetSpeed() / 10f;
			animationState.weight = tracksMoving.weight;
		}
		if (!(tracksTurning.target != null))
		{
			return;
		}
		AnimationState turningState = tracksTurning.target[tracksTurning.animationName];
		if ((bool)turningState)
		{
			turningState.enabled = pathfinder.GetTurnDeltaThisFrame() != 0f;
			// The sign is negated so the clip runs backwards for one turn direction; the clip is
			// disabled when the delta is zero.
			turningState.speed = pathfinder.GetTurnSpeedDegrees() * (0f - Mathf.Sign(pathfinder.GetTurnDeltaThisFrame()));
			turningState.weight = tracksTurning.weight;
		}
	}

	private void OnTakeDamage(int amount)
	{
		if (amount >= m_damageThreshold)
		{
			if (turretHit.target != null && !m_playingFireAnimation)
			{
				AnimationState animationState = turretHit.target[turretHit.animationName];
				animationState.enabled = true;
				animationState.weight = turretHit.weight;
				// The stun lasts exactly one play of the hit clip.
				StartCoroutine(DamageCooldown(animationState.length));
			}
			if (bodyHit.target != null)
			{
				AnimationState bodyHitState = bodyHit.target[bodyHit.animationName];
				bodyHitState.enabled = true;
				bodyHitState.weight = bodyHit.weight;
			}
		}
	}

	private IEnumerator DamageCooldown(float animLength)
	{
		SendMessage("OnStunChange", true);
		yield return new WaitForSeconds(animLength);
		SendMessage("OnStunChange", false);
	}

	private void OnFireWeapon(float reloadTime)
	{
		// Continuous weapons use the warm-up messages instead of this path.
		if (!turretFireContinuous)
		{
			if (!(turretFiring.target == null))
			{
				m_timesUntilLaunchMissileCallback.Add(m_queuedReloadTime + m_launchMissileDelay);
				m_queuedReloadTime += reloadTime;
				// Shrinks the time allowed for the clip when shots pile up. Example: the first
				// shot with reload 2 gives queued 2 and maxAnimTime 2. A second shot arriving with
				// 1.5 still queued gives queued 3.5 and maxAnimTime 2·(2/3.5)≈1.14, so a 3 s clip
				// plays at about 2.6×.
				maxAnimTime = reloadTime * (reloadTime / m_queuedReloadTime);
				AnimationState animationState = turretFiring.target[turretFiring.animationName];
				animLength = animationState.length;
				m_fireSpeed = ((!(animLength > maxAnimTime)) ? 1f : (animLength / maxAnimTime));
				animationState.speed = m_fireSpeed;
				m_timeUntilStopFireAnim = animLength + timemargin;
				// If the coroutine is already running, the clip is already enabled, so a new shot
				// only changes the speed and the stop timer instead of restarting it.
				if (!animationState.enabled)
				{
					animationState.weight = turretFiring.weight;
					animationState.wrapMode = WrapMode.Loop;
					StartCoroutine(PlayFireAnimation());
				}
			}
		}
	}

	private IEnumerator PlayFireAnimation()
	{
		if (m_log)
		{
			global::UnityEngine.Debug.Log("WaitForAnimEnd Start " + Time.frameCount, this);
		}
		AnimationState turretFiringAnim = turretFiring.target[turretFiring.animationName];
		turretFiringAnim.enabled = true;
		turretFiringAnim.time = 0f;
		m_playingFireAnimation = true;
		// The loop yields before its first countdown, so the clip always runs for at least one
		// frame.
		do
		{
			yield return 0;
			m_timeUntilStopFireAnim -= Time.deltaTime;
			// Reload and callback timers advance in clip-scaled time, so a faster clip launches
			// missiles sooner, while the stop timer uses real time.
			float scaledDeltaTime = Time.deltaTime * m_fireSpeed;
			m_queuedReloadTime = Mathf.Max(m_queuedReloadTime - scaledDeltaTime, 0f);
			for (int i = 0; i < m_timesUntilLaunchMissileCallback.Count; i++)
			{
				m_timesUntilLaunchMissileCallback[i] -= scaledDeltaTime;
				if (m_timesUntilLaunchMissileCallback[i] < 0f)
				{
					SendMessage("OnLaunchMissile", SendMessageOptions.DontRequireReceiver);
				}
			}
			m_timesUntilLaunchMissileCallback.RemoveAll((float a) => a < 0f);
			if (m_log)
			{
				global::UnityEngine.Debug.Log("WaitForAnimEnd " + m_timeUntilStopFireAnim + " " + Time.frameCount, this);
			}
		}
		while (m_timeUntilStopFireAnim > 0f);
		m_queuedReloadTime = 0f;
		// Any callback still pending fires here, so each queued shot still sends one
		// OnLaunchMissile.
		for (int j = 0; j < m_timesUntilLaunchMissileCallback.Count; j++)
		{
			if (m_log)
			{
				global::UnityEngine.Debug.Log("Failed to trigger callback before end of anim time?", this);
			}
			SendMessage("OnLaunchMissile", SendMessageOptions.DontRequireReceiver);
		}
		m_timesUntilLaunchMissileCallback.Clear();
		// The clip is rewound and sampled before it is disabled, so the turret is left in the
		// clip's first-frame pose.
		turretFiringAnim.time = 0f;
		turretFiring.target.Sample();
		turretFiringAnim.enabled = false;
		m_playingFireAnimation = false;
		if (m_log)
		{
			global::UnityEngine.Debug.Log("WaitForAnimEnd End " + Time.frameCount, this);
		}
	}

	private void OnStartWarmUpWeapon()
	{
		if (turretFireContinuous && turretFiring.target != null)
		{
			AnimationState animationState = turretFiring.target[turretFiring.animationName];
			animationState.enabled = true;
			// Speed 0 holds the clip on its current frame until OnWarmUpWeapon sets a rate.
			animationState.speed = 0f;
			animationState.weight = turretFiring.weight;
			m_playingFireAnimation = true;
		}
	}

	private void OnStopWarmUpWeapon()
	{
		if (turretFireContinuous && turretFiring.target != null)
		{
			AnimationState animationState = turretFiring.target[turretFiring.animationName];
			animationState.enabled = false;
			m_playingFireAnimation = false;
		}
	}

	private void OnWarmUpWeapon(float speed)
	{
		if (turretFireContinuous && turretFiring.target != null)
		{
			AnimationState animationState = turretFiring.target[turretFiring.animationName];
			animationState.speed = speed;
		}
	}

	private void OnCopyValuesFromBuildingModel(GameObject go)
	{
		TankAnimationController source = go.GetComponent<TankAnimationController>();
		turretFiring = source.turretFiring;
		// ObjectAnimation is a reference type, so these settings are shared with the source rather
		// than copied. The event sender on the firing target is pointed at this object so its
		// events reach this unit.
		turretFiring.target.GetComponent<AnimationEventSender>().m_root = base.gameObject;
		turretFireContinuous = source.turretFireContinuous;
		turretHit = source.turretHit;
		bodyHit = source.bodyHit;
		bodyMoving = source.bodyMoving;
		tracksMoving = source.tracksMoving;
		tracksTurning = source.tracksTurning;
		m_launchMissileDelay = source.m_launchMissileDelay;
	}

	private void OnLastEnemyDead()
	{
		if (m_pathfinder != null)
		{
			m_pathfinder.AddHaltRequest(this);
		}
		StartCoroutine(PlayVictoryAnimAfterRandomDelay());
	}

	private IEnumerator PlayVictoryAnimAfterRandomDelay()
	{
		// The random delay of 0 to 1 s keeps units from starting the victory clip in unison.
		float waitTime = UnityEngine.Random.Range(0f, 1f);
		yield return new WaitForSeconds(waitTime);
		if ((bool)base.animation)
		{
			base.animation.Play("Unit_Victory");
		}
	}
}
