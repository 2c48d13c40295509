/*
 * Sends HUD text to three HUDMessage channels and a star-won display. Primary messages and star
 * messages take turns. A star request sets m_starMessageWaiting and waits for the primary channel
 * to go idle. A primary request waits until that flag clears and the star animation ends.
 * Secondary and negative messages are queued at once.
 */
using UnityEngine;
using System.Collections;

public class BattleHUDMessages : MonoBehaviour
{
	HUDMessage m_primaryMessage;
	HUDMessage m_secondaryMessage;
	HUDMessage m_negativeMessage;
	
	HUDStarWonMessage m_starWonMessage;
	
	/// <summary>
	/// True from a star request until its star is shown; while it is set, primary messages hold
	/// back.
	/// </summary>
	bool m_starMessageWaiting;
		
	// Awake
	void Awake()
	{
		m_primaryMessage = GameObjectUtils.GetChildComponent<HUDMessage>(transform, "CODE_PrimaryMessage");
		m_secondaryMessage = GameObjectUtils.GetChildComponent<HUDMessage>(transform, "CODE_SecondaryMessage");
		m_negativeMessage = GameObjectUtils.GetChildComponent<HUDMessage>(transform, "CODE_NegativeMessage");
		
		m_starWonMessage = gameObject.GetComponentInChildren<HUDStarWonMessage>();
	}
	
	public void Init()
	{
		m_starWonMessage.Init();	
	}
	
	public void ShowPrimaryMessage(string msg, int priority = 0, float timeout = 4.0f)
	{
		// The timeout only starts when the wait ends, because HUDMessage stamps the time when
		// ShowMessage is called.
		StartCoroutine(ShowPrimaryMessageCo(msg, priority, timeout));	
	}
	
	IEnumerator ShowPrimaryMessageCo(string msg, int priority = 0, float timeout = 4.0f)
	{
		// Wait for stars to stop showing
		while( m_starMessageWaiting || m_starWonMessage.IsShowing() )
		{
			yield return 0;
		}
		
		// We can display now!
		m_primaryMessage.ShowMessage(msg, 2f, priority, timeout);
	}
	
	public void ShowSecondaryMessage(string msg, int priority = 0, float timeout = 4.0f)
	{		
		m_secondaryMessage.ShowMessage(msg, 2f, priority, timeout);
	}
		
	public void ShowNegativeMessage(string msg, int priority = 0, float timeout = 4.0f)
	{
		m_negativeMessage.ShowMessage(msg, 2f, priority, timeout);
	}
	
	public void ShowStarMessage(int stars, BattleRewardsController.eStarReward reward)
	{
		StartCoroutine(ShowStarMessageCo(stars, reward));
	}
	
	IEnumerator ShowStarMessageCo(int stars, BattleRewardsController.eStarReward reward)
	{
		// Signal that we want to show the star message
		m_starMessageWaiting = true;
		
		// Wait for other messages to animate out
		while( m_primaryMessage.IsShowing() )
		{
			yield return 0;
		}
		
		// Wait for other star messages to finish
		while( m_starWonMessage.IsShowing() )
		{
			yield return 0;
		}
		
		// The star is shown once no primary message or earlier star animation is still playing.
		m_starWonMessage.Show(stars, reward);
		m_starMessageWaiting = false;
	}
}
