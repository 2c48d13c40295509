using UnityEngine;

// Keeps this UI panel over a world object: each frame the object's point on screen, seen by the world
// camera, is put back into the UI camera's space.
public class PanelAnchoredToGameObject : MonoBehaviour
{
	public Transform attachedObject;

	private void LateUpdate()
	{
		if (attachedObject == null)
		{
			return;
		}
		Camera worldCamera = BaseMapCamera.Instance() != null ? BaseMapCamera.Instance().camera : Camera.main;
		Camera uiCamera = GameObjectUtils.FindComponentInParents<Camera>(transform);
		if (uiCamera == null)
		{
			uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
		if (worldCamera == null || uiCamera == null)
		{
			return;
		}
		Vector3 screenPos = worldCamera.WorldToScreenPoint(attachedObject.position);
		Vector3 uiPos = uiCamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
		uiPos.z = transform.position.z;
		transform.position = uiPos;
	}
}
