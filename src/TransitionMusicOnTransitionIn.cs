/*
 * Fades the music to m_ID when a transition to this screen starts, using the configured fade-out
 * and fade-in times.
 */
using UnityEngine;

public class TransitionMusicOnTransitionIn : MonoBehaviour
{
    public string m_ID;

    public float m_fadeOutTime = 1f;

    public float m_fadeInTime = 1f;

    public TransitionMusicOnTransitionIn()
    {
    }

    private void OnTransitionToScreenStarted()
    {
        MusicManager.Instance().TransitionMusic(this.m_ID, this.m_fadeOutTime, this.m_fadeInTime);
    }

    private void Start()
    {
    }
}
