// Stand-in for NGUI's UIRoot: the top of a UI tree. Scales the tree so that its active height in UI units
// (the screen's height when automatic, else manualHeight) spans two world units, the view of a UI camera.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;

	int ActiveHeight
	{
		get { return automatic ? Mathf.Max(1, Screen.height) : Mathf.Max(1, manualHeight); }
	}

	// UI units per screen pixel.
	public float pixelSizeAdjustment
	{
		get { return (float)ActiveHeight / Mathf.Max(1, Screen.height); }
	}

	void Start()
	{
		Update();
	}

	void Update()
	{
		float s = 2f / ActiveHeight;
		transform.localScale = new Vector3(s, s, s);
	}
}
