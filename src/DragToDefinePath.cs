using UnityEngine;
using System.Collections;

public class DragToDefinePath : MonoBehaviour
{

    NavPoint manualPathStart;
    NavPoint currentManualNode;
    public bool startOnNavPoint = true;
    private bool drawingPath;
    public string m_cancelOrderText = "TEXT_Cancel_Order";
    private NavPoint temporaryPoint;

    public float m_minDistForPath = 25;

    private BatchLineRenderer m_pathRenderer;

    private Transform m_target;

    public float m_gizmoSize = 5;

    private void Start()
    {
        // just get this reference from the battle controller once, then we are safe from exec order weirdness
        m_pathRenderer = BattleController.Instance().dragPathRenderer;
        m_seeker = GetComponent<Seeker>();

        enabled = (TutorialController.Instance().IsPathDraggingEnabled());
    }

    private void OnEnable()
    {
        // Re-enabling is refused while the tutorial forbids path dragging.
        if (!TutorialController.Instance().IsPathDraggingEnabled())
        {
            enabled = false;
        }
    }

    private Seeker m_seeker;
    private bool m_pressed = false;
    private NavPointManager.Connection closestConnectionToTarget;

    private Vector3[] m_autoVectorPath;
    private Vector3[] m_vectorPath;
    private bool m_pathComplete;
    private NavPointManager.Connection m_closestConnection;
    private Vector3 m_groundPos;
    private Vector3 m_endpoint;
    private float m_range;

    private void OnPress(bool down)
    {
        if (Tweakables.Instance().m_disableManualUnitControl)
        {
            return;
        }

        if (!enabled)
        {
            return;
        }

        m_pressed = down;
        PathFinder pathfinder = GetComponent<PathFinder>();

        if (down)
        {
            manualPathStart = null;
            currentManualNode = null;
            drawingPath = false;
            m_target = null;

            if (pathfinder != null)
            {
                // The unit stays halted while the player draws. The matching RemoveHaltRequest on
                // release uses this same component as the key.
                pathfinder.AddHaltRequest(this);
            }

            CalculateManualPathStart();
        }
        else
        {
            if (m_pathRenderer != null)
            {
                m_pathRenderer.Clear();
            }
            if (pathfinder != null)
            {
                pathfinder.RemoveHaltRequest(this);
            }

            // Releases inside m_minDistForPath of the start, or taps that never became drags, send
            // no path. The start node is still deactivated and any temporary point is removed
            // either way.
            if ((m_groundPos - manualPathStart.transform.position).sqrMagnitude > (m_minDistForPath * m_minDistForPath) && drawingPath)
            {
                StartCoroutine(MakePathCallback());
            }

            ManualUnitOrderDisplay.Instance().HideOrder();
            manualPathStart.SetInactive();
            DestroyTemporaryPoint();
        }
    }

