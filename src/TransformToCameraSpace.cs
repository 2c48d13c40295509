/*
 * Each LateUpdate, the parent's world position is projected through the source camera to viewport
 * coordinates. The depth is replaced with m_zDepth, m_viewportOffset is added, and the object is
 * placed at that viewport point through the camera that renders its own layer. Start must run
 * first to fill the camera cache. GetBaseToOffsetLine returns world end points from the unoffset
 * point to the offset point.
 */
using UnityEngine;

public class TransformToCameraSpace : MonoBehaviour
{
	/*
	 * Keeps an object's normalized view space position matching another
	 */
	
	public float m_zDepth = 0f;
	
	public LayerMask m_sourceCameraMask = 0;

	public Vector3 m_viewportOffset =  Vector3.zero;
	
	private Vector3 m_viewportPosition = Vector3.zero;
	
	// cache
	Camera m_sourceCamera;
	Camera m_targetCamera;
	Transform m_parent;
	
	void Start()
	{
		// The lowest layer selected in the mask is passed on as a layer number.
		int sourceMask = m_sourceCameraMask.value;
		int sourceLayer = 0;
		// Shifts the mask down to its lowest set bit; a mask value of 20 (binary 10100) gives
		// layer 2, and an empty mask gives layer 0.
		while(sourceMask != 0 && (sourceMask & 1) == 0) { sourceMask >>= 1; sourceLayer++; }
		m_sourceCamera = NGUITools.FindCameraForLayer(sourceLayer);
		m_targetCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		m_parent = transform.parent;
	}
	
	public Vector3 GetViewportPosition()
	{
		return m_viewportPosition + m_viewportOffset;
	}
	
	public void GetBaseToOffsetLine(out Vector3 basePos, out Vector3 offsetPos, float lineRendererZ)
	{
		if(m_targetCamera == null)
		{
			basePos = Vector3.zero;
			offsetPos = Vector3.zero;
			return;
		}
		
		Vector3 adjustedViewPos = m_viewportPosition;
		Vector3 adjustedOffset = m_viewportPosition  + m_viewportOffset;
		
		// set offset
		adjustedViewPos.z += lineRendererZ;
		adjustedOffset.z += lineRendererZ;
		
		basePos = m_targetCamera.ViewportToWorldPoint(adjustedViewPos);
		offsetPos = m_targetCamera.ViewportToWorldPoint(adjustedOffset);
	}
	
	void LateUpdate()
	{
		Vector3 worldPosition = m_parent.position;
		
		/*
		 * world to view
		 */
		
		m_viewportPosition = m_sourceCamera.WorldToViewportPoint(worldPosition);
		
		
		// zDepth
		m_viewportPosition.z = m_zDepth;
		
		/*
		 * view to world
		 */
		
		transform.position = m_targetCamera.ViewportToWorldPoint(m_viewportPosition + m_viewportOffset);
	}
}
