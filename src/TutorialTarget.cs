using UnityEngine;

/// <summary>
/// Lets the tutorial switch a UI object on and off, hide it and bring it back, and lock a shop
/// button in its TUTORIAL look; its methods are called by name from TutorialAction.
/// </summary>
public class TutorialTarget : MonoBehaviour
{
	private Vector3 m_shownScale;
	private bool m_hidden;

	private void MakeActive()
	{
		gameObject.SetActive(true);
	}

	private void MakeInactive()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Hidden by scale rather than deactivated, so the screen's own SetActive calls do not bring
	/// it back; TutorialConditionObjectVisible counts it as not visible.
	/// </summary>
	private void Hide()
	{
		if (!m_hidden)
		{
			m_shownScale = transform.localScale;
			transform.localScale = Vector3.zero;
			m_hidden = true;
		}
	}

	private void Show()
	{
		if (m_hidden)
		{
			transform.localScale = m_shownScale;
			m_hidden = false;
		}
	}

	private void SetStateAvailable()
	{
		SetTutorialState(gameObject, false);
	}

	private void SetStateTutorial()
	{
		SetTutorialState(gameObject, true);
	}

	/// <summary>
	/// Shows the button's TUTORIAL child instead of its AVAILABLE one and stops its button messages,
	/// so a click does nothing.
	/// </summary>
	public static void SetTutorialState(GameObject button, bool tutorial)
	{
		GameObject available = GameObjectUtils.FindChildGameObject(button.transform, "AVAILABLE");
		GameObject tutorialState = GameObjectUtils.FindChildGameObject(button.transform, "TUTORIAL");
		if (available != null)
		{
			available.SetActive(!tutorial);
		}
		if (tutorialState != null)
		{
			tutorialState.SetActive(tutorial);
		}
		foreach (UIButtonMessage message in button.GetComponents<UIButtonMessage>())
		{
			message.enabled = !tutorial;
		}
	}
}
