/*
 * Sets up a point-of-interest base on the map. Awake ensures a root box collider and a "Collision"
 * child that scales with camera zoom and forwards input to the root. It also adds a disabled
 * DraggableBuildingPlacer. Init, which must follow Awake, stores the MapPOI, loads its model from
 * Resources and sets "Active". In battle, the object is marked as a Base target and switches to
 * "Damaged" when destroyed.
 */
using UnityEngine;

public class PoiMapObject : MonoBehaviour
{
	/// <summary>
	/// The box is 40 × 30 × 40. Its centre is raised by half the height (15), so the box rests on
	/// the object's origin instead of straddling it.
	/// </summary>
	Vector3			m_collisionSize = new Vector3(40.0f, 30.0f, 40.0f);

	MapPOI			m_poi;
	GOStateMachine 	m_stateMachine;

	void Awake()
	{
		// An existing collider is kept, and only a missing one is replaced by the default box.
		if( gameObject.collider == null )
		{
			BoxCollider collider = gameObject.AddComponent<BoxCollider>();
			collider.size		= m_collisionSize;
			collider.center 	= Vector3.up*m_collisionSize.y*0.5f;
		}

		// A prefab that already has a "Collision" child keeps it, and no second one is built.
		if( transform.FindChild("Collision") == null )
		{
			GameObject collision 			= new GameObject("Collision");
			collision.transform.parent 		= transform;
			collision.transform.localPosition 	= Vector3.zero;
			collision.transform.localRotation 	= Quaternion.identity;
			collision.layer 				= LayerMask.NameToLayer("ScalableCollision");

			BoxCollider boxCollider = collision.AddComponent<BoxCollider>();
			boxCollider.size		= m_collisionSize;
			boxCollider.center 		= Vector3.up*m_collisionSize.y*0.5f;

			TransformOnBaseCameraZoom cameraZoom = collision.AddComponent<TransformOnBaseCameraZoom>();
			cameraZoom.m_inScale	= 1.0f;
			// Zoomed out, the child collider grows to 1.6 times its size, while its height stays
			// put.
			cameraZoom.m_outScale	= 1.6f;
			cameraZoom.m_inYPos 	= 0.0f;
			cameraZoom.m_outYPos 	= 0.0f;

			UIForwardEvents forwardEvents	= collision.AddComponent<UIForwardEvents>();
			// Press, drag, click and double-click on the scaled collider reach the root object's
			// handlers.
			forwardEvents.target			= gameObject;
			forwardEvents.onPress			= true;
			forwardEvents.onDrag			= true;
			forwardEvents.onClick			= true;
			forwardEvents.onDoubleClick		= true;
		}

		DraggableBuildingPlacer placer = gameObject.AddComponent<DraggableBuildingPlacer>();
		placer.distanceFromRoad 			= Tweakables.Instance ().baseDistanceFromRoad;
		placer.radiusRoads 					= Tweakables.Instance ().baseRoadCollisionRadius;
		placer.radiusBuildings 				= Tweakables.Instance ().baseBuildingCollisionRadius;
		placer.maxDistanceToSnapToRoad 		= Tweakables.Instance ().baseMaxDistanceToSnapToRoad;
		// The placer is added configured from Tweakables but stays disabled until placement is
		// started.
		placer.enabled = false;
	}

	public void Init( MapPOI poi )
	{
		m_poi			= poi;
		m_stateMachine	= gameObject.GetComponent<GOStateMachine>();
		
		CreateModel();

		m_stateMachine.SetState("Active");
	}

	void CreateModel()
	{
		GameObject resource 	= Resources.Load ( "Buildings/POI_Bases/" + m_poi.GetPrefabName() ) as GameObject;		

		// A missing prefab only logs a warning. The POI then has no model, but Init still sets
		// "Active".
		if(resource != null)
		{
			GameObject model = Instantiate (resource) as GameObject;

			GameObjectUtils.MoveAndReplaceChildGameObjects(transform, model.transform);

			Destroy (model);
		} 
		else 
		{
			Debug.LogWarning( "Coundn't find - " + "Buildings/POI_Bases/" + m_poi.GetPrefabName() );
		}

		//@Fix: Some animated props have animations that need to send messages, but as there is no reference to the top-level object as it's dynamically loaded in they don't know
		//		where to send them, we fix this by going through all animation sender components and assigning it a reference to the top-level object
		AnimationEventSender[] animationSenders = gameObject.GetComponentsInChildren<AnimationEventSender>(true);
		for( int i = 0; i < animationSenders.Length; ++i )
		{
			// Only senders without a root are filled, so roots already set in the prefab are kept.
			if( animationSenders[i].m_root == null )
			{
				animationSenders[i].m_root = gameObject;
			}
		}		
	}


	void OnInitForBattle()
	{
		BattleTarget target 	= GetComponent<BattleTarget> ();
		target.m_type 			= BattleTarget.Type.Base;
		target.m_niceName       = Localization.Get( "TEXT_Base_Building" );
	}

	void OnDestroyInBattle()
	{
		//If base is destroyed play damaged state 
		GOStateMachine stateMachine = gameObject.GetComponent<GOStateMachine>();
		// The check allows a POI without a state machine to be destroyed without error.
		if( stateMachine )
		{
			stateMachine.SetState ("Damaged");
		}
	}
}
