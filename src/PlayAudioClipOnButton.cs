/*
 * Plays one clip when this object is pressed and another when it is released, both through
 * AudioManager2D with no source transform.
 */
using UnityEngine;

public class PlayAudioClipOnButton : MonoBehaviour
{
    public string m_pressAudioID;

    public string m_releaseAudioID;

    public PlayAudioClipOnButton()
    {
    }

    private void OnPress(bool down)
    {
        if (!down)
        {
            AudioManager2D.Instance().CreateSource(this.m_releaseAudioID, null, false);
        }
        else
        {
            AudioManager2D.Instance().CreateSource(this.m_pressAudioID, null, false);
        }
    }
}
