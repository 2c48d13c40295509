/*
 * Shows a single-line message over its parent screen. Show starts a coroutine that broadcasts
 * OnNotificationShow and waits three seconds, then waits until a full second passes without the
 * left mouse button held. It then sets the label and plays the in animation, and after a
 * one-second pause it hides the message on the next press. Hide and screen transitions clear
 * m_showing, which ends that final loop.
 */
using System.Collections;
using UnityEngine;

public class GeneralNotificationWidget : MonoBehaviour
{
    private FEScreen m_screen;
    private Animation m_animation;
    private UILabel m_label;
    private bool m_showing;
    public string m_inAnimation = string.Empty;
    public string m_outAnimation = string.Empty;

    private void Awake()
    {
        m_screen = GameObjectUtils.FindComponentInParents<FEScreen>(base.transform);
        m_animation = GameObjectUtils.GetComponentInChildren<Animation>(base.gameObject, true);
        m_label = GameObjectUtils.GetChildComponent<UILabel>(base.transform, "CODE_MessageLabel");
        GameObjectUtils.EnableChildren(base.transform, false, false);
    }

    private void OnTransitionToScreenStarted() {
        GameObjectUtils.EnableChildren(base.transform, false, false);
        m_showing = false;
    }

    public void Show(string msg)
    {
        if (base.gameObject.activeInHierarchy)
        {
            base.StartCoroutine(this.ShowWhenAppropriate(msg));
        }
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Hide();
        }
    }

    private void Hide()
    {
        // Broadcasts OnNotificationHide on every call, whether or not a notification is showing,
        // e.g. on any application pause.
        m_screen.BroadcastMessage("OnNotificationHide");
        m_showing = false;
        m_animation.Play(m_outAnimation);
    }

    private IEnumerator ShowWhenAppropriate(string message)
    {
        m_screen.BroadcastMessage("OnNotificationShow");
        m_showing = true;
        yield return new WaitForSeconds(3f);

        float lastInputTime = Time.time;
        while (Time.time < (lastInputTime + 1f))
        {
            yield return 0;

            if (Input.GetMouseButton(0))
            {
                lastInputTime = Time.time;
            }
        }

        // Restores the show state if a pause or a transition cleared it during the wait,
        // broadcasting again so the eventual hide has a matching show.
        if (!m_showing)
        {
            m_screen.BroadcastMessage("OnNotificationShow");
            m_showing = true;
        }

        m_label.text = message;

        GameObjectUtils.EnableChildren(base.transform, true, false);
        m_animation.Play(m_inAnimation);
        while (m_animation.isPlaying)
        {
            yield return 0;
        }

        yield return new WaitForSeconds(1f);
        while (m_showing)
        {
            if (Input.GetMouseButton(0))
            {
                Hide();
            }

            yield return 0;
        }
    }
}
