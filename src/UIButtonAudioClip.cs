/*
 * Plays clip m_ID through AudioManager2D whenever this object is clicked.
 */
using UnityEngine;

public class UIButtonAudioClip : MonoBehaviour
{
    public string m_ID;

    public UIButtonAudioClip()
    {
    }

    private void OnClick()
    {
        AudioManager2D.Instance().CreateSource(this.m_ID, null, false);
    }
}
