/*
 * Wraps the PathToObject on the same object so that halt requests, path calculation, manual paths
 * and speed changes all pass through one place that checks the replay mode. Outside playback each
 * command is forwarded to PathToObject. In record mode it is also logged as a named event carrying
 * the unit's uid, the elapsed battle time and the arguments. During playback none of these calls
 * changes PathToObject. Queries read straight from PathToObject, so Awake must have cached it and
 * the transform before any other method is used.
 */
using UnityEngine;
using System.Collections.Generic;

public class PathFinder : MonoBehaviour {
    private PathToObject m_path;
    private Transform m_transform;
    /// <summary>
    /// Every reason passed in is kept here in all replay modes, before any uid check.
    /// </summary>
    private List<MonoBehaviour> m_haltRequests = new List<MonoBehaviour>();

    private void Awake() {
        m_transform = base.transform;
        this.m_path = base.gameObject.GetComponent<PathToObject>();
    }

    public void AddHaltRequest(MonoBehaviour reason) {
        this.m_haltRequests.Add(reason);
        // A negative uid ends the call after the local list update, so that reason is neither
        // forwarded nor recorded.
        int reasonUid = ReplayUtils.TargetToUid(reason.transform);

        if (reasonUid < 0) {
            return;
        }

        // These two checks are separate rather than if/else: in record mode the request is both
        // applied and logged, and in playback it is neither.
        if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK) {
            this.m_path.DoAddHaltRequest(reasonUid);
        }

        if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD) {
            List<object> dataList = new List<object>();
            dataList.Add(UnitsContainer.Instance().GetUid(base.gameObject));
            dataList.Add(reasonUid);
            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(),
                null,
                "AddHaltRequest", dataList);
        }
    }

    public void RemoveHaltRequest(MonoBehaviour reason) {
        this.m_haltRequests.Remove(reason);
        int reasonUid = ReplayUtils.TargetToUid(reason.transform);

        // Reasons without a valid uid are dropped from the list but neither forwarded nor
        // recorded, matching AddHaltRequest.
        if (reasonUid < 0) {
            return;
        }

        if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK) {
            this.m_path.DoRemoveHaltRequest(reasonUid);
        }

        if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD) {
            List<object> dataList = new List<object>();
            dataList.Add(UnitsContainer.Instance().GetUid(base.gameObject));
            dataList.Add(reasonUid);
            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(),
                null,
                "RemoveHaltRequest", dataList);
        }
    }

    /*| Route Planning Stuff |*/
    public void CalcPath(Transform target, Vector3 staticTarget) {

        if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK) {
            this.m_path.target = target;

            // The static target is written only when there is no transform target, so passing a
            // transform leaves the previous static target in PathToObject unchanged.
            if (target == null) {
                this.m_path.staticTarget = staticTarget;
            }

            this.m_path.DoCalcPath();
        }

        if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD) {
            List<object> dataList = new List<object>();
            dataList.Add(UnitsContainer.Instance().GetUid(base.gameObject));
            dataList.Add(staticTarget);

            // The event always holds the unit uid and the static target. The target's uid and
            // current position are added only when a target exists, so the list has either two or
            // four entries.
            if (target != null) {
                dataList.Add(ReplayUtils.TargetToUid(target));
                dataList.Add(target.position); //used for sanity check 
            }

            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(),
                null, "SetTarget", dataList);
        }
    }

    public void ManualPath(Vector3[] manualPath) {
        if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK) {
            this.m_path.DoManualPath(manualPath);
        }

        if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD) {
            List<object> dataList = new List<object>();
            dataList.Add(UnitsContainer.Instance().GetUid(base.gameObject));
            // The unit's position and yaw at the time of the call are stored with the waypoints.
            dataList.Add(this.m_transform.position);
            dataList.Add(this.m_transform.localEulerAngles.y);
            dataList.Add(manualPath);

            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(),
                null, "ManualPath", dataList);
        }
    }

    /*| Movement Stuff |*/
    public void SetSpeed(float speed) {
        if (ReplayManager.Instance().Mode != ReplayManager.eMode.PLAYBACK) {
            // In playback the speed is left alone, so GetSpeed keeps returning the value
            // PathToObject already had.
            this.m_path.speed = speed;
        }

        if (ReplayManager.Instance().Mode == ReplayManager.eMode.RECORD) {
            List<object> dataList = new List<object>();
            dataList.Add(UnitsContainer.Instance().GetUid(base.gameObject));
            dataList.Add(speed);

            ReplayManager.Instance().RecordEvent(BattleController.Instance().GetTimeElapsed(),
                null, "SetSpeed", dataList);
        }
    }

    public float GetSpeed() {
        return m_path.speed;
    }

    /*| Queries |*/
    public Vector3 GetNextWaypoint() {
        return this.m_path.GetNextWaypoint();
    }

    /// <summary>
    /// The result is not normalised: its length is the distance to the next waypoint, and it
    /// includes any height difference.
    /// </summary>
    public Vector3 GetIntendedDirection() {
        return this.GetNextWaypoint() - this.m_transform.position;
    }

    public bool IsHalted() {
        return m_path.IsHalted();
    }

    public bool HasMovedThisFrame() {
        return m_path.HasMovedThisFrame();
    }

    public bool ReachedTarget() {
        return m_path.ReachedTarget();
    }

    public float GetTurnDeltaThisFrame() {
        return m_path.GetTurnDeltaThisFrame();
    }

    public Transform GetTarget() {
        return m_path.target;
    }

    public float GetTurnSpeedDegrees() {
        return m_path.m_turnSpeedDegrees;
    }
}
