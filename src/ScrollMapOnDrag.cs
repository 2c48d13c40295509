/*
 * Scrolls the map by dragging. A press anchors the point on a ground plane under the pointer, and
 * each drag moves the map by how far that point has shifted. The plane and anchor are static, so
 * every instance shares them.
 */
using UnityEngine;

public class ScrollMapOnDrag : MonoBehaviour
{
	private static	Vector3		groundPosOld;
	private static Plane		groundPlane;
	private bool			dragged = false;
	
	private void OnPress( bool down )
	{
		if(this.enabled == false)
		{
			return;
		}
		if( down )
		{
			Vector3 camFwd = MapController.Instance().transform.forward * -1;
			
			// Can I hit the floor?
			groundPlane = new Plane( camFwd, Vector3.zero );

			Vector3 mpos = FEScreenManagerInput.Instance().GetActionPosition();
			Ray ray = Camera.main.ScreenPointToRay( mpos );
			float dist;
			// If the ray misses the plane, dist is left at zero and the anchor becomes the ray
			// origin.
			groundPlane.Raycast( ray, out dist);
			groundPosOld = ray.origin + ray.direction * dist;
		}
		if( down == false && dragged == true )
		{
			MapController.Instance().EndScroll();
		}
		dragged = false;
	}
	
	private void OnDrag( Vector2 delta )
	{
		if(this.enabled == false)
		{
			return;
		}
		FEScreenManagerInput.Instance().CancelClicksIfMovedTooFar();
		dragged = true;
		
		float dist;
		Vector3 mpos = FEScreenManagerInput.Instance().GetActionPosition();
		Ray ray = Camera.main.ScreenPointToRay( mpos );
		groundPlane.Raycast( ray, out dist );
		Vector3 groundPos = ray.origin + ray.direction * dist;
		
		// The map scrolls by the negated offset, and the new point becomes the anchor for the next
		// drag event.
		Vector3 offset = groundPosOld - groundPos;
		groundPosOld = groundPos;
		MapController.Instance().Scroll( -offset );
	}
}
