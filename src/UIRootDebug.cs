/*
 * Draws an editor gizmo rectangle, centered on this transform, that outlines the UI area for a
 * chosen aspect ratio.
 */
using UnityEngine;

public class UIRootDebug : MonoBehaviour
{
	public int aspectX = 3;
	public int aspectY = 2;
	public int baseHeight = 600;
	
	private void OnDrawGizmos()
	{
		// Width is height times aspectX/aspectY, so the defaults of 600 and 3:2 give a 900 by 600
		// rectangle with half-size (450, 300).
		Vector3 halfSize = new Vector3(baseHeight*((float)aspectX/(float)aspectY)*0.5f, baseHeight*.5f, 0.1f);
		Gizmos.color = Color.white;
		Vector3 topLeft = new Vector3(-halfSize.x, halfSize.y, 0);
		Vector3 topRight = new Vector3(halfSize.x, halfSize.y, 0);
		Vector3 botLeft = new Vector3(-halfSize.x, -halfSize.y, 0);
		Vector3 botRight = new Vector3(halfSize.x, -halfSize.y, 0);
		topLeft = transform.TransformPoint(topLeft);
		topRight = transform.TransformPoint(topRight);
		botLeft = transform.TransformPoint(botLeft);
		botRight = transform.TransformPoint(botRight);
		Gizmos.DrawLine(topLeft, topRight);
		Gizmos.DrawLine(botLeft, botRight);
		Gizmos.DrawLine(topLeft, botLeft);
		Gizmos.DrawLine(topRight, botRight);
	}
}
