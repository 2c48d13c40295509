using UnityEngine;

/// <summary>
/// The shop's fill-up button for one resource. In tutorial mode it keeps its TUTORIAL look and takes
/// no clicks, across screen transitions, until SetTutorialModeOff.
/// </summary>
public class FillSilosButton : MonoBehaviour
{
	private bool m_tutorialMode;

	private void OnTransitionToScreenStarted()
	{
		TutorialTarget.SetTutorialState(gameObject, m_tutorialMode);
	}

	private void SetTutorialModeOn()
	{
		m_tutorialMode = true;
		TutorialTarget.SetTutorialState(gameObject, true);
	}

	private void SetTutorialModeOff()
	{
		m_tutorialMode = false;
		TutorialTarget.SetTutorialState(gameObject, false);
	}
}
