using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A pretty hacky way to force a uipanel to update the sprite positions
/// when that needs to aren't possible/don't work.
/// Example, changing the position of the UIDragpanel
/// </summary>
public class UIPanelRebuilder : MonoBehaviour
{
	public void Rebuild()
	{
		StartCoroutine(RebuildPanels());
	}
	
	private IEnumerator RebuildPanels()
	{
		List<UIPanel> panelsToRefresh = new List<UIPanel>();
		
		UIPanel[] panels = gameObject.GetComponentsInChildren<UIPanel>();
		// Find all the uipanels and reset their status
		if(panels != null )
		{
			foreach(UIPanel panel in panels)
			{
				if(panel.enabled)
				{
					// Only the panels enabled at the time are recorded, so panels that were
					// disabled stay disabled.
					panelsToRefresh.Add(panel);
					panel.enabled = false;
				}
			}
		}
		
		// Waiting one frame lets the disable take effect before the panels come back.
		yield return 0;
		
		foreach(UIPanel panel in panelsToRefresh)
		{
			panel.enabled = true;
		}
	}
}
