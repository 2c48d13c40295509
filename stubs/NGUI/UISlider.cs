// Stand-in for NGUI's UISlider: a progress bar or slider holding its value in 0..1.
using UnityEngine;

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp01(value); }
	}
}
