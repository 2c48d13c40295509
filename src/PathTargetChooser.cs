/*
 * Base for components that supply path targets: subclasses implement ProvideTarget, while target
 * loss and path rejection default to false.
 */
using UnityEngine;
using Pathfinding;
public abstract class PathTargetChooser : MonoBehaviour {
    public int priority;
    protected PathFinder pathfinder;

    protected virtual void Awake() {
        this.pathfinder = base.GetComponent<PathFinder>();
        // Replaces any inspector value with this component's index among the object's choosers,
        // starting at 0.
        this.priority = System.Array.IndexOf(base.GetComponents<PathTargetChooser>(), this);
    }

    public virtual bool TargetLost() {
        return false;
    }

    public abstract bool ProvideTarget();

    public virtual bool IsPathUnsuitable(Path p) {
        return false;
    }
}
