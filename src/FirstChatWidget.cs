/*
 * Hides itself whenever the chat feature flag is off, checked both in Awake and on every enable.
 * StartChat opens the configured URL in a web view only when the flag is on and the URL is
 * non-empty.
 */
using UnityEngine;

internal class FirstChatWidget : MonoBehaviour
{
    private void Awake()
    {
        if (!GameTweaks.Instance().IsFirstEnabled())
        {
            base.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        if (!GameTweaks.Instance().IsFirstEnabled())
        {
            base.gameObject.SetActive(false);
        }
    }

    public void StartChat()
    {
        if (GameTweaks.Instance().IsFirstEnabled())
        {
            string firstURL = GameTweaks.Instance().GetFirstURL();
            if (!string.IsNullOrEmpty(firstURL))
            {
                HttpUtils.OpenWebView(firstURL, true, false, false, true);
            }
        }
    }
}
