using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ManualPathTargetUi : MonoBehaviour
{
	// Singleton instance
	private static ManualPathTargetUi g_instance;
	
	// Gameobjects that we use to represent which target
	// has been clicked on.
	private GameObject m_locationMarker;
	private GameObject m_targetMarker;
	private GameObject m_targetHighlight;

	// Airstrike confirm
	private GameObject m_airstrikeConfirm;
	/// <summary>
	/// Played to time the confirmation; Update hides the marker when it stops.
	/// </summary>
	private Animation m_airstrikeAnim;
	
	private Camera m_frontendCamera;
	private Vector3 viewportPoint;
	private Vector3 worldPosInFrontendCamera;

	// The target that we're displaying as highlighted right now.
	// Will be null whenever this is not shown.
	private Transform m_highlightedTarget;

	// The highlighted target that the code is signaling to be switched to.
	// This will lag behind it's associated method call.
	private Transform m_desiredHighlightedTarget;
	
	// Access to the singleton instance.
	public static ManualPathTargetUi Instance()
	{
		return g_instance;
	}
	
	void Awake()
	{
		g_instance = this;
	}
	
	private void OnTransitionToScreenStarted()
	{
		m_highlightedTarget = null;
		m_frontendCamera = GameObjectUtils.FindComponentInParents<Camera>(transform);
		
		// Create instances of the needed components if they do not already exist.
		if( m_locationMarker == null )
		{
			GameObject prefab;
			prefab = (GameObject)Resources.Load("UI/LocationMarker");
			m_locationMarker = (GameObject)Instantiate(prefab);
			
			prefab = (GameObject)Resources.Load("UI/TargetReticule");
			m_targetMarker = (GameObject) Instantiate(prefab);
			
			// The highlight reuses the reticule prefab as a second independent instance.
			m_targetHighlight = (GameObject) Instantiate(prefab);

			prefab = (GameObject)Resources.Load("UI/ConfirmAirstrike");
			m_airstrikeConfirm = (GameObject) Instantiate(prefab);
			m_airstrikeAnim = m_airstrikeConfirm.GetComponentInChildren<Animation>();
			AnimationEventSender sender = m_airstrikeConfirm.GetComponent<AnimationEventSender>();
			if ( sender )
			{
				// Routes the prefab's animation events to this object so OnAnimationEvent receives
				// TriggerAirstrike.
				sender.m_root = gameObject;
			}
			
			m_locationMarker.transform.parent = transform;
			m_targetMarker.transform.parent = transform;
			m_targetHighlight.transform.parent = transform;
			m_airstrikeConfirm.transform.parent = transform;
		}
		
		m_locationMarker.SetActive(false);
		m_targetMarker.SetActive(false);
		m_targetHighlight.SetActive(false);
		m_airstrikeConfirm.SetActive(false);
		
		// Started by name so StopCoroutine by the same name can end it.
		StartCoroutine("UpdateHighlightReticule");
	}
	
	private void OnTransitionAwayFromScreenStarted()
	{
		StopCoroutine("UpdateHighlightReticule");
	}

	public void HighlightTarget( Transform target )
	{
		m_desiredHighlightedTarget = target;
	}
	
	IEnumerator UpdateHighlightReticule()
	{
		Animation anim = m_targetHighlight.GetComponentsInChildren<Animation>(true)[0];
		
		// Switching A to B takes two passes: animate A out and clear it, then animate B in.
		while(true)
		{
			// Wait while the desired target is the same as the one currently shown
			while( m_desiredHighlightedTarget == m_highlightedTarget )
			{
				if( m_highlightedTarget )
				{
					UpdateHighlightPosition();
				}
				
				yield return 0;
			}
			
			// Animate out the old one, if there was one
			bool animateOut = (m_highlightedTarget != null);
			if( animateOut )
			{
				anim.Play("PressOUT");
			}
			else
			{
				// Animate in the new
				m_targetHighlight.SetActive(true);
				m_highlightedTarget = m_desiredHighlightedTarget;
				anim.Play("PressIN");
			}
			
			while( anim.isPlaying )
			{
				UpdateHighlightPosition();				
				yield return 0;
			}
			
			if( animateOut )
			{
				// Cleared after PressOUT, so the next pass sees a null current target and plays
				// the new one in.
				m_targetHighlight.SetActive(false);
				m_highlightedTarget = null;
			}
		}
	}
	
	private void UpdateHighlightPosition()
	{
		// Collider centre is used when present; otherwise the transform pivot.
		Vector3 worldPos = m_highlightedTarget.collider != null ? m_highlightedTarget.collider.bounds.center : m_highlightedTarget.transform.position;
		viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
		// Viewport z is zeroed so the frontend camera places the marker at depth zero.
		viewportPoint.z = 0;
		worldPosInFrontendCamera = m_frontendCamera.ViewportToWorldPoint(viewportPoint);
		
		// position the ui mesh.
		m_targetHighlight.transform.position = worldPosInFrontendCamera;
	}
	
	public void PathConfirmed(Transform target, Vector3 endpoint)
	{
		// Clears any hover highlight before showing the confirmation marker.
		HighlightTarget(null);
		
		if( target )
		{
			// Artillery target
			StartCoroutine(ShowTargetReticule(target));
		}
		else
		{
			// Location target
			StartCoroutine(ShowLocationMarker(endpoint));
		}
	}
	
	IEnumerator ShowTargetReticule(Transform target)
	{
		m_targetMarker.SetActive(true);
		
		Animation anim = m_targetMarker.GetComponentInChildren<Animation>();
		anim.Play();
		while( anim.isPlaying )
		{
			// Tracked every frame so the reticule follows the target as the main camera moves.
			Vector3 worldPos = target.collider != null ? target.collider.bounds.center : target.position;
			viewportPoint = Camera.main.WorldToViewportPoint(worldPos);
			viewportPoint.z = 0;
			worldPosInFrontendCamera = m_frontendCamera.ViewportToWorldPoint(viewportPoint);
			
			// position the ui mesh.
			m_targetMarker.transform.position = worldPosInFrontendCamera;

			yield return 0;
		}
		
		m_targetMarker.SetActive(false);
	}
	
	IEnumerator ShowLocationMarker(Vector3 pos)
	{
		m_locationMarker.SetActive(true);
		
		Animation anim = m_locationMarker.GetComponentInChildren<Animation>();
		anim.Play();
		while( anim.isPlaying )
		{
			viewportPoint = Camera.main.WorldToViewportPoint(pos);
			viewportPoint.z = 0;
			worldPosInFrontendCamera = m_frontendCamera.ViewportToWorldPoint(viewportPoint);

			// position the ui mesh.
			m_locationMarker.transform.position = worldPosInFrontendCamera;
			
			yield return 0;
		}
		
		m_locationMarker.SetActive(false);
	}
	
	public void ShowAirstrikeMarker()
	{
		// Stays true until the animation sends TriggerAirstrike or the marker is cancelled.
		m_waitForAnim = true;
		m_airstrikeConfirm.SetActive(true);
		worldPosInFrontendCamera  = m_frontendCamera.ScreenToWorldPoint(FEScreenManagerInput.Instance().GetActionPosition());
		m_airstrikeConfirm.transform.position = worldPosInFrontendCamera;

		m_airstrikeAnim.Play();
	}
	
	public void CancelAirstrikeMarker()
	{
		// Resets m_waitForAnim, since a hidden marker never sends TriggerAirstrike.
		m_waitForAnim = false;
		m_airstrikeConfirm.SetActive(false);
	}
	
	private bool m_waitForAnim = false;
	public bool IsAirstrikeMarkerAnimating()
	{
		return m_waitForAnim;
	}
	
	void OnAnimationEvent(string eventName)
	{
		if( eventName == "TriggerAirstrike" )
		{
			m_waitForAnim = false;
		}
	}
	
	void Update()
	{
		// Keeps the marker under the action position and hides it once its animation ends.
		if( m_airstrikeConfirm.activeSelf )
		{
			worldPosInFrontendCamera  = m_frontendCamera.ScreenToWorldPoint(FEScreenManagerInput.Instance().GetActionPosition());
			m_airstrikeConfirm.transform.position = worldPosInFrontendCamera;
			
			if( !m_airstrikeAnim.isPlaying )
			{
				m_airstrikeConfirm.SetActive(false);
			}
		}
	}
}
