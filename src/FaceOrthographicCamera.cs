//
// Face orthographic camera orients the gameobject to face the camera at all times
//
using UnityEngine;

public class FaceOrthographicCamera : MonoBehaviour
{
	public Camera m_camera;
	private Transform m_cameraTransform;
	public float m_forwardZ = -1.0f;
	
	// Use this for initialization
	void Start()
	{
		// On first activation OnEnable has already run, so this repeats the same setup.
		OnEnable();
	}
	
	// If grass turns on this guy late, he'll miss Start(), so OnEnable counts as a late "Start()" <chuckle>
	void OnEnable()
	{
		if(m_camera == null)
		{
			m_camera = GameObjectUtils.FindCameraForLayer(gameObject.layer);

            // backup
            if (m_camera == null)
                m_camera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		
		m_cameraTransform = m_camera.transform;
		// Forward is the camera's forward times -m_forwardZ: the default -1 matches the camera,
		// while 1 points back at it. Set only on enable, not per frame.
		transform.forward = - m_cameraTransform.forward * m_forwardZ;
	}
}
