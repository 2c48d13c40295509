using UnityEngine;

// Set on a building prefab to place its model in front end views: uniform scale and local position.
public class FrontendBuildingTransform : MonoBehaviour
{
	public float scale = 1f;
	public Vector3 position = Vector3.zero;
}
