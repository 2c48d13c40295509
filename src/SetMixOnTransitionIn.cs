/*
 * Sets the AudioManager2D mix to m_mixCategory when a transition to this screen starts and when
 * the screen resumes after an overlay, provided the manager exists.
 */
using UnityEngine;

public class SetMixOnTransitionIn : MonoBehaviour
{
    public string m_mixCategory;

    public SetMixOnTransitionIn()
    {
    }

    private void OnResumeFromOverlay(string screenName)
    {
        if (AudioManager2D.Instance() != null)
        {
            AudioManager2D.Instance().SetMix(this.m_mixCategory);
        }
    }

    private void OnTransitionToScreenStarted()
    {
        if (AudioManager2D.Instance() != null)
        {
            AudioManager2D.Instance().SetMix(this.m_mixCategory);
        }
    }
}
