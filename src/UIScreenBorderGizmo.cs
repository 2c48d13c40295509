using UnityEngine;

/// <summary>
/// Simple border gizmo that shows you which portion of the screen will be cut off.
/// </summary>
public class UIScreenBorderGizmo : MonoBehaviour
{
	public int aspectX = 3;
	public int aspectY = 2;
	public int baseHeight = 600;
	
	void OnDrawGizmos()
	{
		// The box is baseHeight tall, with its width taken from the aspect. With 3:2 and 600 the
		// box is 900x600, so half of it is 450 by 300.
		Vector3 halfScale = new Vector3((baseHeight * ((float)aspectX / (float)aspectY)) * 0.5f, baseHeight * 0.5f, 0.1f);
		
		Gizmos.color = Color.white;
		Vector3 ul = new Vector3(-halfScale.x, halfScale.y, 0);
		Vector3 ur = new Vector3(halfScale.x, halfScale.y, 0);
		Vector3 ll = new Vector3(-halfScale.x, -halfScale.y, 0);
		Vector3 lr = new Vector3(halfScale.x, -halfScale.y, 0);
		
		// The corners are moved to world space, so the guide follows this object's position,
		// rotation and scale.
		ul = transform.TransformPoint(ul);
		ur = transform.TransformPoint(ur);
		ll = transform.TransformPoint(ll);
		lr = transform.TransformPoint(lr);
		
		Gizmos.DrawLine(ul, ur);
		Gizmos.DrawLine(ll, lr);
		Gizmos.DrawLine(ul, ll);
		Gizmos.DrawLine(ur, lr);
	}
}