    IEnumerator MakePathCallback()
    {
        // The press-start node is not included, so the path begins at the first node after the
        // unit's own node.
        NavPoint startPoint = manualPathStart.nextInPath;
        
        // get the total number of points
        NavPoint routeTracer = startPoint;
        int count = 0;
        // The route is a linked list through nextInPath. The first pass only counts entries so the
        // array can be sized exactly, with one extra slot for the user's endpoint.
        while (routeTracer)
        {
            count++;
            routeTracer = routeTracer.nextInPath;
        }

        count++; // add with room for the endpoint

        m_vectorPath = new Vector3[count];

        // then get all the vectors
        routeTracer = startPoint;
        count = 0;
        while (routeTracer)
        {
            m_vectorPath[count] = routeTracer.transform.position;
            count++;
            routeTracer = routeTracer.nextInPath;
        }
        // add the user entered endpoint
        m_vectorPath[count] = m_endpoint;

        // If the endpoint falls exactly on the last node, the duplicate is removed. When count is
        // 0, the path is only the endpoint.
        if (count > 0 && m_vectorPath[count] == m_vectorPath[count-1])
        {
            System.Array.Resize<Vector3>(ref m_vectorPath, count);
        }


        // then we need to extend the path to the end of the manual path line, no matter where it is
        if (m_target)
        {
            // Auto pathing is only added when the endpoint is outside the unit's range of the
            // target. m_range comes from OnSetTankDefinition.
            if ((m_target.position - m_endpoint).sqrMagnitude > (m_range*m_range))
            {
                CachePointsOnGraph cachedPoints = m_target.GetComponent<CachePointsOnGraph>();
                Vector3 targetPos;
                if (cachedPoints)
                {
                    targetPos = cachedPoints.GetTargetPointOnRoad(m_endpoint, m_range);
                    yield return StartCoroutine(AppendAutoPathTo(targetPos));
                }
                else
                {
                    NavPointUtils.FindClosestNavConnection(m_target.position, NavPointManager.Instance().GetGoodConnections(), out closestConnectionToTarget);
                    targetPos = NavPointUtils.GetClosestPointOnConnection(m_target.position, closestConnectionToTarget);
                    yield return StartCoroutine(AppendAutoPathTo(targetPos));
                }
            }

            SendMessage("OnManualEnemy", m_target);
            BattleController.Instance().ManualTargetOrder();
        }
        else
        {
            // A location order whose closest road segment does not touch the last manual node is
            // extended along the roads. The endpoint is then moved to where that extension ends.
            if (currentManualNode != m_closestConnection.a && currentManualNode != m_closestConnection.b)
            {
                Vector3 targetPos = NavPointUtils.GetClosestPointOnConnection(m_groundPos, m_closestConnection);
                yield return StartCoroutine(AppendAutoPathTo(targetPos));

                m_endpoint = targetPos;
            }

            SendMessage("OnClearManualEnemy");

            BattleController.Instance().ManualLocationOrder();
        }

        // send the path to the behavior
        SendMessage("OnManualPath", m_vectorPath);

        // This runs after any auto extension, so the confirmed endpoint is the final one.
        ManualPathTargetUi.Instance().PathConfirmed(m_target, m_endpoint);

        // fading the line out
        if (m_pathRenderer != null)
        {
            // add line from the tank to the first point
            m_pathRenderer.AddLine(transform.position, m_vectorPath[0], Color.green);
            // and from the new point till the end
            for (int i = 1; i < m_vectorPath.Length; i++)
            {
                m_pathRenderer.AddLine(m_vectorPath[i - 1], m_vectorPath[i], Color.green);
            }
        }

        // The green confirmed path stays visible for one second before it is cleared.
        yield return new WaitForSeconds(1.0f);

        if (m_pathRenderer != null)
        {
            m_pathRenderer.Clear();
        }
    }

