/*
 * Drop handler whose only action is to log an error on every drop.
 */
using UnityEngine;

public class AddToGarrisonOnDrop : MonoBehaviour {

    private void OnDrop(GameObject go)
	{
		Debug.LogError("NO LONGER USED");
	}
}
