/*
 * Hides the building, unit, misc-object and decoration containers once this screen finishes
 * transitioning in. It shows them again at the start or end of the transition out, as chosen by
 * m_renableOnStartOfTransitionOut.
 */
using UnityEngine;

public class DisableIngameObjectsOnTransitionIn : MonoBehaviour
{
	private bool m_renableOnStartOfTransitionOut;

	private void OnTransitionToScreenFinished()
	{
		SetObjectsActive(active: false);
	}

	private void OnTransitionAwayFromScreenStarted()
	{
		if (m_renableOnStartOfTransitionOut)
		{
			SetObjectsActive(active: true);
		}
	}

	private void OnTransitionAwayFromScreenFinished()
	{
		if (!m_renableOnStartOfTransitionOut)
		{
			SetObjectsActive(active: true);
		}
	}

	private void SetObjectsActive(bool active)
	{
		BuildingsController.Instance().gameObject.SetActive(active);
		UnitsContainer.Instance().gameObject.SetActive(active);
		MiscObjectsContainer.Instance().gameObject.SetActive(active);
		IncidentalDecorationGenerator.Instance().gameObject.SetActive(active);
	}
}
