// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object, else of its renderer's
// material, else of its light.
using UnityEngine;

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		get
		{
			UIWidget widget = GetComponent<UIWidget>();
			if (widget != null)
				return widget.color;
			Renderer ren = GetComponent<Renderer>();
			if (ren != null)
				return ren.material.color;
			Light lt = GetComponent<Light>();
			return lt != null ? lt.color : Color.black;
		}
		set
		{
			UIWidget widget = GetComponent<UIWidget>();
			Renderer ren = GetComponent<Renderer>();
			Light lt = GetComponent<Light>();
			if (widget != null)
				widget.color = value;
			else if (ren != null)
				ren.material.color = value;
			else if (lt != null)
				lt.color = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = Color.Lerp(from, to, factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		comp.FinishIfInstant();
		return comp;
	}
}
