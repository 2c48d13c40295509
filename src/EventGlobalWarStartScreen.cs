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
		int awayIndex = homeIndex == 0 ? 1 : 0;
		UIDataDictionary dict = GetComponent<UIDataDictionary>();
		if (dict != null && meta != null)
		{
			dict.Set("event_name", meta.m_eventName);
			dict.Set("home_flag", meta.GetTeamFlag(homeIndex));
			dict.Set("away_flag", meta.GetTeamFlag(awayIndex));
			dict.Set("home_name", meta.GetTeamName(homeIndex));
			dict.Set("away_name", meta.GetTeamName(awayIndex));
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
