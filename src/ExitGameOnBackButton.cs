/*
 * On the back button it asks for confirmation; the game quits only when the dialog invokes Exit.
 */
using UnityEngine;

public class ExitGameOnBackButton : MonoBehaviour
{
    private void OnBackButton()
    {
        ConfirmationScreen.ShowDialog(Localization.Get("TEXT_Exit_Game_Title"), Localization.Get("TEXT_Exit_Game_Message"), new System.Action(this.Exit));
    }

    private void Exit()
    {
        Debug.Log("Exiting game");
        Application.Quit();
    }
}
