using UnityEngine;

// Marks a child of the FEScreenManager as a front end screen, found by its GameObject's name. Input
// goes to the current screen and to the roots its external receivers name.
public class FEScreen : MonoBehaviour
{
	[System.Serializable]
	public class ExternalInputReceiver
	{
		public Transform[] m_roots = new Transform[0];
		// Null means the screen's own camera.
		public Camera m_camera;
	}

	public ExternalInputReceiver[] m_externalInputReceivers = new ExternalInputReceiver[0];

	private Camera m_camera;

	// The camera that draws this screen: the first one above it, else the one whose mask holds its layer.
	public Camera GetCamera()
	{
		if (m_camera == null)
		{
			m_camera = GameObjectUtils.FindComponentInParents<Camera>(transform);
			if (m_camera == null)
			{
				m_camera = NGUITools.FindCameraForLayer(gameObject.layer);
			}
		}
		return m_camera;
	}
}
