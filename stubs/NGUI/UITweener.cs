// Stand-in for NGUI's UITweener: the base of the tweens; moves its factor from 0 to 1 over duration seconds of
// game time, applies each step, and turns itself off at the end.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float duration = 1f;

	float mFactor;

	protected void Update()
	{
		mFactor = duration > 0f ? Mathf.Clamp01(mFactor + Time.deltaTime / duration) : 1f;
		OnUpdate(mFactor, mFactor >= 1f);
		if (mFactor >= 1f)
			enabled = false;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	// The tween of type T on go, added if missing, restarted from its beginning.
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
			comp = go.AddComponent<T>();
		comp.mFactor = 0f;
		comp.duration = duration;
		comp.enabled = true;
		return comp;
	}

	// A tween of no length lands at its end at once.
	protected void FinishIfInstant()
	{
		if (duration <= 0f)
		{
			mFactor = 1f;
			OnUpdate(1f, true);
			enabled = false;
		}
	}
}
