/*
 * Cleans the node and way data held by a PoiVectors object in place, once per object, before the
 * rest of the map code uses it. CleanWays is the single entry point. It tidies each way's node
 * list and splits ways that double back. It then joins, prunes and extends coastline ways. Next it
 * adds generated roads, so the roads inside the play area form one network that reaches the
 * play-area edge at spread-out angles. Last, it trims water and coastline to a fixed box around
 * the bounds' centre. Every pass reads and writes the shared Nodes and Ways dictionaries, so later
 * passes see the ids, coordinates and ways that earlier ones changed. The private Link and Network
 * classes are used only while roads are generated, to group road segments that share node ids.
 */
using UnityEngine;
using System.Collections.Generic;

public class VectorCleaner
{
	#region Variables

	static System.Comparison<float> sp;

	#endregion

	#region Public methods

	/// <summary>
	/// Skips all work if m_cleaned is already set, and sets it only after every pass has run, so a
	/// call that throws part way leaves the flag clear. Coastline pieces are joined before
	/// DeleteOrphanWays removes open ones, so pieces that merge into a closed loop survive. Road
	/// generation tests new roads against coastline and water before the clipping passes change
	/// those ways.
	/// </summary>
	public static void CleanWays (PoiVectors vectors, MapBounds bounds)
	{
		if (vectors.m_cleaned) {
			return;
		}
		// Iterates a copy of the way collection because SplitTwoDirectionalWay adds ways to
		// vectors.Ways, and changing a Dictionary while enumerating its Values throws. Ways
		// created by a split are not in this copy; the split's own recursion handles them.
		List<MapWay> ways = new List<MapWay> (vectors.Ways.Values);
		foreach (MapWay way in ways) {
			FixNodeOrder (way);
			// The second, reversed call makes the end-of-way rule in FixWayDirection, which checks
			// the vertex next to the end of the walk, cover both ends of the way.
			FixWayDirection (vectors, way, false);
			FixWayDirection (vectors, way, true);
			SplitTwoDirectionalWay (vectors, way);
		}
		MergeSiblingWays (vectors, bounds, MapWay.eAreaFlag.COASTLINE);
		DeleteOrphanWays (vectors, bounds, MapWay.eAreaFlag.COASTLINE);
		ValidateWayEnds (vectors, bounds, MapWay.eAreaFlag.COASTLINE);
		GenerateExtraRoads (vectors, bounds);
		ClipSurface (vectors, bounds, MapWay.eAreaFlag.WATER);
		ClipNonSurfaces (vectors, bounds, MapWay.eAreaFlag.COASTLINE);
		vectors.m_cleaned = true;
	}

	#endregion

	#region Combining nodes

	/// <summary>
	/// Finds nodes that MapCoord.ApproxEquals treats as equal and points every way reference at one
	/// representative id. For each key in list order, all later keys equal to it are gathered; with
	/// keys A, B and C all approximately equal, A collects B and C, and B collects C.
	/// </summary>
	static void MergeNodes (PoiVectors vectors)
	{
		List<int> nodeKeys = new List<int> (vectors.Nodes.Keys);
		Dictionary<int, List<int>> combine = new Dictionary<int, List<int>> ();
		List<int> equivNodes = new List<int> ();
		for (int i = 0; i < nodeKeys.Count; i++) {
			for (int j = i + 1; j < nodeKeys.Count; j++) {
				// Compares every pair once, so the cost grows with the square of the node count.
				if (MapCoord.ApproxEquals (vectors.Nodes [nodeKeys [i]], vectors.Nodes [nodeKeys [j]])) {
					equivNodes.Add (nodeKeys [j]);
				}
			}
			if (equivNodes.Count > 0) {
				combine [nodeKeys [i]] = new List<int> (equivNodes);
				equivNodes.Clear ();
			}
		}
		// Flattens the groups into a duplicate-to-representative map; when a duplicate was
		// gathered under several keys, the assignment made last in this loop wins.
		Dictionary<int,int> combinations = new Dictionary<int, int> ();
		foreach (KeyValuePair<int, List<int>> item in combine) {
			foreach (int i in item.Value) {
				combinations [i] = item.Key;
			}
		}
		// Only the node ids inside ways are rewritten; the duplicate entries remain in
		// vectors.Nodes.
		foreach (MapWay way in vectors.Ways.Values) {
			for (int i = 0; i < way.nodes.Count; i++) {
				if (combinations.ContainsKey (way.nodes [i])) {
					way.nodes [i] = combinations [way.nodes [i]];
				}
			}
		}
	}

	#endregion

	#region Way processing

	/// <summary>
	/// Removes immediate repeats and single-node spikes from a way's id list. At each interior
	/// position, if the next id equals the current one ([4,7,7,9]) or the previous one ([4,7,4,9]),
	/// the next entry is dropped, leaving [4,7,9] in both cases.
	/// </summary>
	static void FixNodeOrder (MapWay way)
	{
		for (int i = 1; i < way.nodes.Count - 1; i++) {
			int current = way.nodes [i];
			int previous = way.nodes [i - 1];
			int next = way.nodes [i + 1];
			if (previous == next || current == next) {
				way.nodes.RemoveAt (i + 1);
				// Steps back so the same position is tested again against the entry that slid into
				// the next slot, which also catches runs such as [4,7,7,7,9].
				i--;
			}
		}
	}

