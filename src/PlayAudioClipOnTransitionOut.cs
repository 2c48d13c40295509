/*
 * Plays a clip when a transition away from this screen starts, provided AudioManager2D exists.
 */
using UnityEngine;

public class PlayAudioClipOnTransitionOut : MonoBehaviour
{
    public string m_ID;

    public PlayAudioClipOnTransitionOut()
    {
    }

    private void OnTransitionAwayFromScreenStarted()
    {
        if (AudioManager2D.Instance() != null)
        {
            AudioManager2D.Instance().CreateSource(this.m_ID, null, false);
        }
    }
}
