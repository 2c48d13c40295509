/*
 * Plays a clip through AudioManager2D each time this object is enabled, picking it at random when
 * m_randomClipIDs is non-empty.
 */
using System;
using UnityEngine;

public class PlayAudioClipOnEnable : MonoBehaviour
{
    public string m_ID;

    public string[] m_randomClipIDs;

    public bool m_playOnAwake;

    public Transform m_source;

    private bool m_hasEnabled;

    public PlayAudioClipOnEnable()
    {
    }

    private void OnEnable()
    {
        // Unless m_playOnAwake is set, the first enable only sets the flag, so sound starts from
        // the second enable on.
        if (!this.m_playOnAwake && !this.m_hasEnabled)
        {
            this.m_hasEnabled = true;
        }
        else
        {
            this.m_hasEnabled = true;
            if (AudioManager2D.Instance() != null)
            {
                if (this.m_randomClipIDs.Length > 0)
                {
                    this.m_ID = this.m_randomClipIDs[UnityEngine.Random.Range(0, this.m_randomClipIDs.Length)];
                }
                AudioManager2D.Instance().CreateSource(this.m_ID, this.m_source, false);
            }
        }
    }
}
