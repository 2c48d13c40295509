/*
 * Plays a clip when a transition to this screen starts, if AudioManager2D exists; Start asserts
 * that the clip ID is valid, so bad IDs show up early.
 */
using UnityEngine;

public class PlayAudioClipOnTransitionIn : MonoBehaviour
{
    public string m_ID;

    public PlayAudioClipOnTransitionIn()
    {
    }

    private void OnTransitionToScreenStarted()
    {
        if (AudioManager2D.Instance() != null)
        {
            AudioManager2D.Instance().CreateSource(this.m_ID, null, false);
        }
    }

    private void Start()
    {
        Assert.Test(AudioManager2D.Instance().IsClipValid(this.m_ID), string.Concat("Couldn't find clip ", this.m_ID), base.gameObject);
    }
}
