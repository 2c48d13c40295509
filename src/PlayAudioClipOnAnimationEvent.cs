/*
 * Plays a clip at m_source when an animation event with a listed ID fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayAudioClipOnAnimationEvent : MonoBehaviour
{
    public List<string> m_eventIDs;

    public string m_ID;

    public string[] m_randomClipIDs;

    public Transform m_source;

    public PlayAudioClipOnAnimationEvent()
    {
    }

    private void OnAnimationEvent(string eventID)
    {
        if (this.m_randomClipIDs.Length > 0)
        {
            // The random pick runs on every event, even unlisted ones, and overwrites m_ID, so the
            // last pick stays.
            this.m_ID = this.m_randomClipIDs[UnityEngine.Random.Range(0, this.m_randomClipIDs.Length)];
        }
        if (this.m_eventIDs.Contains(eventID))
        {
            AudioManager2D.Instance().CreateSource(this.m_ID, this.m_source, false);
        }
    }
}
