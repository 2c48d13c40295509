/*
 * Opens the construction tanks screen on click, except during a tutorial lesson.
 */
using UnityEngine;

internal class ConstructionTanksWidget : MonoBehaviour
{
    private void OnClick()
    {
        if (!TutorialController.Instance().IsInLesson())
        {
            ConstructionTanksScreen.Show(null);
        }
    }
}
