/*
 * Generic yes/no dialog: ShowDialog finds the "ConfirmationDialog" screen, fills its localised
 * title and message through Init, stores the confirm action and pushes it. Either button pops the
 * screen, and confirm then runs the stored action.
 */
using System;
using UnityEngine;

public class ConfirmationScreen : MonoBehaviour
{
    private UILabel m_title;
    private UILabel m_message;
    private Action m_confirmAction;

    private void Awake()
    {
        m_title = GameObjectUtils.FindChildTransform(base.transform, "Title").GetComponentInChildren<UILabel>();
        m_message = GameObjectUtils.FindChildTransform(base.transform, "Message").GetComponentInChildren<UILabel>();
    }

    public void Init(string title, string message, Action confirmAction)
    {
        m_title.text = Localization.Get(title);
        m_message.text = Localization.Get(message);
        m_confirmAction = confirmAction;
    }

    private void OnConfirm()
    {
        // The dialog is popped before the action runs, so an action that changes screens starts
        // from the screen underneath.
        FEScreenManager.Instance().PopScreen(string.Empty);
        m_confirmAction();
    }

    private void OnCancel()
    {
        FEScreenManager.Instance().PopScreen(string.Empty);
    }

    public static void ShowDialog(string title, string message, Action confirmAction)
    {
        ConfirmationScreen confirmationScreen = FEScreenManager.Instance().FindScreenComponent<ConfirmationScreen>("ConfirmationDialog");
        confirmationScreen.Init(title, message, confirmAction);
        FEScreenManager.Instance().PushScreen("ConfirmationDialog");
    }

    /// <summary>
    /// Ready-made confirm action that switches the game to the local base state.
    /// </summary>
    public static void ReturnToBase()
    {
        GameStateController.Instance().SwitchToState(GameStateController.eState.LocalBase);
    }
}
