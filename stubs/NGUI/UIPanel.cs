// Stand-in for NGUI's UIPanel: groups the widgets below it; holds its clip range and alpha, draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	// Centre (x, y) and size (z, w) of the clipped area in the panel's space; a size of 0 does not clip that axis.
	public Vector4 clipRange;
	public float alpha = 1f;

	// The move that brings the area min..max (in the panel's space) into the clipped area, or, when it is larger,
	// makes it cover the clipped area.
	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		return new Vector3(Constrain(min.x, max.x, clipRange.x, clipRange.z), Constrain(min.y, max.y, clipRange.y, clipRange.w), 0f);
	}

	static float Constrain(float min, float max, float centre, float size)
	{
		if (size <= 0f)
			return 0f;
		float areaMin = centre - size * 0.5f;
		float areaMax = centre + size * 0.5f;
		if (max - min > size)
		{
			if (min > areaMin)
				return areaMin - min;
			if (max < areaMax)
				return areaMax - max;
		}
		else
		{
			if (min < areaMin)
				return areaMin - min;
			if (max > areaMax)
				return areaMax - max;
		}
		return 0f;
	}
}