	/// <summary>
	/// Removes nodes where the way reverses sharply, walking the nodes forward or, with reverse
	/// set, from last to first. Directions come from the local positions of consecutive nodes, and
	/// each vertex's turn is the dot product of its incoming and outgoing unit directions.
	/// </summary>
	static void FixWayDirection (PoiVectors vectors, MapWay way, bool reverse)
	{
		// With fewer than three nodes there is no interior vertex to test, and indices[1] would
		// not exist for a single node.
		if (way.nodes.Count < 3) {
			return;
		}

		// Handle potential array orders
		List<int> indices = new List<int> (way.nodes.Count);
		for (int i = 0; i < way.nodes.Count; i++) {
			indices.Add (i);
		}
		if (reverse) {
			indices.Reverse ();
		}

		Vector3 pos1 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [indices [0]]]);
		Vector3 pos2 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [indices [1]]]);
		Vector3 direction = (pos2 - pos1).normalized;
		// Starts at 1, so the first turn is never treated as following a near-perpendicular one.
		float dotprod = 1f;
		bool backTrack = false;
		List<int> garbageNodes = new List<int> ();
		for (int i = 1; i < indices.Count - 1; i++) {
			pos1 = pos2;
			pos2 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [indices [i + 1]]]);
			Vector3 newDir = (pos2 - pos1).normalized;
			float newDotProd = Vector3.Dot (direction, newDir);
			// A dot product below -0.9 means the outgoing direction is within about 26 degrees of
			// straight back. The vertex is dropped if the previous vertex was also such a
			// reversal, if it is the last interior vertex of the walk, or if the turn before it
			// was about 84 degrees or more (previous dot below 0.1).
			if (newDotProd < -0.9f) {
				// This is a turning point
				if (backTrack) {
					// We are already backtracking on this way
					garbageNodes.Add (way.nodes [indices [i]]);
				} else if (i == indices.Count - 2) {
					// End of way
					garbageNodes.Add (way.nodes [indices [i]]);
				} else if (dotprod < 0.1f) {
					// Perpendicular direction change, indicating possible bad link
					garbageNodes.Add (way.nodes [indices [i]]);
				}
				// Marks the reversal even when the vertex is kept, so a second reversal in a row
				// is always dropped.
				backTrack = true;
			} else {
				backTrack = false;
			}
			direction = newDir;
			dotprod = newDotProd;
		}
		// Removal waits until the scan ends so the indices used above stay valid; List.Remove
		// drops only the first occurrence of each id.
		foreach (int node in garbageNodes) {
			way.nodes.Remove (node);
		}
	}

	/// <summary>
	/// Splits a non-water way at the first vertex where it turns back by more than about 154
	/// degrees. If that vertex is the last interior one, only the final node is dropped. Otherwise
	/// the tail from that vertex on becomes a new way, which is processed the same way recursively,
	/// so a way that doubles back several times ends up as several ways.
	/// </summary>
	static void SplitTwoDirectionalWay (PoiVectors vectors, MapWay way)
	{
		if (way.areaFlag == MapWay.eAreaFlag.WATER) {
			return;
		}
		if (way.nodes.Count < 3) {
			return;
		}
		// Used for two-way roads only
		Vector3 pos1 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [0]]);
		Vector3 pos2 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [1]]);
		Vector3 direction = (pos2 - pos1).normalized;
		List<int> garbageNodes = new List<int> ();
		for (int i = 1; i < way.nodes.Count - 1; i++) {
			pos1 = pos2;
			pos2 = MapUtils.MapToLocalPos (vectors.Nodes [way.nodes [i + 1]]);
			Vector3 newDir = (pos2 - pos1).normalized;
			float newDotProd = Vector3.Dot (direction, newDir);
			if (newDotProd < -0.9f) {
				// This is a turning point
				if (i == way.nodes.Count - 2) {
					// End of way
					way.nodes.RemoveAt (way.nodes.Count - 1);
				} else {
					// This should never happen for one-way roads (I think), but for two-way, it means that the way
					// doubles back on itself, indicating we need to split the way into two
					MapWay newWay = new MapWay (GetUnusedWayID (vectors));
					// The new way copies the name, type and area flag, and takes the original's
					// minCoord and maxCoord as they are, rather than bounds recomputed from its
					// own nodes.
					newWay.name = way.name;
					newWay.minCoord = way.minCoord;
					newWay.maxCoord = way.maxCoord;
					newWay.layeredType = way.layeredType;
					newWay.areaFlag = way.areaFlag;
					vectors.Ways [newWay.wayId] = newWay;
					// Node i is copied into the new way and also kept by the original, so the two
					// pieces share that node: with nodes [A,B,C,D,E] and a reversal at C (i = 2),
					// the new way gets [C,D,E].
					for (int j = i; j < way.nodes.Count; j++) {
						newWay.nodes.Add (way.nodes [j]);
					}
					// Removes Count − i − 1 entries starting at i + 1; in the example that is
					// RemoveRange(3, 2), leaving [A,B,C].
					way.nodes.RemoveRange (i + 1, way.nodes.Count - i - 1);
					SplitTwoDirectionalWay (vectors, newWay);
				}
				// Only the first reversal is handled here; any later ones lie in the tail and are
				// handled by the recursive call.
				return;
			}
			direction = newDir;
		}
		foreach (int node in garbageNodes) {
			way.nodes.Remove (node);
		}
	}

	/// <summary>
	/// Draws random ids until one is not already a key of vectors.Ways. UnityEngine.Random.Range
	/// with int arguments excludes the upper bound, so ids fall in 1 to int.MaxValue − 1. Each draw
	/// also advances Unity's shared random state.
	/// </summary>
	static int GetUnusedWayID (PoiVectors vectors)
	{
		while (true) {
			int testId = Random.Range (1, int.MaxValue);
			if (!vectors.Ways.ContainsKey (testId)) {
				return testId;
			}
		}
	}

	/// <summary>
	/// Joins ways of the given area flag end to end. The first pass joins pairs where one way's end
	/// node id equals the other's start node id. The second pass joins pairs whose facing ends both
	/// lie inside bounds and are close in world space. In both passes way1 absorbs way2, and way2
	/// is deleted from vectors.Ways.
	/// </summary>
	static void MergeSiblingWays (PoiVectors vectors, MapBounds bounds, MapWay.eAreaFlag areaFlag)
	{
		// Merge ways that are adjacent to each other, and that end points' match types (direction)
		List<MapWay> candidates = new List<MapWay> ();
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag == areaFlag) {
				candidates.Add (way);
			}
		}

		// Do direct connections first
		List<MapWay> garbageWays = new List<MapWay> ();
		for (int i = 0; i < candidates.Count - 1; i++) {
			MapWay way1 = candidates [i];
			for (int j = i + 1; j < candidates.Count; j++) {
				MapWay way2 = candidates [j];
				// A way already absorbed is skipped, so it is never merged twice.
				if (garbageWays.Contains (way1) || garbageWays.Contains (way2)) {
					continue;
				}
				// way2 runs into way1's start, so the combined node list is way2 followed by way1,
				// without repeating the shared node.
				if (way1.startNodeId == way2.endNodeId) {
					MergeWay (way2, way1, way1, vectors);
					garbageWays.Add (way2);
				} else if (way1.endNodeId == way2.startNodeId) {
					MergeWay (way1, way2, way1, vectors);
					garbageWays.Add (way2);
				}
			}
		}
		// Deletion waits until both loops end so candidates is not changed while it is being
		// indexed; removing absorbed ways from candidates too keeps them out of the second pass.
		foreach (MapWay garbageWay in garbageWays) {
			vectors.Ways.Remove (garbageWay.wayId);
			candidates.Remove (garbageWay);
		}
		garbageWays.Clear ();

		// Next do nodes ending on the play area boundary - this is only done if there are no more direct matches
		for (int i = 0; i < candidates.Count - 1; i++) {
			MapWay way1 = candidates [i];
			if (garbageWays.Contains (way1)) {
				continue;
			}
			for (int j = i + 1; j < candidates.Count; j++) {
				MapWay way2 = candidates [j];
				if (garbageWays.Contains (way2)) {
					continue;
				}
				MapCoord pos1Start = vectors.Nodes [way1.startNodeId];
				MapCoord pos1End = vectors.Nodes [way1.endNodeId];
				MapCoord pos2Start = vectors.Nodes [way2.startNodeId];
				MapCoord pos2End = vectors.Nodes [way2.endNodeId];
				if (bounds.Contains (pos1Start) && bounds.Contains (pos2End)) {
					Vector3 posWorld1 = MapUtils.MapToWorldPos (pos1Start);
					Vector3 posWorld2 = MapUtils.MapToWorldPos (pos2End);
					float dist = (posWorld1 - posWorld2).sqrMagnitude;
					// Compares squared world distance, so the ends must be less than about 1.22
					// world units apart (1.22² ≈ 1.5).
					if (dist < 1.5f) {
						MergeWay (way2, way1, way1, vectors);
						garbageWays.Add (way2);
					}
				} else if (bounds.Contains (pos2Start) && bounds.Contains (pos1End)) {
					Vector3 posWorld1 = MapUtils.MapToWorldPos (pos2Start);
					Vector3 posWorld2 = MapUtils.MapToWorldPos (pos1End);
					float dist = (posWorld1 - posWorld2).sqrMagnitude;
					if (dist < 1.5f) {
						MergeWay (way1, way2, way1, vectors);
						garbageWays.Add (way2);
					}
				}
			}
		}
		// Only vectors.Ways is updated here, since candidates is not used after this pass.
		foreach (MapWay garbageWay in garbageWays) {
			vectors.Ways.Remove (garbageWay.wayId);
		}
		garbageWays.Clear ();
	}

	/// <summary>
	/// Writes source1's nodes followed by source2's nodes minus its first into dest, so source2 is
	/// expected to start where source1 ends: [1,2,3] and [3,4,5] give [1,2,3,4,5].
	/// </summary>
	static void MergeWay (MapWay source1, MapWay source2, MapWay dest, PoiVectors vectors)
	{
		// A separate list is built first because every call here passes one of the sources as
		// dest, and clearing dest first would lose its nodes.
		List<int> recons = new List<int> ();
		for (int k = 0; k < source1.nodes.Count; k++) {
			recons.Add (source1.nodes [k]);
		}
		for (int k = 1; k < source2.nodes.Count; k++) {
			recons.Add (source2.nodes [k]);
		}
		dest.nodes.Clear ();
		for (int k = 0; k < recons.Count; k++) {
			dest.nodes.Add (recons [k]);
			// Encapsulate is called for each node of the merged list without resetting dest's
			// earlier bounds.
			dest.Encapsulate (vectors.Nodes [recons [k]]);
		}
	}

	/// <summary>
	/// Deletes open ways of the given flag whose minCoord and maxCoord both lie inside bounds. Ways
	/// that reach past the bounds are kept, and so are closed ways. Nothing is deleted when there
	/// is at most one way with the flag.
	/// </summary>
	static void DeleteOrphanWays (PoiVectors vectors, MapBounds bounds, MapWay.eAreaFlag areaFlag)
	{
		List<MapWay> candidates = new List<MapWay> ();
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag == areaFlag) {
				candidates.Add (way);
			}
		}
		foreach (MapWay way in candidates) {
			if (way.areaFlag != areaFlag) {
				continue;
			}
			if (!bounds.Contains (way.minCoord) || !bounds.Contains (way.maxCoord)) {
				continue;
			}
			// candidates is fixed before the loop, so this count does not drop as ways are
			// removed: with three open ways wholly inside bounds, all three are deleted.
			if (candidates.Count <= 1) {
				continue;
			}
			if (!way.IsClosed ()) {
				vectors.Ways.Remove (way.wayId);
			}
		}
	}

	/// <summary>
	/// Moves each inside-bounds end of an open way of the given flag to just outside the bounds, so
	/// the line reaches the boundary instead of stopping short. Closed ways and ways with fewer
	/// than two nodes are left alone.
	/// </summary>
	static void ValidateWayEnds (PoiVectors vectors, MapBounds bounds, MapWay.eAreaFlag areaFlag)
	{
		List<MapWay> candidates = new List<MapWay> ();
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag == areaFlag) {
				candidates.Add (way);
			}
		}
		foreach (MapWay way in candidates) {
			if (way.nodes.Count <= 1) {
				continue;
			}
			if (!way.IsClosed ()) {
				int startNodeId = way.nodes [0];
				MapCoord startCoord = vectors.Nodes [startNodeId];
				if (bounds.Contains (startCoord)) {
					Vector3 point = MapUtils.MapToWorldPos (startCoord);
					List<Vector3> closestPoints;
					// Only acts when the bounds report candidate boundary points; GetBestNextPoint
					// picks the first one whose segment from the end does not cross the way
					// itself.
					if (bounds.GetClosestAAPointsOnBounds (point, out closestPoints)) {
						Vector3 nextPoint = GetBestNextPoint (vectors, way, point, closestPoints);
						// Doubles the offset so the node lands past the boundary: an end 0.3 units
						// inside the edge moves to 0.3 units outside it.
						nextPoint += nextPoint - point;
						// The coordinate is replaced by node id, so every other way that uses this
						// node moves with it.
						vectors.Nodes [startNodeId] = MapUtils.WorldToMapPos (nextPoint);
					}
				}
				int endNodeId = way.nodes [way.nodes.Count - 1];
				MapCoord endCoord = vectors.Nodes [endNodeId];
				if (bounds.Contains (endCoord)) {
					Vector3 point = MapUtils.MapToWorldPos (endCoord);
					List<Vector3> closestPoints;
					if (bounds.GetClosestAAPointsOnBounds (point, out closestPoints)) {
						Vector3 nextPoint = GetBestNextPoint (vectors, way, point, closestPoints);
						nextPoint += nextPoint - point;
						vectors.Nodes [endNodeId] = MapUtils.WorldToMapPos (nextPoint);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the first candidate boundary point whose straight segment from point crosses none of
	/// the way's segments, or the first candidate if they all cross. nextPoints must not be empty,
	/// or nextPoints[0] throws.
	/// </summary>
	static Vector3 GetBestNextPoint (PoiVectors vectors, MapWay way, Vector3 point, List<Vector3> nextPoints)
	{
		Vector2 intersection = Vector2.zero;
		foreach (Vector3 next in nextPoints) {
			bool lineIntersects = false;
			// Stops scanning the way at the first crossing, then moves on to the next candidate.
			for (int i = 0; i < way.nodes.Count - 1 && !lineIntersects; i++) {
				Vector3 src = MapUtils.MapToWorldPos (vectors.Nodes [way.nodes [i]]);
				Vector3 dest = MapUtils.MapToWorldPos (vectors.Nodes [way.nodes [i + 1]]);
				// Ignore the line if it includes either of our points (IE if the way consists of three points and the middle one is on the boundary)
				if (point == src || point == dest) {
					// Segments that start or end at point always meet the new segment at point
					// itself, so they would block every candidate.
					continue;
				}
				lineIntersects = MathUtils.Intersects (point, next, src, dest, false, out intersection);
			}
			if (!lineIntersects) {
				return next;
			}
		}
		// This should never happen
		return nextPoints [0];
	}

	#endregion

	#region Additional road generation

	/// <summary>
	/// Adds generated, non-real ways so that the roads inside the play area form one main network,
	/// reach the play-area edge in several directions, and reach the play-area centre. Road
	/// segments touching the play area become Links, and links sharing nodes are grouped into
	/// Networks. Networks that are long enough are joined to the one nearest the centre. Routes to
	/// the edge are added until the configured spawn-point count is reached or attempts run out.
	/// Finally the centre is linked to the network.
	/// </summary>
	static void GenerateExtraRoads (PoiVectors vectors, MapBounds vectorBounds)
	{
		MapBounds playArea = vectors.m_playAreaBounds;
		// New ids start one above the largest existing key, or at 0 when the collection is empty,
		// and go up by one as ways and nodes are added.
		int nextWayId = 0;
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.wayId >= nextWayId) {
				nextWayId = way.wayId + 1;
			}
		}
		int nextNodeId = 0;
		foreach (int node in vectors.Nodes.Keys) {
			if (node >= nextNodeId) {
				nextNodeId = node + 1;
			}
		}

		// List road links
		List<Link> links = new List<Link> ();
		foreach (MapWay way in vectors.Ways.Values) {
			// Only ways with no area flag count as roads.
			if (way.areaFlag != MapWay.eAreaFlag.NONE) {
				continue;
			}
			for (int i = 0; i < way.nodes.Count - 1; i++) {
				MapCoord node1 = vectors.Nodes [way.nodes [i]];
				MapCoord node2 = vectors.Nodes [way.nodes [i + 1]];
				// A segment with both nodes inside gets outNode −1, a segment with one inside node
				// records the outside node as outNode, and a segment wholly outside is skipped.
				if (playArea.Contains (node1) && playArea.Contains (node2)) {
					links.Add (new Link (way.nodes [i], way.nodes [i + 1], -1));
				} else if (playArea.Contains (node1)) {
					links.Add (new Link (way.nodes [i], way.nodes [i + 1], way.nodes [i + 1]));
				} else if (playArea.Contains (node2)) {
					links.Add (new Link (way.nodes [i], way.nodes [i + 1], way.nodes [i]));
				}
			}
		}
		DebugUtils.LogKim ("CLEANER: found " + links.Count + " road links");
		// With no road inside the play area, a dummy loop road is added and the whole method
		// starts over, which recomputes the ids that AddDummyNetwork used.
		if (links.Count == 0) {
			DebugUtils.LogKim ("CLEANER: building a dummy network and restarting");
			if (AddDummyNetwork (playArea, vectors, nextWayId, nextNodeId)) {
				GenerateExtraRoads (vectors, vectorBounds);
				return;
			}
		}

		// Build individual networks of links
		List<Network> networks = new List<Network> ();
		bool proceed = true;
		// Grows networks by repeated passes: each pass moves every remaining link that connects to
		// a link already in some network into that network. When a pass moves nothing and links
		// remain, the last remaining link seeds a new network. The loop ends once no links remain
		// and a pass moves nothing.
		while (proceed) {
			proceed = false;
			for (int i = links.Count - 1; i >= 0; i--) {
				Link link = links [i];
				bool added = false;
				for (int j = 0; j < networks.Count && !added; j++) {
					Network network = networks [j];
					for (int k = 0; k < network.links.Count && !added; k++) {
						Link next = network.links [k];
						if (link.ConnectsTo (next)) {
							network.links.Add (link);
							added = proceed = true;
						}
					}
				}
				if (added) {
					links.RemoveAt (i);
				}
			}
			if (!proceed && links.Count > 0) {
				Network newNetwork = new Network ();
				newNetwork.links.Add (links [links.Count - 1]);
				networks.Add (newNetwork);
				links.RemoveAt (links.Count - 1);
				proceed = true;
			}
		}
		DebugUtils.LogKim ("CLEANER: created " + networks.Count + " road networks");

		// Calculate the network lengths
		foreach (Network network in networks) {
			// Length counts only the part of each link inside the play area, measured in
			// map-coordinate units.
			network.length = 0;
			foreach (Link link in network.links) {
				MapCoord start = vectors.Nodes [link.node1];
				MapCoord end = vectors.Nodes [link.node2];
				if (link.outNode != -1) {
					// For a link with one outside node, the play-area crossing is computed with
					// the inside node as the first argument, and only the stretch from the inside
					// node to the crossing is added.
					if (link.outNode == link.node1) {
						MapCoord intersection = playArea.CalcIntersection (end, start);
						network.length += (end - intersection).magnitude;
					} else {
						MapCoord intersection = playArea.CalcIntersection (start, end);
						network.length += (intersection - start).magnitude;
					}
				} else {
					network.length += (end - start).magnitude;
				}
			}
		}

		// The network closest to the centre becomes the main one
		MapCoord centre = playArea.CentreCoord;
		float minDistance = float.MaxValue;
		Network mainNetwork = null;
		foreach (Network network in networks) {
			foreach (Link link in network.links) {
				MapCoord start = vectors.Nodes [link.node1];
				MapCoord end = vectors.Nodes [link.node2];
				float dist1 = (start - centre).sqrMagnitude;
				float dist2 = (end - centre).sqrMagnitude;
				// The main network is the one owning the link endpoint with the smallest squared
				// distance to the play-area centre.
				float dist = Mathf.Min (dist1, dist2);
				if (dist < minDistance) {
					minDistance = dist;
					mainNetwork = network;
				}
			}
		}
		// mainNetwork stays null only when networks is empty, and then nothing further is
		// generated.
		if (mainNetwork == null) {
			// This should never happen
			return;
		}
		mainNetwork.main = true;

		// Merge all networks over min length
		List<Network> networksToMerge = new List<Network> ();
		foreach (Network network in networks) {
			// A network is joined only if its inside length is more than a fifth of the main
			// network's: with a main length of 0.05, a network of 0.012 is joined and one of 0.008
			// is not.
			if (!network.main && network.length > mainNetwork.length * 0.2f) {
				networksToMerge.Add (network);
			} else if (!network.main) {
				DebugUtils.LogKim ("CLEANER: not merging network, because length is " + network.length + 
					", compared to main network length of " + mainNetwork.length);
			}
		}
		int fromNode = -1;
		int toNode = -1;
		foreach (Network network in networksToMerge) {
			minDistance = float.MaxValue;
			fromNode = -1;
			toNode = -1;
			List<int> networkNodes = network.GetNodeList ();
			// The main node list is rebuilt for each network, so a later network can connect to
			// one joined just before it.
			List<int> mainNodes = mainNetwork.GetNodeList ();
			foreach (int networkNode in networkNodes) {
				foreach (int node in mainNodes) {
					Assert.Test (networkNode != node);
					MapCoord networkCoord = vectors.Nodes [networkNode];
					MapCoord nodeCoord = vectors.Nodes [node];
					float dist = (nodeCoord - networkCoord).sqrMagnitude;
					if (dist < minDistance) {
						// A candidate pair is rejected if the connecting segment would cross a
						// coastline or water segment.
						if (DoesIntersectLine (networkCoord, nodeCoord, vectors, MapWay.eAreaFlag.COASTLINE) ||
						    DoesIntersectLine (networkCoord, nodeCoord, vectors, MapWay.eAreaFlag.WATER)) {
							// No good
						} else {
							minDistance = dist;
							fromNode = networkNode;
							toNode = node;
						}
					}
				}
			}
            // When a pair was found, the main network gains a link and a generated two-node way
            // between the pair, and takes over all of the joined network's links.
            if (fromNode > 0 && toNode > 0) {
			    Link link = new Link (fromNode, toNode, -1);
			    mainNetwork.links.Add (link);
			    MapWay newWay = new MapWay (nextWayId++);
			    newWay.m_isReal = false;
			    newWay.nodes.Add (fromNode);
			    newWay.Encapsulate (vectors.Nodes [fromNode]);
			    newWay.nodes.Add (toNode);
			    newWay.Encapsulate (vectors.Nodes [toNode]);
			    vectors.Ways [newWay.wayId] = newWay;
			    mainNetwork.links.AddRange (network.links);
			    networks.Remove (network);
            }
		}
		DebugUtils.LogKim ("CLEANER: merged " + networksToMerge.Count + " networks into main network");

		// Generate routes until we have enough spawn points
		int currentSpawnPoints = 0;
		List<float> currentSpawnAngles = new List<float>();
		float minAngleBetweenSpawnPoints = MapAiPathGenerator.Instance().minAngleDefinite;
		int desiredSpawnPoints = MapAiPathGenerator.Instance().desiredSpawnpoints;
		// Counts the existing spawn points: links of the main network with exactly one node inside
		// the play area, whose crossing angle is far enough from those already counted.
		foreach (Link link in mainNetwork.links) {
			MapCoord start = vectors.Nodes[link.node1]; 
			MapCoord end = vectors.Nodes[link.node2];
			bool startIsInPlayArea = playArea.Contains(start);
			bool endIsInPlayArea = playArea.Contains(end);
			if( startIsInPlayArea ^ endIsInPlayArea ) 
			{
				MapCoord intersectionCoord;
				if( startIsInPlayArea ) 
				{
					intersectionCoord = playArea.CalcIntersection(start,end);
				} else {
					intersectionCoord = playArea.CalcIntersection(end,start);
				}
				Vector3 intersectionPos = MapUtils.MapToLocalPos(intersectionCoord);
				// The angle, in radians, of the crossing point around the local-space origin.
				float angle = Mathf.Atan2(intersectionPos.y, intersectionPos.x);
                float angleDegrees = angle * Mathf.Rad2Deg;

                bool isValidAngle = currentSpawnAngles.TrueForAll(delegate(float a) 
				                                                  {
                    // Stored angles are in radians and are converted for Mathf.DeltaAngle, which
                    // gives the shortest signed difference in degrees; an angle is accepted only
                    // if it differs from every accepted angle by more than minAngleDefinite
                    // degrees.
                    return Mathf.Abs(Mathf.DeltaAngle(a*Mathf.Rad2Deg, angleDegrees)) > minAngleBetweenSpawnPoints;
                });
                if (!isValidAngle)
                    continue;

                currentSpawnPoints++;
                currentSpawnAngles.Add(angle);
			}
		}
		DebugUtils.LogKim ("CLEANER: network has started with " + currentSpawnPoints + " valid supply routes");

		// A fixed seed makes the generated routes the same for the same input on every run.
		Random.seed = 2031246509;
		int debugInsurance = 0;
		int debugMax = 500;
		// At most 501 attempts are made, rejected ones included.
		while (currentSpawnPoints < desiredSpawnPoints) {
			if (debugInsurance++ > debugMax) {
				break;
			}
			MapCoord coord1;
			if (currentSpawnPoints > 0) {
				// With spawn angles already present, the new target is the middle of the widest
				// gap between sorted neighbours, where the first gap wraps round from the last
				// angle to the first plus 2π. With angles 0 and π/2 the gaps are 3π/2 (ending at
				// 0) and π/2, so the target is 0 − 3π/4 = −3π/4, halfway round the large gap.
				currentSpawnAngles.Sort (delegate(float a, float b) { return a.CompareTo (b); });
				float extremeDelta = float.MinValue;
				float extremeAngle = 0;

				for( int angleIndex = 0; angleIndex < currentSpawnAngles.Count; angleIndex++ ) {
					float delta = 0;

					if( angleIndex > 0 ) {
						delta = currentSpawnAngles[angleIndex] - currentSpawnAngles[angleIndex-1];
					} else {
						delta = Mathf.PI*2 + currentSpawnAngles[angleIndex] - currentSpawnAngles[currentSpawnAngles.Count-1];
					}

					if( delta > extremeDelta ) {
						extremeDelta = delta;
						extremeAngle = currentSpawnAngles[angleIndex] - delta/2;
					}
				}
				// The target angle is recorded before the route is checked, so a rejected attempt
				// still fills its gap and the next attempt aims at a different one.
				currentSpawnAngles.Add (extremeAngle);

				Vector3 unitVector = new Vector3(Mathf.Cos(extremeAngle), Mathf.Sin(extremeAngle), 0);
				Vector3 intersection;
				// The route's outer end is where a ray from the play area's world centre in that
				// direction meets the bounds.
				playArea.GetClosestPointOnBounds(playArea.WorldCentre, unitVector, out intersection);
				coord1 = MapUtils.LocalToMapPos(intersection);

			} else {
				// With no spawn points yet, the outer end is a random point just outside one edge
				// of the play area.
				coord1 = GetRandomPointOnBounds (playArea);
				Vector3 intersection = MapUtils.MapToLocalPos(coord1);
				currentSpawnAngles.Add (Mathf.Atan2(intersection.y, intersection.x));
			}
			// A return of −1 means no eligible network node remains, so route generation stops.
			int nodeLink = GetClosestNode (mainNetwork, coord1, playArea, vectors);
			if (nodeLink < 0) {
				DebugUtils.LogKim ("CLEANER: bugger, we can't generate enough routes to accommodate the desired number of spawn points!");
				break;
			}
			MapCoord coord2 = vectors.Nodes [nodeLink];
			// A route that would cross a coastline or an existing road is dropped, and the loop
			// tries again.
			if (DoesIntersectLine (coord1, coord2, vectors, MapWay.eAreaFlag.COASTLINE)) {
				continue;
			}
			if (DoesIntersectLine (coord1, coord2, vectors, MapWay.eAreaFlag.NONE)) {
				continue;
			}
			// The outer node is marked outside the play area, and the route is a generated
			// two-node way from it to the network node; the route is not added to
			// mainNetwork.links.
			vectors.Nodes [nextNodeId] = coord1;
			vectors.SetNodeInsidePlayArea (nextNodeId, false);
			MapWay newWay = new MapWay (nextWayId);
			newWay.m_isReal = false;
			newWay.nodes.Add (nextNodeId);
			newWay.Encapsulate (coord1);
			newWay.nodes.Add (nodeLink);
			newWay.Encapsulate (vectors.Nodes [nodeLink]);
			vectors.Ways [newWay.wayId] = newWay;
			nextNodeId++;
			nextWayId++;
			currentSpawnPoints++;
		}
		DebugUtils.LogKim ("CLEANER: network now has " + currentSpawnPoints + " valid supply routes");

		// Add a way from the centre to the nearest node to the centre of the network
		int link1 = -1;
		int link2 = -1;
		// Links the play-area centre to the main network unless the network already passes within
		// 0.0005 map units of it.
		MapCoord nearest = GetClosestPointOnNetwork (mainNetwork, centre, vectors, out link1, out link2);
		float distAway = (centre - nearest).magnitude;
		if (distAway > 0.0005f) {
			DebugUtils.LogKim ("CLEANER: closest node to centre = " + distAway + " - generating new way");
			int centreNode = -1;
			if (link1 >= 0 && link2 >= 0) {
				// Splits the closest segment at the nearest point when some way contains both of
				// its nodes; the next free node id then moves past the id used for the split.
				centreNode = AddNewWayNode (vectors, link1, link2, nearest, nextNodeId);
			}
			if (centreNode >= 0) {
				nextNodeId = centreNode + 1;
			}
			if (centreNode < 0) {
				// Without a split node, the centre connects to the closest eligible network node
				// instead.
				centreNode = GetClosestNode (mainNetwork, centre, playArea, vectors);
			}
			if (centreNode >= 0) {
				// The centre becomes a new node marked inside the play area, joined to the network
				// by a generated way.
				vectors.Nodes [nextNodeId] = centre;
				vectors.SetNodeInsidePlayArea (nextNodeId, true);
				MapWay newWay = new MapWay (nextWayId++);
				newWay.m_isReal = false;
				newWay.nodes.Add (centreNode);
				newWay.Encapsulate (vectors.Nodes [centreNode]);
				newWay.nodes.Add (nextNodeId++);
				newWay.Encapsulate (centre);
				vectors.Ways [newWay.wayId] = newWay;
			}
		}
	}

	/// <summary>
	/// Picks one of the four edges at random and returns a point delta beyond it, at a random
	/// position along that edge; latitude is MapCoord's first argument.
	/// </summary>
	static MapCoord GetRandomPointOnBounds (MapBounds bounds, float delta = 0.00001f)
	{
		int index = Random.Range (0, 4);
		if (index == 0) {
			// South
			return new MapCoord (bounds.MinCoord.Latitude - delta, Random.Range (bounds.MinCoord.Longitude, bounds.MaxCoord.Longitude));
		} else if (index == 1) {
			// North
			return new MapCoord (bounds.MaxCoord.Latitude + delta, Random.Range (bounds.MinCoord.Longitude, bounds.MaxCoord.Longitude));
		} else if (index == 2) {
			// West
			return new MapCoord (Random.Range (bounds.MinCoord.Latitude, bounds.MaxCoord.Latitude), bounds.MinCoord.Longitude - delta);
		} else {
			// East
			return new MapCoord (Random.Range (bounds.MinCoord.Latitude, bounds.MaxCoord.Latitude), bounds.MaxCoord.Longitude + delta);
		}
	}

	/// <summary>
	/// Returns the network node nearest to coord that lies within bounds. It skips any node already
	/// used by a generated (non-real) way, so each generated route or connector attaches to a
	/// different node. A node within 0.001 units is preferred; otherwise the nearest remaining node
	/// is returned, or −1 if none qualifies.
	/// </summary>
	static int GetClosestNode (Network network, MapCoord coord, MapBounds bounds, PoiVectors vectors)
	{
        int closestNode = -1;
		float minDist = float.MaxValue;
        int fallbackNode = -1;
        float minFallbackDist = float.MaxValue;

		List<int> networkNodes = network.GetNodeList ();
		foreach (int node in networkNodes) {
            bool isValidNode = true;
            // Every way is scanned for every node, so the cost is the node count times the total
            // number of way nodes.
            foreach (MapWay way in vectors.Ways.Values)
            {
                if (way.m_isReal)
                    continue;

                if (way.nodes.Contains(node))
                {
                    isValidNode = false;
                }
            }
            if (!isValidNode)
                continue;

            MapCoord nodeCoord = vectors.Nodes[node];
			if (bounds.Contains (nodeCoord)) {
                float dist = (nodeCoord - coord).magnitude;
				if (dist < minDist && dist < 0.001f) {
                    closestNode = node;
					minDist = dist;
				}else if( dist < minFallbackDist ){
                    fallbackNode = node;
                    minFallbackDist = dist;
                }
			}
		}

        return closestNode >= 0 ? closestNode : fallbackNode;
	}

	/// <summary>
	/// Returns true if the segment from coord1 to coord2 crosses any segment of a way with the
	/// given flag. A crossing at either end of the tested segment does not count, so a route that
	/// ends on a node of such a way is allowed.
	/// </summary>
	static bool DoesIntersectLine (MapCoord coord1, MapCoord coord2, PoiVectors vectors, MapWay.eAreaFlag type)
	{
		Vector2 intersection = Vector2.zero;
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag != type) {
				continue;
			}
			for (int i = 0; i < way.nodes.Count - 1; i++) {
				MapCoord otherCoord1 = vectors.Nodes [way.nodes [i]];
				MapCoord otherCoord2 = vectors.Nodes [way.nodes [i + 1]];
				if (MathUtils.Intersects (coord1, coord2, otherCoord1, otherCoord2, false, out intersection)) {
					// Unity's Vector2 equality tolerates tiny differences, so a crossing that is
					// only approximately at an end point is also ignored.
					if ((Vector2)coord1 != intersection && (Vector2)coord2 != intersection) {
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Adds one closed loop road of eight nodes around the centre of bounds, marks every node
	/// inside the play area, and always returns true. quarter is one eighth of the bounds' span and
	/// eighth is one sixteenth, so each node sits about an eighth of the span from the centre, on
	/// an axis or a diagonal, jittered by up to a sixteenth.
	/// </summary>
	static bool AddDummyNetwork (MapBounds bounds, PoiVectors vectors, int nextWayId, int nextNodeId)
	{
		// Seeding from nextWayId makes the jitter repeat for the same data.
		Random.seed = nextWayId;
		Vector2 centre = (Vector2)bounds.CentreCoord;
		Vector2 quarter = (bounds.MaxCoord - bounds.MinCoord) / 8;
		Vector2 eighth = quarter / 2;
		Vector2 w = new Vector2 (centre.x + Random.Range (-eighth.x, eighth.x), centre.y - quarter.y + Random.Range (-eighth.y, eighth.y));
		Vector2 x = new Vector2 (centre.x + Random.Range (-eighth.x, eighth.x), centre.y + quarter.y + Random.Range (-eighth.y, eighth.y));
		Vector2 y = new Vector2 (centre.x - quarter.x + Random.Range (-eighth.x, eighth.x), centre.y + Random.Range (-eighth.y, eighth.y));
		Vector2 z = new Vector2 (centre.x + quarter.x + Random.Range (-eighth.x, eighth.x), centre.y + Random.Range (-eighth.y, eighth.y));
		Vector2 xy = new Vector2 (centre.x - quarter.x + Random.Range (-eighth.x, eighth.x), centre.y - quarter.y + Random.Range (-eighth.y, eighth.y));
		Vector2 xz = new Vector2 (centre.x + quarter.x + Random.Range (-eighth.x, eighth.x), centre.y - quarter.y + Random.Range (-eighth.y, eighth.y));
		Vector2 yw = new Vector2 (centre.x - quarter.x + Random.Range (-eighth.x, eighth.x), centre.y + quarter.y + Random.Range (-eighth.y, eighth.y));
		Vector2 wz = new Vector2 (centre.x + quarter.x + Random.Range (-eighth.x, eighth.x), centre.y + quarter.y + Random.Range (-eighth.y, eighth.y));
		MapWay newWay = new MapWay (nextWayId);
		newWay.m_isReal = true;
		System.Action<Vector2> addPoint = delegate(Vector2 point) {
			vectors.Nodes [nextNodeId] = (MapCoord)point;
			vectors.SetNodeInsidePlayArea (nextNodeId, true);
			newWay.nodes.Add (nextNodeId++);
			newWay.Encapsulate ((MapCoord)point);
		};
		// By vector components, the points go round the centre in order: below, lower right,
		// right, upper right, above, upper left, left, lower left.
		addPoint.Invoke (w);
		addPoint.Invoke (xz);
		addPoint.Invoke (z);
		addPoint.Invoke (wz);
		addPoint.Invoke (x);
		addPoint.Invoke (yw);
		addPoint.Invoke (y);
		addPoint.Invoke (xy);
		// Re-adding the first of the eight ids closes the loop; the lambda advanced the captured
		// nextNodeId, so nextNodeId − 8 is that first id. The caller's own counter is not
		// advanced.
		newWay.nodes.Add (nextNodeId - 8);
		vectors.Ways [newWay.wayId] = newWay;
		return true;
	}

	/// <summary>
	/// Finds the point on the network's links nearest to coord, and returns it along with the two
	/// node ids of that link. With no links, it returns the zero coordinate and −1 for both ids.
	/// </summary>
	static MapCoord GetClosestPointOnNetwork (Network network, MapCoord coord, PoiVectors vectors, out int linkStart, out int linkEnd)
	{
		// Find closest segment
		float minDist = float.MaxValue;
		Vector2 argMin = Vector2.zero;
		linkStart = linkEnd = -1;
		foreach (Link link in network.links) {
			MapCoord coord1 = vectors.Nodes [link.node1];
			MapCoord coord2 = vectors.Nodes [link.node2];
			Vector2 closestCoord = MathUtils.GetClosestPointOnLineSegment (coord1, coord2, coord);
			float dist = (closestCoord - (Vector2)coord).sqrMagnitude;
			if (dist < minDist) {
				minDist = dist;
				argMin = closestCoord;
				linkStart = link.node1;
				linkEnd = link.node2;
			}
		}
		return (MapCoord)argMin;
	}

	/// <summary>
	/// Inserts a new node at point into the first way that contains both node ids, placing it at
	/// the larger of their two indices. It returns the new id, or −1 if no way has both. For nodes
	/// [5,9,12] and the link 9–12, the indices are 1 and 2, so the new node goes in at 2, giving
	/// [5,9,new,12].
	/// </summary>
	static int AddNewWayNode (PoiVectors vectors, int node1, int node2, MapCoord point, int nextNodeId)
	{
		// Find shared way
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.nodes.Contains (node1) && way.nodes.Contains (node2)) {
				vectors.Nodes [nextNodeId] = point;
				vectors.SetNodeInsidePlayArea (nextNodeId, true);
				int index = Mathf.Max (way.nodes.IndexOf (node1), way.nodes.IndexOf (node2));
				way.nodes.Insert (index, nextNodeId);
				return nextNodeId;
			}
		}
		return -1;
	}

	/// <summary>
	/// Trims ways of the given flag (coastline here) to a box of fixed latitude and longitude
	/// extents around the bounds' centre, dropping nodes whose segments lie wholly outside the box
	/// and do not cross it.
	/// </summary>
	static void ClipNonSurfaces (PoiVectors vectors, MapBounds bounds, MapWay.eAreaFlag areaFlag)
	{
		float latitudeExtent = 0.014400001f;
		float longitudeExtent = 0.022499999f;
		MapBounds largeBounds = new MapBounds (bounds.CentreCoord, latitudeExtent, longitudeExtent);
		// The four corners of the box; each Intersects test below checks a segment against one box
		// edge, which joins two corners sharing a latitude or a longitude.
		MapCoord minLat = new MapCoord (largeBounds.MaxCoord.Latitude, largeBounds.MinCoord.Longitude);
		MapCoord maxLat = largeBounds.MaxCoord;
		MapCoord minLong = new MapCoord (largeBounds.MinCoord.Latitude, largeBounds.MaxCoord.Longitude);
		MapCoord minMap = largeBounds.MinCoord;
		Vector2 intersection = Vector2.zero;
		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag != areaFlag) {
				continue;
			}
			bool wasInsideBounds = false;
			// Walks backwards so that RemoveAt(i) does not shift nodes still to be visited; node 0
			// is never removed.
			for (int i = way.nodes.Count - 1; i > 0; i--) {
				MapCoord coord1 = vectors.Nodes [way.nodes [i]];
				MapCoord coord2 = vectors.Nodes [way.nodes [i - 1]];
				if (largeBounds.Contains (coord1) || largeBounds.Contains (coord2)) {
					wasInsideBounds = true;
					continue;
				}
				if (MathUtils.Intersects (coord1, coord2, minLat, maxLat, false, out intersection)) {
					wasInsideBounds = true;
					continue;
				}
				if (MathUtils.Intersects (coord1, coord2, minLat, minMap, false, out intersection)) {
					wasInsideBounds = true;
					continue;
				}
				if (MathUtils.Intersects (coord1, coord2, minLong, maxLat, false, out intersection)) {
					wasInsideBounds = true;
					continue;
				}
				if (MathUtils.Intersects (coord1, coord2, minLong, minMap, false, out intersection)) {
					wasInsideBounds = true;
					continue;
				}
				// An outside segment that comes right after one touching the box keeps its node i,
				// which the touching segment shares, and clears the flag; the next outside segment
				// removes its node.
				if (!wasInsideBounds) {
					way.nodes.RemoveAt (i);
				} else {
					wasInsideBounds = false;
				}
			}
		}
	}

	/// <summary>
	/// Simplifies ways of the given flag (water here) outside the same fixed box by removing the
	/// middle nodes of triples that lie wholly outside it. If anything was removed, it then adds
	/// interpolated nodes along every segment.
	/// </summary>
	static void ClipSurface (PoiVectors vectors, MapBounds bounds, MapWay.eAreaFlag areaFlag)
	{
		float latitudeExtent = 0.014400001f;
		float longitudeExtent = 0.022499999f;
		MapBounds largeBounds = new MapBounds (bounds.CentreCoord, latitudeExtent, longitudeExtent);
		int nextNodeId = 0;
		foreach (int key in vectors.Nodes.Keys) {
			if (key >= nextNodeId) {
				nextNodeId = key + 1;
			}
		}
		MapCoord minLat = new MapCoord (largeBounds.MaxCoord.Latitude, largeBounds.MinCoord.Longitude);
		MapCoord maxLat = largeBounds.MaxCoord;
		MapCoord minLong = new MapCoord (largeBounds.MinCoord.Latitude, largeBounds.MaxCoord.Longitude);
		MapCoord minMap = largeBounds.MinCoord;
		Vector2 intersection = Vector2.zero;

		foreach (MapWay way in vectors.Ways.Values) {
			if (way.areaFlag != areaFlag) {
				continue;
			}
			int i = 0;
			int tempNodeCount = way.nodes.Count;
			int initialCount = tempNodeCount;
			// Stops when fewer than three nodes remain; after a removal i stays put, so the new
			// triple at the same start is tested.
			while (i < tempNodeCount && tempNodeCount > 2) {
				int i0 = i;
				int i1 = MathUtils.Wrap (i0 + 1, 0, tempNodeCount - 1);
				int i2 = MathUtils.Wrap (i0 + 2, 0, tempNodeCount - 1);
				MapCoord node1 = vectors.Nodes [way.nodes [i0]];
				MapCoord node2 = vectors.Nodes [way.nodes [i1]];
				MapCoord node3 = vectors.Nodes [way.nodes [i2]];
				// A middle node is removed only if all three nodes are outside the box, no box
				// corner is inside their triangle, and no edge of the triangle crosses a box edge,
				// so the triangle and the box do not overlap.
				if (!largeBounds.Contains (node1) && !largeBounds.Contains (node2) && !largeBounds.Contains (node3) &&
				    !MathUtils.InsideTriangle (node1, node2, node3, minLat) && !MathUtils.InsideTriangle (node1, node2, node3, maxLat) &&
				    !MathUtils.InsideTriangle (node1, node2, node3, minLong) && !MathUtils.InsideTriangle (node1, node2, node3, minMap) &&
				    !MathUtils.Intersects (node1, node2, minLat, maxLat, false, out intersection) && !MathUtils.Intersects (node1, node2, minLat, minMap, false, out intersection) &&
				    !MathUtils.Intersects (node1, node2, minLong, maxLat, false, out intersection) && !MathUtils.Intersects (node1, node2, minLong, minMap, false, out intersection) &&
				    !MathUtils.Intersects (node3, node2, minLat, maxLat, false, out intersection) && !MathUtils.Intersects (node3, node2, minLat, minMap, false, out intersection) &&
				    !MathUtils.Intersects (node3, node2, minLong, maxLat, false, out intersection) && !MathUtils.Intersects (node3, node2, minLong, minMap, false, out intersection) &&
				    !MathUtils.Intersects (node1, node3, minLat, maxLat, false, out intersection) && !MathUtils.Intersects (node1, node3, minLat, minMap, false, out intersection) &&
				    !MathUtils.Intersects (node1, node3, minLong, maxLat, false, out intersection) && !MathUtils.Intersects (node1, node3, minLong, minMap, false, out intersection)) {
					way.nodes.RemoveAt (i1);
					tempNodeCount--;
				} else {
					i++;
				}
			}
			// Densifies only ways that lost nodes in the loop above.
			if (tempNodeCount != initialCount) {
				i = 0;
				for (; i < tempNodeCount; i++) {
					int i0 = i;
					int i1 = MathUtils.Wrap (i0 + 1, 0, tempNodeCount - 1);
					MapCoord node1 = vectors.Nodes [way.nodes [i0]];
					MapCoord node2 = vectors.Nodes [way.nodes [i1]];
					// Pairs closer than 0.001 map units (0.000001 squared) get no new nodes.
					if ((node2 - node1).sqrMagnitude <= 0.000001f) {
						continue;
					}
					// New nodes go right after i, and both i and the count skip over them so they
					// are not densified again.
					int insertedNodes = InsertNewNodes (vectors, largeBounds, way, node1, node2, ref nextNodeId, i + 1);
					i += insertedNodes;
					tempNodeCount += insertedNodes;
				}
			}
		}
	}

	/// <summary>
	/// Inserts nodes along the segment from start to end at fractions 0.1, 0.2 and so on up to
	/// about 1, before insertBefore, and returns how many were added. The new nodes are added only
	/// to vectors.Nodes and the way; they are not marked inside or outside the play area.
	/// </summary>
	static int InsertNewNodes (PoiVectors vectors, MapBounds bounds, MapWay way, MapCoord start, MapCoord end, ref int nextNodeId, int insertBefore)
	{
		Vector2 node1 = (Vector2)start;
		Vector2 node2 = (Vector2)end;
		int insertedNodes = 0;
		for (float change = 0.1f; change < 1.1f; change += 0.1f) {
			Vector2 newPos = Vector2.Lerp (node1, node2, change);
			vectors.Nodes [nextNodeId] = (MapCoord)newPos;
			way.nodes.Insert (insertBefore++, nextNodeId++);
			insertedNodes++;
		}
		return insertedNodes;
	}

	#endregion

	#region Classes

	/// <summary>
	/// A group of road links that share nodes, built while roads are generated; length holds the
	/// part inside the play area, and main marks the network the others are joined to.
	/// </summary>
	private class Network
	{
		#region Variables

		public List<Link> links = new List<Link> ();
		public float length;
		public bool main = false;

		#endregion

		#region Public methods

		public Network ()
		{
		}

		/// <summary>
		/// Lists each node id of the links once, leaving out each link's own outside node; the
		/// Contains check makes this quadratic in the link count.
		/// </summary>
		public List<int> GetNodeList ()
		{
			List<int> nodes = new List<int> ();
			foreach (Link link in links) {
				if (link.node1 != link.outNode && !nodes.Contains (link.node1)) {
					nodes.Add (link.node1);
				}
				if (link.node2 != link.outNode && !nodes.Contains (link.node2)) {
					nodes.Add (link.node2);
				}
			}
			return nodes;
		}

		#endregion
	}

	/// <summary>
	/// One road segment between node1 and node2, as recorded by GenerateExtraRoads.
	/// </summary>
	private class Link
	{
		#region Variables

		public int node1 = -1;
		public int node2 = -1;
		/// <summary>
		/// Holds the id of whichever end lies outside the play area, or −1 when both ends are
		/// inside.
		/// </summary>
		public int outNode = -1;
		// Only valid when there is a relation to a segment not displayed in the play area

		#endregion

		#region Public methods

		public Link (int n1, int n2, int outsideNode)
		{
			node1 = n1;
			node2 = n2;
			outNode = outsideNode;
		}

		/// <summary>
		/// True when the two links share a node id, except that this link's own outNode never
		/// counts; the other link's outNode is not excluded, so a.ConnectsTo(b) and b.ConnectsTo(a)
		/// can differ.
		/// </summary>
		public bool ConnectsTo (Link link)
		{
			if (node1 == link.node1 && node1 != outNode) {
				return true;
			}
			if (node2 == link.node2 && node2 != outNode) {
				return true;
			}
			if (node1 == link.node2 && node1 != outNode) {
				return true;
			}
			if (node2 == link.node1 && node2 != outNode) {
				return true;
			}
			return false;
		}

		#endregion
	}

	#endregion
}
