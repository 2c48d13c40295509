// Stand-in for uSequencer's USEventBase: the base of an event placed on a sequence's timeline.
using UnityEngine;

public abstract class USEventBase : MonoBehaviour
{
	public abstract void FireEvent();

	public abstract void ProcessEvent(float runningTime);
}
