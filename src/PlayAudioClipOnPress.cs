/*
 * Plays the clip at m_source when this object is pressed down; releases are ignored.
 */
using UnityEngine;

public class PlayAudioClipOnPress : MonoBehaviour
{
    public string m_ID;

    public Transform m_source;

    public PlayAudioClipOnPress()
    {
    }

    private void OnPress(bool down)
    {
        if (down)
        {
            AudioManager2D.Instance().CreateSource(this.m_ID, this.m_source, false);
        }
    }
}
