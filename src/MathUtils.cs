using UnityEngine;

public class MathUtils
{
	public static float MinutesToSeconds(float minutes)
	{
		return minutes * 60f;
	}

	// Whole numbers wrap over the inclusive range, so Wrap(-1, 0, 7) is 7 and Wrap(8, 0, 7) is 0.
	public static int Wrap(int value, int min, int max)
	{
		int range = max - min + 1;
		if(range <= 0)
		{
			return min;
		}
		int offset = (value - min) % range;
		return (offset < 0 ? offset + range : offset) + min;
	}

	// Real numbers wrap over [min, max), so Wrap(370, 0, 360) is 10 and Wrap(-90, 0, 360) is 270.
	public static float Wrap(float value, float min, float max)
	{
		float range = max - min;
		if(range <= 0f)
		{
			return min;
		}
		float offset = (value - min) % range;
		return (offset < 0f ? offset + range : offset) + min;
	}

	// Signed angle in degrees from one direction to the other, counter-clockwise positive, -180..180.
	public static float AngleBetween(Vector2 from, Vector2 to)
	{
		float cross = from.x * to.y - from.y * to.x;
		float dot = from.x * to.x + from.y * to.y;
		return Mathf.Atan2(cross, dot) * Mathf.Rad2Deg;
	}

	/// <summary>
	/// Where the segments p1-p2 and p3-p4 meet, their end points included; with infiniteLines the
	/// two are taken as whole lines. Parallel lines never meet.
	/// </summary>
	public static bool Intersects(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4, bool infiniteLines, out Vector2 intersection)
	{
		intersection = Vector2.zero;
		double d1x = p2.x - p1.x, d1y = p2.y - p1.y;
		double d2x = p4.x - p3.x, d2y = p4.y - p3.y;
		double denom = d1x * d2y - d1y * d2x;
		if(denom == 0.0)
		{
			return false;
		}
		double ox = p3.x - p1.x, oy = p3.y - p1.y;
		double t = (ox * d2y - oy * d2x) / denom;
		double u = (ox * d1y - oy * d1x) / denom;
		if(!infiniteLines && (t < 0.0 || t > 1.0 || u < 0.0 || u > 1.0))
		{
			return false;
		}
		// Exact end points are returned as they are, so callers can tell a touch at an end.
		if(t == 0.0) intersection = p1;
		else if(t == 1.0) intersection = p2;
		else if(u == 0.0) intersection = p3;
		else if(u == 1.0) intersection = p4;
		else intersection = new Vector2((float)(p1.x + t * d1x), (float)(p1.y + t * d1y));
		return true;
	}

	public static Vector2 GetClosestPointOnLineSegment(Vector2 a, Vector2 b, Vector2 point)
	{
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		float lengthSqr = dx * dx + dy * dy;
		if(lengthSqr == 0f)
		{
			return a;
		}
		float t = Mathf.Clamp01(((point.x - a.x) * dx + (point.y - a.y) * dy) / lengthSqr);
		return new Vector2(a.x + t * dx, a.y + t * dy);
	}

	// Inside or on an edge, whichever way the triangle winds.
	public static bool InsideTriangle(Vector2 a, Vector2 b, Vector2 c, Vector2 point)
	{
		float d1 = Cross(a, b, point);
		float d2 = Cross(b, c, point);
		float d3 = Cross(c, a, point);
		bool hasNegative = d1 < 0f || d2 < 0f || d3 < 0f;
		bool hasPositive = d1 > 0f || d2 > 0f || d3 > 0f;
		if(!hasNegative && !hasPositive)
		{
			// A flat triangle holds only the points of its own span.
			return point.x >= Mathf.Min(a.x, Mathf.Min(b.x, c.x)) && point.x <= Mathf.Max(a.x, Mathf.Max(b.x, c.x)) &&
				point.y >= Mathf.Min(a.y, Mathf.Min(b.y, c.y)) && point.y <= Mathf.Max(a.y, Mathf.Max(b.y, c.y));
		}
		return !(hasNegative && hasPositive);
	}

	static float Cross(Vector2 a, Vector2 b, Vector2 p)
	{
		return (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
	}
}
