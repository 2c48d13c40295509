/*
 * Each frame, shrinks the object the farther it appears, in the main camera's viewport, from a
 * chosen screen point.
 */
using UnityEngine;

public class ScaleBasedOnScreenSpace : MonoBehaviour
{
	public float minScale = 0.1f;
	public float maxScale = 1.0f;
	
	public Vector3 screenCentre = Vector3.one * 0.5f;
	public float scaleDistance = 0.5f;
	
	void Update()
	{
		Vector3 screenPos = Camera.main.WorldToViewportPoint(transform.position);
		
		// dont have any regard for z
		screenPos.z = screenCentre.z;
		
		float distance = (screenCentre - screenPos).magnitude;
		
		// Lerp clamps its factor to 0..1. With the defaults, distance 0 gives scale 1, distance
		// 0.25 gives 0.55, and any distance of 0.5 or more gives 0.1.
		transform.localScale = Vector3.one * Mathf.Lerp(maxScale, minScale, distance / scaleDistance);
	}
}
