/*
 * Checks whether a named child of a named screen is currently shown.
 */
using UnityEngine;

public class TutorialConditionObjectVisible : TutorialCondition
{
	private string m_screenName;

	private string m_childName;

	public TutorialConditionObjectVisible(string screen, string child)
	{
		m_screenName = screen;
		m_childName = child;
	}

	public override bool IsMet()
	{
		FEScreen screen = FEScreenManager.Instance().FindScreen(m_screenName);
		Transform transform = (screen != null) ? screen.transform : null;
		if ((bool)transform)
		{
			Transform child = GameObjectUtils.FindChildTransform(transform, m_childName);
			if ((bool)child)
			{
				// Visible only if the child is active in the hierarchy and not scaled to zero
				// overall. A missing screen or child gives false.
				return child.gameObject.activeInHierarchy && child.lossyScale != Vector3.zero;
			}
		}
		return false;
	}
}