    IEnumerator AppendAutoPathTo(Vector3 targetPos)
    {
        // This flag is reset before each request so a stale true value cannot end the wait loop
        // early. The seeker result is read only after OnPathComplete has set it.
        m_pathComplete = false;
        var p = m_seeker.StartPath(m_endpoint, targetPos, OnPathComplete);
        while (!m_pathComplete)
        {
            yield return 0;
        }

        m_autoVectorPath = p.vectorPath;

        // check for doubling back at the start of this vectorPath
        if (m_autoVectorPath.Length >= 3 && Vector3.Angle(m_autoVectorPath[1] - m_autoVectorPath[0], m_autoVectorPath[2] - m_autoVectorPath[1]) > 179f)
        {
            System.Array.Copy(m_autoVectorPath, 2, m_autoVectorPath, 1, m_autoVectorPath.Length - 2);
            System.Array.Resize<Vector3>(ref m_autoVectorPath, m_autoVectorPath.Length - 1);
        }

        // also the endpoint
        int lastIndex = m_autoVectorPath.Length - 1;
        // The same check at the far end. The second-to-last point is overwritten with the final
        // one, so the exact target position is kept.
        if (m_autoVectorPath.Length >= 3 && Vector3.Angle(m_autoVectorPath[lastIndex-1] - m_autoVectorPath[lastIndex-2], m_autoVectorPath[lastIndex] - m_autoVectorPath[lastIndex-1]) > 179f)
        {
            m_autoVectorPath[lastIndex-1] = m_autoVectorPath[lastIndex];
            System.Array.Resize<Vector3>(ref m_autoVectorPath, m_autoVectorPath.Length - 1);
        }

        if (m_autoVectorPath.Length >= 2)
        {
            // The threshold is about 0.001 units squared. It drops a first point that coincides
            // with the second, so no zero-length segment is joined.
            if ((m_autoVectorPath[0] - m_autoVectorPath[1]).sqrMagnitude < 0.0000010000001f)
            {
                System.Array.Copy(m_autoVectorPath, 1, m_autoVectorPath, 0, m_autoVectorPath.Length - 1);
                System.Array.Resize<Vector3>(ref m_autoVectorPath, m_autoVectorPath.Length - 1);
            }
        }


        // combine the two paths!
        int count = m_vectorPath.Length - 1;
        int manualPathNodes = m_vectorPath.Length;
        int autoPathNodes = m_autoVectorPath.Length - 1;
        // The length is the manual count plus the auto count minus one. With 4 manual points and a
        // 5-point auto path, the result holds 8.
        System.Array.Resize<Vector3>(ref m_vectorPath, manualPathNodes + autoPathNodes);
        for (int i = 0; i < autoPathNodes; i++)
        {
            m_vectorPath[manualPathNodes + i] = m_autoVectorPath[i+1];
        }

        // check for doubles in the full path
        int doubleBackNodes = 0;
        while (true)
        {
            // Walks outwards from the join index (the last manual point) in matching steps. Each
            // step counts one more pair of segments that retrace each other, so a route that runs
            // out and straight back is folded away.
            int beforeEndpoint = count - (1 + doubleBackNodes);
            int afterEndpoint = count + (1 + doubleBackNodes);
            // The bounds checks end the walk at either end of the array. An angle over 179 degrees
            // means the segment leaving the join is the reverse of the matching segment coming
            // into it.
            if (beforeEndpoint >= 0 && afterEndpoint < m_vectorPath.Length && Vector3.Angle(m_vectorPath[beforeEndpoint + 1] - m_vectorPath[beforeEndpoint], m_vectorPath[afterEndpoint] - m_vectorPath[afterEndpoint - 1]) > 179f)
            {
                doubleBackNodes++;
            }
            else
            {
                break;
            }
        }

        if (doubleBackNodes > 0)
        {
            int shiftAmount = doubleBackNodes * 2;

            // Removes the mirrored run around the join. With doubleBackNodes = 2 and count = 5,
            // entries 7 onward move down to index 3, so indices 3..6 are dropped and the array
            // shrinks by 4.
            System.Array.Copy(m_vectorPath, count + doubleBackNodes, m_vectorPath, count - doubleBackNodes, m_vectorPath.Length - (count + doubleBackNodes));
            System.Array.Resize<Vector3>(ref m_vectorPath, m_vectorPath.Length - shiftAmount);
        }

        // also check first two nodes to see that we aren't doubling back there
        if (m_vectorPath.Length >= 3 && Vector3.Angle(m_vectorPath[0] - transform.position, m_vectorPath[1] - m_vectorPath[0]) > 179f)
        {
            System.Array.Copy(m_vectorPath, 1, m_vectorPath, 0, m_vectorPath.Length - 1);
            System.Array.Resize<Vector3>(ref m_vectorPath, m_vectorPath.Length - 1);
        }
    }

    void OnPathComplete(Pathfinding.Path p)
    {
        m_pathComplete = true;
    }

    private void OnClick()
    {
        if (!enabled)
        {
            return;
        }

        SendMessage("OnClearManualEnemy");
    }

    void CalculateManualPathStart()
    {
        // new approach to find teh end of the line - ignore vertical distance, find the closest line in 2D, and then select the closest navpoint to the end of that line
        if (!startOnNavPoint)
        {
            NavPointManager.Connection closestConnection;
            NavPointUtils.FindClosestNavConnection(transform.position, NavPointManager.Instance().GetGoodConnections(), out closestConnection);

            Vector3 navPointPos = NavPointUtils.GetClosestPointOnConnection(transform.position, closestConnection);
            // If the projection lands exactly on an end node, that node is used as is. Otherwise
            // the road is split by a temporary node placed between a and b.
            if (navPointPos == closestConnection.a.transform.position)
            {
                manualPathStart = closestConnection.a;
            }
            else if (navPointPos == closestConnection.b.transform.position)
            {
                manualPathStart = closestConnection.b;
            }
            else
            {
                // create temporary navpoint here
                temporaryPoint = Object.Instantiate(closestConnection.a, navPointPos, Quaternion.identity) as NavPoint;
                temporaryPoint.connections = new NavPoint[0];
                string streetName = closestConnection.a.GetStreetName(closestConnection.b);

                // The temporary node is linked to both ends before the direct a-b link is removed,
                // so the road stays connected. DestroyTemporaryPoint reverses these steps.
                NavPointManager.Instance().Connect(closestConnection.a, temporaryPoint, streetName);
                NavPointManager.Instance().Connect(closestConnection.b, temporaryPoint, streetName);
                NavPointManager.Instance().Disconnect(closestConnection.a, closestConnection.b);

                manualPathStart = temporaryPoint;
            }

            manualPathStart.SetEndOfPath();
            currentManualNode = manualPathStart;
        }
        else
        {
            NavPoint[] navPoints = NavPointManager.Instance().GetPoints();

            NavPoint closestNavPoint;
            NavPointUtils.FindClosestNavPoint(transform.position, navPoints, out closestNavPoint);

            manualPathStart = closestNavPoint;
            manualPathStart.SetEndOfPath();
            currentManualNode = closestNavPoint;
        }
    }
    
