using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDStarWonMessage : MonoBehaviour
{
	// Timing for the star animations
	public float m_starDelayTime = 0.25f;
	
	// Animators
	Animation m_animation;
	
	// Stars
	GameObject[] m_fullStars = new GameObject[3];
	
	// UI
	UILabel m_messageLabel;
	
	// Count of how many secondary stars are showing currently
	int m_numSecondaryStars = 0;
	
	void Awake()
	{
		m_messageLabel = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_StarMessage");
		m_animation = animation;
		
		m_fullStars[0] = GameObjectUtils.FindChildGameObject(transform, "StarFull1");
		m_fullStars[1] = GameObjectUtils.FindChildGameObject(transform, "StarFull2");
		m_fullStars[2] = GameObjectUtils.FindChildGameObject(transform, "StarFull3");
	}
	
	/// <summary>
	/// Resets state on all the stars
	/// </summary>
	public void Init()
	{
		m_numSecondaryStars = 0;
		
		m_fullStars[0].SetActive(false);
		m_fullStars[1].SetActive(false);
		m_fullStars[2].SetActive(false);

		foreach(GameObject star in m_fullStars)
		{
			// Zero scale lets the star animations grow each star from nothing.
			star.transform.localScale = Vector3.zero;
		}
	}		
	
	/// <summary>
	/// Is the animation is running?
	/// </summary>
	public bool IsShowing()
	{
		return m_animation.isPlaying;
	}
	
	/// <summary>
	/// Show a star animation
	/// </summary>
	public void Show(int stars, BattleRewardsController.eStarReward reward)
	{
		if( reward == BattleRewardsController.eStarReward.BASE_DESTROYED)
		{
			m_messageLabel.text = Localization.Get("TEXT_Star_Reward_Base_Destroyed");
		}
		else if( reward == BattleRewardsController.eStarReward.RESOURCE_THRESHOLD)
		{
			// Converts the threshold fraction to a whole percent, e.g. 0.5 becomes 50.
			int pct = Mathf.RoundToInt(Constants.BattleResults.RESOURCE_THRESHOLD_PCT*100f);;
			m_messageLabel.text = Localization.Get("TEXT_Star_Reward_Resource_Threshold", pct);
		}
		else if( reward == BattleRewardsController.eStarReward.TOTAL_ANNIHILATION)
		{
			m_messageLabel.text = Localization.Get("TEXT_Star_Reward_Buildings_Destroyed");
		}
		else
		{
			Debug.LogError("UNKNOWN STAR REWARD TYPE "+reward);
		}
		
		// Non-base rewards fill slots 1 then 2 in award order; a third such reward would index
		// past the array.
		if( reward != BattleRewardsController.eStarReward.BASE_DESTROYED )
		{
			// We're showing a reward for killing something besides the base. Treat these
			// new star messages as a group and animate them in order.
			m_fullStars[m_numSecondaryStars].SetActive(true);
			StartCoroutine(ShowNewStar("Star"+(m_numSecondaryStars+1)));
			m_numSecondaryStars++;
		}
		else
		{
			// The base-destroyed star always occupies the third slot regardless of order.
			m_fullStars[2].SetActive(true);
			StartCoroutine(ShowNewStar("Star3"));
		}
		
		// Reset time so the intro restarts even if it was still playing from an earlier star.
		AnimationState state = m_animation["HUD_Star_IN1"];
		state.time = 0;
		m_animation.Play("HUD_Star_IN1");
	}
	
	/// <summary>
	/// Show a new star on the UI after a delay
	/// </summary>
	IEnumerator ShowNewStar(string eventID)
	{
		// Delay
		yield return new WaitForSeconds(m_starDelayTime);
		
		// Animate in
		gameObject.BroadcastMessage("OnAnimationEvent", eventID);
	}
}
