using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/** Component to play a looped audio clip contingent on an animation playing on the GameObject's Animation component. Game objects that need to fade in and out audio should use this component
*/
public class LoopAudioClipWhileAnimationPlaying : MonoBehaviour
{
	public string[] m_clipIDs;
	public Transform m_source;
	int m_proxyID = -1;
	int m_playingClipIndex = -1;

	private void OnDisable()
	{
		StopAudio();
	}

	/** This method is expected to be called by the event system. Thus, the unfortunate artist interface can call this method by specifying the index of the clip that needs to be played.
	*/
	public void StartAudio(int clipIndex)
	{
		// Asking again for the clip that is already looping does nothing, so repeated events don't
		// restart it.
		if(m_proxyID != -1)
		{
			if(m_playingClipIndex == clipIndex)
			{
				return;
			}
		}

		// Also ends the previous WatchAnimation before a new one is started.
		StopAudio();
		m_proxyID = AudioManager2D.Instance().CreateSource(m_clipIDs[clipIndex], m_source, true);

		if (m_proxyID != -1)
		{
			m_playingClipIndex = clipIndex;
			// Watching begins only when a proxy was granted; on -1 both indices stay at -1.
			StartCoroutine(WatchAnimation());
		}
	}

	/** This method is typically called by the event system when specifying the target component of an event. Normally, artists should have no interest is stopping the playback, since that should happen automatically.
*/
	public void StopAudio()
	{
		if (m_proxyID != -1 && AudioManager2D.Instance() != null)
		{
			AudioManager2D.Instance().RemoveSource(m_proxyID);
		}

		m_proxyID = -1;
		m_playingClipIndex = -1;
		// Stops every coroutine on this component, including WatchAnimation when it is the caller.
		StopAllCoroutines();
	}

	/** Coroutine to automatically stop playback when the clip finishes.
*/
	IEnumerator WatchAnimation()
	{
		Animation anim = animation;
		// Polled once per frame; the audio stops on the first frame no animation on this object is
		// playing.
		while (anim.isPlaying)
		{
			yield return 0;
		}

		StopAudio();

	}
}
