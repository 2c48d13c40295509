/*
 * Handles the help dialog's buttons by opening the FAQ page in a web view or starting a support
 * email.
 */
using UnityEngine;

public class HelpDialog : MonoBehaviour
{
    void OnFAQ()
    {
        HttpUtils.OpenWebView("http://forums.example/forums/faq.php", true, true, false, false);
    }

    void OnEmailSupport()
    {
        PlayerData.SendSupportEmail();
    }
}
