/*
 * Checks NavPointUtils' squared distances and nearest picks on roads laid flat on the x–z plane.
 * Point puts one NavPoint on a new GameObject at height zero, and Road joins two new points in a
 * Connection.
 */
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests;

using Assert = Xunit.Assert;

// The road geometry that battles and base placement rest on.
public class NavPointUtilsTests
{
	static NavPoint Point(float x, float z)
	{
		GameObject go = new GameObject("nav");
		go.transform.position = new Vector3(x, 0f, z);
		return go.AddComponent<NavPoint>();
	}

	static NavPointManager.Connection Road(float ax, float az, float bx, float bz)
	{
		return new NavPointManager.Connection(Point(ax, az), Point(bx, bz));
	}

	[Fact]
	public void DistanceToConnectionTakesTheNearestEndOrTheSideOfTheRoad()
	{
		NavPointManager.Connection road = Road(0f, 0f, 10f, 0f);
		// (-3,0) lies past end a, so that end's distance 3 counts: 9; likewise 2 past b gives 4,
		// and 4 beside the middle gives 16.
		Assert.Equal(9f, NavPointUtils.GetDistanceSqToConnection(new Vector3(-3f, 0f, 0f), road), 4);
		Assert.Equal(4f, NavPointUtils.GetDistanceSqToConnection(new Vector3(12f, 0f, 0f), road), 4);
		Assert.Equal(16f, NavPointUtils.GetDistanceSqToConnection(new Vector3(5f, 0f, 4f), road), 4);
	}

	[Fact]
	public void ClosestConnectionAndPointArePickedFromMany()
	{
		NavPointManager.Connection near = Road(0f, 0f, 10f, 0f);
		NavPointManager.Connection far = Road(0f, 20f, 10f, 20f);
		NavPointManager.Connection best;
		float distSq;
		// From (5,8) the near road is 8 away (64) and the far one 12 (144), so near wins though it
		// is listed second.
		NavPointUtils.FindClosestNavConnection(new Vector3(5f, 0f, 8f), new[] { far, near }, out best, out distSq);
		Assert.Same(near, best);
		Assert.Equal(64f, distSq, 4);

		NavPointUtils.FindClosestNavConnection(new Vector3(5f, 0f, 8f), new NavPointManager.Connection[0], out best, out distSq);
		Assert.Null(best);

		NavPoint closest;
		// (9,19) is one unit off far.b on each axis, a squared distance of 2.
		NavPointUtils.FindClosestNavPoint(new Vector3(9f, 0f, 19f), new[] { near.a, near.b, far.a, far.b }, out closest);
		Assert.Same(far.b, closest);
	}

	[Fact]
	public void LinkedPointsReportTheRoadTheyOverlap()
	{
		NavPoint a = Point(0f, 0f);
		NavPoint b = Point(10f, 0f);
		a.connections = new[] { b };
		// Only a lists the link; (5,1) lies 1 from the road, inside radius 2, while (5,3) lies 3
		// away.
		Assert.True(NavPointUtils.CheckIfOverlapsConnection(new Vector3(5f, 0f, 1f), 2f, new[] { a, b }));
		Assert.False(NavPointUtils.CheckIfOverlapsConnection(new Vector3(5f, 0f, 3f), 2f, new[] { a, b }));
	}
}
