/*
 * Plays the clip through AudioManager2D when a press on this object is released.
 */
using UnityEngine;

public class PlayAudioClipOnRelease : MonoBehaviour
{
    public string m_ID;

    public PlayAudioClipOnRelease()
    {
    }

    private void OnPress(bool down)
    {
        if (!down)
        {
            AudioManager2D.Instance().CreateSource(this.m_ID, null, false);
        }
    }
}