    private void OnDrag(Vector2 delta)
    {
        if (Tweakables.Instance().m_disableManualUnitControl)
        {
            return;
        }

        if (!enabled)
        {
            return;
        }

        bool moveDistSucceed = FEScreenManagerInput.Instance().CancelClicksIfMovedTooFar();
        if (!drawingPath && moveDistSucceed)
        {
            drawingPath = true;
        }

        // endpoint is exit off streetnames, to nav points off streetnames exits, to points on streetnames
        // use only horizontal coords with a ground plane
        Vector3 pointerScreenPos = FEScreenManagerInput.Instance().GetActionPosition();

        // The ground plane passes through the world origin along the unit's up axis. It is used to
        // get a flat drag position that ignores height.
        Plane groundPlane = new Plane(transform.up, Vector3.zero);
        Ray flatRay = Camera.main.ScreenPointToRay(pointerScreenPos);

        RaycastHit hit;
        int layerMask = 1 << LayerMask.NameToLayer("ScalableCollision");

        bool foundTarget = Physics.Raycast(flatRay, out hit, Mathf.Infinity, layerMask);
        if (foundTarget)
        {
            // The collider sits on a child object, so the parent is treated as the target.
            // Attacker-team objects and mines cannot become attack targets.
            Transform tempTarget = hit.collider.transform.parent;
            if (tempTarget.GetComponent<TeamObject>().m_isAttacker)
            {
                tempTarget = null;
            }
            else if (tempTarget.GetComponent<BattleTarget>().m_type == BattleTarget.Type.Mine)
            {
                tempTarget = null;
            }

            m_target = tempTarget;
        }
        else
        {
            m_target = null;
        }

        float distance;
        groundPlane.Raycast(flatRay, out distance);

        m_groundPos = flatRay.GetPoint(distance);

        // find closest connection
        NavPointManager.Connection closestConnection;

        NavPointUtils.FindClosestNavConnection(m_groundPos, NavPointManager.Instance().GetGoodConnections(), out closestConnection);

        // do the logic to pathfind a manual path

        m_closestConnection = closestConnection;
        // When both ends of the nearest road are already on the route, the route is cut at
        // whichever of them comes earlier. Later nodes are dropped so the drag can redraw from
        // there.
        if (closestConnection.a.IsLocked() && closestConnection.b.IsLocked())
        {
            // they are locked then we are just going to rewrite one out of current manual path
            if (closestConnection.a.nextInPath == closestConnection.b)
            {
                closestConnection.a.BreakPath();
                currentManualNode = closestConnection.a;
            }
            else if (closestConnection.b.nextInPath == closestConnection.a)
            {
                closestConnection.b.BreakPath();
                currentManualNode = closestConnection.b;
            }
            else
            {
                // Neither node links directly to the other, so the code walks forward from a. If b
                // is never reached, b is the earlier of the two.
                NavPoint routeTracer = closestConnection.a.nextInPath;
                while (routeTracer != null && routeTracer != closestConnection.b)
                {
                    routeTracer = routeTracer.nextInPath;
                }

                if (routeTracer == null)
                {
                    // point b was not found on the route at all
                    closestConnection.b.BreakPath();
                    currentManualNode = closestConnection.b;
                }
                else
                {
                    // point b was later on the route, so we exclude the other side
                    closestConnection.a.BreakPath();
                    currentManualNode = closestConnection.a;
                }
            }
        }
        else if (closestConnection.a.IsLocked())
        {
            // this second check is important when we've broken off a node but still have the 2 locked nodes as the closest connection
            Vector3 closestPointOnClosestConnection = NavPointUtils.GetClosestPointOnConnection(m_groundPos, closestConnection);
            // A single locked end only truncates the route when the pointer projects exactly onto
            // that node.
            if (closestPointOnClosestConnection == closestConnection.a.transform.position)
            {
                closestConnection.a.BreakPath();
                currentManualNode = closestConnection.a;
            }
        }
        else if (closestConnection.b.IsLocked())
        {
            // this second check is important when we've broken off a node but still have the 2 locked nodes as the closest connection
            Vector3 closestPointOnClosestConnection = NavPointUtils.GetClosestPointOnConnection(m_groundPos, closestConnection);
            if (closestPointOnClosestConnection == closestConnection.b.transform.position)
            {
                closestConnection.b.BreakPath();
                currentManualNode = closestConnection.b;
            }
        }

        // The pointer has left the roads next to the route head. Compare the pointer's flat
        // direction from the head with each road leaving the head, and step along the closest
        // match.
        if (closestConnection.a != currentManualNode && closestConnection.b != currentManualNode)
        {
            // we aren't anywhere near the route that we have currently path, route to this one instead now that we know we need to
            Vector3 diff = m_groundPos - currentManualNode.transform.position;
            float velocityAngle = Mathf.Atan2(diff.z, diff.x) * Mathf.Rad2Deg;

            // we need to add a more agressive angle criteria to moving back down the line - it was jerky as we were moving between two points
            // find closest match to this angle,
            NavPoint bestNextPoint = null;
            float bestAngleDiff = Mathf.Infinity;
            foreach (NavPoint connectionTest in currentManualNode.connections)
            {
                Vector3 diffToPoint = connectionTest.transform.position - currentManualNode.transform.position;
                float pointAngle = Mathf.Atan2(diffToPoint.z, diffToPoint.x) * Mathf.Rad2Deg;

                float angleDiff = Mathf.Abs(Mathf.DeltaAngle(velocityAngle, pointAngle));
                if (angleDiff < bestAngleDiff)
                {
                    bestAngleDiff = angleDiff;
                    bestNextPoint = connectionTest;
                }
            }

            // now a final sanity check that if its closer to the current node than the point its going to, just stay with the current node (as its between two routes!)
            float dist_to_current = (currentManualNode.transform.position - m_groundPos).sqrMagnitude;
            float dist_to_best_next = (bestNextPoint.transform.position - m_groundPos).sqrMagnitude;
            // The code stays on the head when the pointer is nearer to it than to the chosen
            // neighbour. This stops the head from flickering between two roads.
            if (dist_to_current < dist_to_best_next)
            {
                bestNextPoint = currentManualNode;
            }

            // now if we have a valid new point
            if (bestNextPoint != currentManualNode && bestNextPoint.IsConnectedTo(currentManualNode))
            {
                // A neighbour with no next node is new, so it is appended. Otherwise it is already
                // on the route, and the route is cut back to it.
                if (!bestNextPoint.nextInPath)
                {
                    // will trigger a new direction on the path
                    currentManualNode.PathTo(bestNextPoint);
                }
                else
                {
                    // see route back to our new head
                    bestNextPoint.BreakPath();
                }

                currentManualNode = bestNextPoint;
            }
        }
        
        // After stepping, the pointer may still be off the head's roads. The endpoint is then the
        // nearest projection onto any road at the head.
        if (closestConnection.a != currentManualNode && closestConnection.b != currentManualNode)
        {
            // we have reverted to following the route back, (the mouse is closer to one of our connections now since we've stopped following indefinitely)
            // then we need to pick the ground point to the closest connection to track in from
            NavPoint bestConnection = null;
            float bestSqrDist = float.MaxValue;
            foreach (NavPoint connectionTest in currentManualNode.connections)
            {
                Vector3 intoPoint = NavPointUtils.GetClosestPointOnConnection(m_groundPos, new NavPointManager.Connection(currentManualNode, connectionTest));
                float sqrMag = (intoPoint - m_groundPos).sqrMagnitude;
                if (sqrMag < bestSqrDist)
                {
                    bestSqrDist = sqrMag;
                    m_endpoint = intoPoint;
                    bestConnection = connectionTest;
                }
            }

            // if we chose to go back the way we came, we need to undo that
            if (bestConnection.nextInPath == currentManualNode)
            {
                currentManualNode = bestConnection;
                bestConnection.BreakPath();
            }
        }
        else
        {
            // else we are along one of the connections of the current manual node and we can the closest distance to the connection from there regardless
            m_endpoint = NavPointUtils.GetClosestPointOnConnection(m_groundPos, closestConnection);

            // The head moved past the pointer. The route is cut back one node to the previous node
            // so the line does not overshoot.
            if (closestConnection.a == currentManualNode && closestConnection.b.nextInPath == currentManualNode)
            {
                // we have overshot, push back along the line
                currentManualNode = closestConnection.b;
                closestConnection.b.BreakPath();
            }
            else if (closestConnection.b == currentManualNode && closestConnection.a.nextInPath == currentManualNode)
            {
                // we have overshot the other way, so clear the rest of the route
                currentManualNode = closestConnection.a;
                closestConnection.a.BreakPath();
            }
        }

        if (drawingPath)
        {
            // Below this distance the drag shows the cancel text instead of an order. This uses
            // the same threshold as the release check.
            bool goodDistFromStart = (m_groundPos - manualPathStart.transform.position).sqrMagnitude > (m_minDistForPath * m_minDistForPath);

            if (goodDistFromStart)
            {
                if (m_pathRenderer != null)
                {
                    m_pathRenderer.Clear();
                    // draw the manual path
                    for (NavPoint tracer = manualPathStart; tracer != null; tracer = tracer.nextInPath)
                    {
                        NavPoint next = tracer.nextInPath;
                        if (next != null)
                        {
                            m_pathRenderer.AddLine(tracer.transform.position, next.transform.position, Color.red);
                        }
                        else
                        {
                            // when we are out of points we draw the line to the endpoint instead of forever out into space
                            m_pathRenderer.AddLine(tracer.transform.position, m_endpoint, Color.red);
                        }
                    }
                }

                if (m_target == null)
                {
                    string streetName = closestConnection.a.GetStreetName(closestConnection.b);

                    // A road with no street name is labelled as a public footpath.
                    if (streetName == "") { streetName = Localization.Get("TEXT_Public_Footpath"); }

                    ManualUnitOrderDisplay.Instance().ShowMoveOrder(Localization.Get("TEXT_Move_To_X", streetName));
                }
                else
                {
                    string targetName = m_target.GetComponent<BattleTarget>().m_niceName;
                    ManualUnitOrderDisplay.Instance().ShowAttackOrder(Localization.Get("TEXT_Attack_X", targetName));
                }

                ManualPathTargetUi.Instance().HighlightTarget(m_target);
            }
            else
            {
                if (m_pathRenderer != null)
                {
                    m_pathRenderer.Clear();
                }

                ManualUnitOrderDisplay.Instance().ShowMoveOrder(Localization.Get(m_cancelOrderText));
                ManualPathTargetUi.Instance().HighlightTarget(null);
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        // draw debug colours for the points we choose as pathfinding nodes
        if (closestConnectionToTarget != null && closestConnectionToTarget.a != null && closestConnectionToTarget.b != null)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(closestConnectionToTarget.a.transform.position, m_gizmoSize);
            Gizmos.color = Color.blue;
            Gizmos.DrawSphere(closestConnectionToTarget.b.transform.position, m_gizmoSize);
        }
    }

    private void OnBattleEnd()
    {
        Disable();
    }

    private void OnDestroyInBattle()
    {
        Disable();
    }

    void Disable()
    {
        // Route highlights and order UI only exist during a press. The temporary point is
        // destroyed regardless.
        if (m_pressed)
        {
            // clear the path line
            if (m_pathRenderer != null)
            {
                m_pathRenderer.Clear();
            }

            // and turn off any existing highlights
            manualPathStart.SetInactive();
            ManualPathTargetUi.Instance().HighlightTarget(null);
            ManualUnitOrderDisplay.Instance().HideOrder();
        }

        DestroyTemporaryPoint();

        enabled = false;
    }

    void DestroyTemporaryPoint()
    {
        if (temporaryPoint)
        {
            // The road is only rejoined when the temporary node still has exactly its two links.
            // Both Disconnect calls use index 0 because each one is expected to shrink the
            // connections array.
            if (temporaryPoint.connections.Length == 2)
            {
                string streetName = temporaryPoint.GetStreetName(temporaryPoint.connections[0]);
                NavPointManager.Instance().Connect(temporaryPoint.connections[0], temporaryPoint.connections[1], streetName);
                NavPointManager.Instance().Disconnect(temporaryPoint, temporaryPoint.connections[0]);
                NavPointManager.Instance().Disconnect(temporaryPoint, temporaryPoint.connections[0]);
            }
            Object.Destroy(temporaryPoint.gameObject);
            temporaryPoint = null;
        }
    }

    public void OnSetTankDefinition(TankDefinition tankDef)
    {
        m_range = tankDef.m_range;
    }
}
