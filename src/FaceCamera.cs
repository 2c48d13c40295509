using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    public Camera m_camera;                         //used to do our lookat stuff
    public bool m_ignoreX = false;      // choose to ignore rotating on x axis

    private Transform m_cameraTransform;
	
	// Use this for initialization
	void Start () 
	{
        if(m_camera == null)
            m_camera = NGUITools.FindCameraForLayer(gameObject.layer);

        // Throws if no camera was assigned and none renders this layer.
        m_cameraTransform = m_camera.transform;
	}	
	
	// Update is called once per frame
	void Update () 
	{
		Vector3 facingDirection = transform.position - m_cameraTransform.position;

		if (m_ignoreX)
		{
			// Removes the part along the camera's right axis, so the object does not turn sideways
			// toward off-centre positions.
			facingDirection -= m_cameraTransform.right * Vector3.Dot( facingDirection, m_cameraTransform.right);
		}

		// Forward points from the camera to the object.
		transform.rotation = Quaternion.LookRotation (facingDirection);
	}
}
