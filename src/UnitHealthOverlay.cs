using UnityEngine;

/// <summary>
/// Keeps a health bar placed over a world object by projecting its position into the UI.
/// </summary>
public class UnitHealthOverlay : MonoBehaviour
{
	public UISlider slider;
	public Transform attachedObject;
	public Vector3 offset;
	private UIRoot m_root;
	
	private Camera m_camera;
	private Transform m_cameraTransform;
	private Transform m_transform;
	
	private Vector3 m_lastAttachedObjectPosition;
	private Vector3 m_lastCameraPosition;
	
	private void Awake()
	{
		m_transform = transform;
	}
	
	private void Start ()
	{
		//set parent in hierarchy
		UnitOverlayHolder holder = UnitOverlayHolder.ActiveInstance();
		if(holder)
		{
			transform.parent = holder.transform;
			// Parented onto DefenceRoot UIRoot
			transform.localScale = Vector3.one;
			
			m_root = holder.m_root;
		}
		
		if(slider == null)
		{
			// Falls back to the first UISlider in the children, including inactive ones; this
			// throws if none exists.
			slider = GetComponentsInChildren<UISlider>(true)[0];
		}
		
		m_camera = BaseMapCamera.Instance().camera;
		m_cameraTransform = m_camera.transform;

		UpdatePosition();
	}
	
	void Update ()
	{
		// In case it's destroyed before the BattleMapUnit
		if(!enabled)
			return;
		
		if(!attachedObject)
			return;
		
		// Check for both since the object may be moving due to parenting and moving the parent
		// or the camera may move without the object moving
		if(m_lastCameraPosition == m_cameraTransform.position &&
		   m_lastAttachedObjectPosition == attachedObject.position)
		{
			return;
		}
		
		UpdatePosition();
	}
	
	private void UpdatePosition()
	{
		// Update position caches
		m_lastAttachedObjectPosition = attachedObject.position;
		m_lastCameraPosition = m_cameraTransform.position;
		
		// NGUI workaround - add the offset in world space
		Vector3 screenPos;
		if(m_root == null || m_root.automatic)
		{
			// Outside battle scene
			screenPos = m_camera.WorldToScreenPoint(
				m_lastAttachedObjectPosition + Vector3.Scale(
					offset, attachedObject.lossyScale));
			// Scaling z by 0.1 keeps the overlay's depth small.
			screenPos.z *= 0.1f;
		}
		else
		{
			screenPos = m_camera.WorldToViewportPoint(
				m_lastAttachedObjectPosition + Vector3.Scale(
					offset, attachedObject.lossyScale));
			// Get to NGUI local coords by scaling to UIRoot size
			// x value known as unscaledWidth in UIRoot but that's only updated in editor
			// screenWidth and height are ints so we can't use them (baah)
			// But Screen.width is static and constant so we can use this...
			screenPos.x *= Screen.width * m_root.pixelSizeAdjustment;
			screenPos.y *= m_root.manualHeight;	
		}
		m_transform.localPosition = screenPos;
	}
	
	public void Show()
	{
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	public void SetHealth(int amount, int max)
	{
		// max must be non-zero or the ratio becomes infinite or NaN.
		float ratio = (float)amount / (float)max;
		if(slider)
		{
			slider.sliderValue = ratio;
		}
	}
	
	private void OnDestroyInBattle()
	{
		enabled = false;
	}
}
