// Stand-in for NGUI's UIScrollBar: holds the scroll position and the bar's share of the track, both 0..1.
using UnityEngine;

public class UIScrollBar : MonoBehaviour
{
	float mValue;
	float mSize = 1f;

	public float scrollValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}

	public float barSize
	{
		get { return mSize; }
		set { mSize = Mathf.Clamp01(value); }
	}
}
