/*
 * Moves a projectile under constant gravity toward a target point, then explodes and applies
 * damage. Callers set the target and damage stats, then launch with FireInArc or Drop. FixedUpdate
 * advances the missile and detects when it reaches ground height, while OnTriggerEnter catches
 * earlier hits on colliders in m_targetMask. Either path spawns an effect, removes the missile and
 * applies direct and splash damage, with m_canDamageTargetFunc filtering targets.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
	public TeamObject owner = null;
	public float m_explosionDuration = 5.0f;
	public float m_minHeightForInAirExplosion = 1.0f;
#pragma warning disable 0414
	private AmmoDefinition m_ammo = null;
#pragma warning restore 0414
	private float m_damageMultiplier = 1.0f;
	public float speed = 1.0f;
	public float m_baseSizeScale = 1.0f;
	public float scaleFactorForYPosition = 0.02f;	// Increase (by this value * the y poisition) the size of the missile - because the missile shows more of it self the higher up we go.
	public bool clearAirstrikeMarker = false;
	public string m_explosionPrefabName;

	public bool m_explodeOnOverlapTargetBuilding = true;
	public bool m_explodeOnOverlapTargetUnit = true;
	
	private Vector3 m_targetPosition;
	private Vector3 m_velocity;

	private float m_gravity;
	private float m_startY;
	
	/// <summary>
	/// Optional filter; when it is null, every collider in m_targetMask counts as damageable.
	/// </summary>
	public System.Func<BattleTarget, bool> m_canDamageTargetFunc = null;
	public LayerMask m_targetMask;
	
	private bool m_exploded = false;
	
	public bool m_debugLog = false;
	
	private TrailRenderer m_trailRenderer = null;
	
	private Transform m_transform = null;
	
	private void Awake()
	{
		m_transform = transform;
		m_trailRenderer = GetComponentInChildren<TrailRenderer>();
	}
	
	public void SetDamageStats(AmmoDefinition ammo, float damageMultiplier)
	{
		m_ammo = ammo;
		m_damageMultiplier = damageMultiplier;
	}
	
	public void FireInArc(float yVelocity, float gravity)
	{
		m_exploded = false;
		
		m_gravity = gravity;
		
		// SetTarget must be called first. The horizontal direction is normalized and scaled by
		// speed, then the vertical component is replaced by yVelocity; a target 10 units along x
		// with speed 2 and yVelocity 5 gives velocity (2, 5, 0).
		m_velocity = (m_targetPosition - m_transform.position);
		m_velocity.y = 0;
		m_velocity.Normalize();
		m_velocity *= speed;
		m_velocity.y = yVelocity;
		
		m_startY = m_transform.position.y;
		
		// A launch with no upward speed checks for a target already overlapping the launch point
		// and explodes on the first one the filter accepts.
		if(yVelocity <= 0.0f)
		{
			//this will find the first target I suppose
			Collider[] cols = Physics.OverlapSphere(m_transform.position, 0.1f, m_targetMask);
			
			for(int i=0; i<cols.Length; i++)
			{
				if(m_canDamageTargetFunc == null ||
				   m_canDamageTargetFunc(cols[i].GetComponent<BattleTarget>()))
				{
					StartCoroutine(ExplodeInOneFrame(cols[i].gameObject, m_transform.position));
					break;
				}
			}
		}
	}

	public void Drop(float gravity, Vector3 startVelocity)
	{
		m_exploded = false;

		m_gravity = gravity;

		m_velocity = startVelocity;

		m_startY = m_transform.position.y;
	}
	
	private void FixedUpdate()
	{
		if(!enabled)
			return;
		
		if(m_exploded)
			return;
		
		// Velocity is updated before the step, so with gravity -10 and a fixed step of 0.02 the
		// vertical speed changes by -0.2 each physics tick.
		m_velocity.y += m_gravity * Time.fixedDeltaTime;
		Vector3 delta = m_velocity * Time.fixedDeltaTime;
		
		// Reaching height zero counts as impact. The explosion is placed at m_targetPosition, not
		// at the missile's current position, and a small sphere there is searched for a target
		// that passes the filter.
		if(delta.y + m_transform.position.y <= 0.0f)
		{
			m_exploded = true;
			
			Collider[] cols = Physics.OverlapSphere(m_targetPosition, 0.1f, m_targetMask);
			GameObject hitObject = null;
			for(int i=0; i<cols.Length; i++)
			{
				if(m_canDamageTargetFunc == null ||
				   m_canDamageTargetFunc(cols[i].GetComponent<BattleTarget>()))
				{
					hitObject = cols[i].gameObject;
					break;
				}
			}
			
			BattleTarget t = (hitObject != null) ?
				hitObject.GetComponent<BattleTarget>() : null;
			
			SpawnExplosion(t, m_targetPosition);
			Explode(hitObject, m_targetPosition);
		}
		else
		{
			m_transform.Translate(m_velocity * Time.fixedDeltaTime, Space.World);
			
			m_transform.localRotation = Quaternion.LookRotation(m_velocity);
			// Scale grows only with height above the launch point and never drops below the base;
			// a factor of 0.02 at 10 units up gives 1.2.
			float scaleFactor = 1.0f + (scaleFactorForYPosition * Mathf.Max(0, m_transform.position.y - m_startY)); 
			m_transform.localScale = Vector3.one * m_baseSizeScale * scaleFactor;
			if(m_trailRenderer)
			{
				m_trailRenderer.startWidth = 3.0f * m_baseSizeScale * scaleFactor;
			}
		}
	}
	
	public void SetTarget(Vector3 target)
	{
		m_targetPosition = target;
	}
	
	private void OnTriggerEnter(Collider col)
	{
		if(!enabled)
			return;
		
		if(m_exploded)
			return;
		
		int layer = col.gameObject.layer;
		if((m_targetMask.value & (1 << layer)) == 0)
			return;	

		if(m_canDamageTargetFunc != null &&
		   !m_canDamageTargetFunc(col.GetComponent<BattleTarget>()))
		{
			return;
		}

		// Casts a ray against this collider alone, starting half the distance behind the missile
		// and running along its velocity, to estimate the impact point on the surface; the
		// distance is ten times the collider's x extent.
		float dist = col.bounds.extents.x * 10.0f;
		Ray ray = new Ray(m_transform.position - m_velocity.normalized * dist / 2.0f, m_velocity);
		RaycastHit hit;
		col.Raycast(ray, out hit, dist);
		
		StartCoroutine(ExplodeInOneFrame(col.gameObject, hit.point));
	}
	
	/// <summary>
	/// Spawns the effect at once but delays damage and destruction by one frame; if the component
	/// is disabled in between, damage is skipped, and OnDisable also stops this coroutine.
	/// </summary>
	private System.Collections.IEnumerator ExplodeInOneFrame(GameObject hitObject, Vector3 targetPos)
	{
		m_exploded = true;
		
		SpawnExplosion(hitObject.GetComponent<BattleTarget>(), targetPos);
		
		yield return 0;
		
		if(!enabled)
			yield break;
		
		Explode(hitObject, targetPos);
	}
	
	private void Explode(GameObject hitObject, Vector3 targetPos)
	{
		if(m_debugLog)
		{
			Debug.Log("Explode "+name, this);
			Debug.Log("due to " + hitObject, hitObject);
		}
		
		//awwwwwww yeah - destroy this missile yeah
		if(GetComponent<PooledGameObject>())
		{
			GameObjectPoolController.Instance().Destroy(gameObject);
		}
		else
		{
			Destroy(gameObject);
		}

		// Splash damage goes to every other collider in range that passes the filter; the direct
		// hit is excluded here and damaged separately below.
		if(m_ammo.m_splashRange > 0)
		{
			//find splash range damages
			Collider[] cols = Physics.OverlapSphere(m_transform.position, m_ammo.m_splashRange, m_targetMask);
			
			for(int i=0; i<cols.Length; i++)
			{
				if(cols[i].gameObject == hitObject)
					continue;
				
				float dmgMult = m_ammo.GetDamage(cols[i].GetComponent<BattleTarget>().m_armourType);
				dmgMult *= m_damageMultiplier;
				float radius = cols[i].GetComponent<TeamObject>().radius;
				float dist = (m_transform.position - cols[i].transform.position).magnitude;

				//apply splash falloff
				if(dist > radius){
					// Targets within their own radius take full damage; beyond it, the multiplier
					// blends from 1 down to m_splashFalloff between the radius and the splash
					// range. Radius 1, range 5 and distance 3 give a ratio of 0.5, and with
					// falloff 0.2 a factor of 0.6.
					float falloffRatio = Mathf.InverseLerp(radius, m_ammo.m_splashRange, Mathf.Max(dist, 0));

					float splashFactor = Mathf.Lerp(1, m_ammo.m_splashFalloff, falloffRatio);
					dmgMult *= splashFactor;
					if(m_debugLog){
						Debug.Log("splashFactor="+splashFactor+" splashScale="+(1-falloffRatio), cols[i].gameObject);
					}
				}

				if(m_canDamageTargetFunc == null ||
				   m_canDamageTargetFunc(cols[i].GetComponent<BattleTarget>()))
				{
					if(m_debugLog)
					{
						Debug.Log("Damage splash "+dmgMult, cols[i]);
					}
					
					cols[i].GetComponent<Health>().Damage(dmgMult,owner);
				}
			}
		}
		
		if(hitObject)
		{
			float dmgMult = m_ammo.GetDamage(hitObject.GetComponent<BattleTarget>().m_armourType);
			dmgMult *= m_damageMultiplier;
			if(m_canDamageTargetFunc == null ||
			   m_canDamageTargetFunc(hitObject.GetComponent<BattleTarget>()))
			{
				if(m_debugLog)
				{
					Debug.Log("Damage hitobject "+dmgMult, hitObject);
				}
				
				hitObject.GetComponent<Health>().Damage(dmgMult,owner);
			}
		}
	}
	
	private void SpawnExplosion(BattleTarget target, Vector3 targetPos)
	{
		//spawn explosion
		GameObject ob = GameObjectPoolController.Instance().Instantiate(m_explosionPrefabName, targetPos, Quaternion.identity);
		ob.transform.parent = MiscObjectsContainer.Instance().transform;
		
		Explosion ex = ob.GetComponent<Explosion>();
		// The effect state follows what was hit: ground, a unit, or a building. For buildings with
		// several states, it depends on whether the impact point is above
		// m_minHeightForInAirExplosion.
		if(target == null)
		{
			ex.Init("Ground");
		}
		else if(BattleTarget.IsUnitType(target.m_type))
		{
			ex.Init("Unit");
		}
		else if(ex.HasMultipleBuildingStates())
		{
			if(targetPos.y > m_minHeightForInAirExplosion)
			{
				//high
				ex.Init("Building_High");
			}
			else
			{
				ex.Init("Building_Low");
				
			}
		}
		else
		{
			//small
			ex.Init("Building");
		}
		
		ex.timeBeforeDestroy = m_explosionDuration;
		
		if(clearAirstrikeMarker)
		{
			AirstrikeController.Instance().ClearAirstrikeMarker();
		}
	}

	public void SetSizeScale(float scale)
	{
		m_baseSizeScale = scale;
		m_transform.localScale = Vector3.one * scale;
	}
	
	void OnDisable()
	{
		// If we get killed the missile often isn't so we need this to clear any coroutines
		// Alternative is that missile dies 1 frame after killing scout & explosion is cancelled
		StopAllCoroutines();
	}
}
