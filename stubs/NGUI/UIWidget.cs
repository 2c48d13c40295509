// Stand-in for NGUI's UIWidget: the base of drawable UI elements; holds colour, alpha and depth and draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	// Size in the widget's own units (its local scale gives the size in its parent); centred on its position.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
}
