using UnityEngine;

// The "EventGlobalWarStart" screen HomeScreen pushes when the player is in a region event not yet shown: the event's
// name, the two teams (the player's own as home) and the time left, through the UIDataDictionary as on the other war
// screens. Once shown, the event counts as shown (RegionEventData.IsInNewEvent turns false) and the base's war buttons
// appear.
public class EventGlobalWarStartScreen : MonoBehaviour
{
	private void OnTransitionToScreenStarted()
	{
		RegionEventData eventData = PlayerData.GetRegionEventData();
		RegionEventMetaData meta = eventData.GetMetaData();
		int homeIndex = eventData.GetTeamIndex();
		UIDataDictionary dict = GetComponent<UIDataDictionary>();
		if (dict != null && meta != null)
		{
			EventGlobalWarScreen.SetTeams(dict, meta, homeIndex, homeIndex == 0 ? 1 : 0);
			dict.Set("time_left", TimeString.FormatSecondsAsTime(Mathf.Max(0, (int)eventData.GetTimeRemaining())));
			dict.UpdateWidgets();
		}
		eventData.OnShownEventMessage();
	}

	private void OnContinueClicked()
	{
		FEScreenManager.Instance().PopScreen();
	}
}
