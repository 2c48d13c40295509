using UnityEngine;

// Scales and lifts this object with the base camera's zoom: the "in" values when zoomed right in
// (zoom 1), the "out" values when right out (zoom 0), e.g. so tap targets grow as buildings shrink.
public class TransformOnBaseCameraZoom : MonoBehaviour
{
	public float m_inScale = 1f;
	public float m_outScale = 1f;
	public float m_inYPos;
	public float m_outYPos;

	private void LateUpdate()
	{
		if (BaseMapCamera.Instance() == null)
		{
			return;
		}
		float zoom = BaseMapCamera.Instance().m_currentZoom;
		transform.localScale = Vector3.one * Mathf.Lerp(m_outScale, m_inScale, zoom);
		Vector3 position = transform.localPosition;
		position.y = Mathf.Lerp(m_outYPos, m_inYPos, zoom);
		transform.localPosition = position;
	}
}
