using System.Collections;
using UnityEngine;

// Announces achievements as they unlock: moved under whichever screen is showing, it shows each pending
// notification's name in turn (and logs it) for as long as it stays there.
public class AchievementNotificationWidget : MonoBehaviour
{
	public string m_inAnimation = string.Empty;
	public string m_outAnimation = string.Empty;
	public float m_showTime = 3f;

	private static AchievementNotificationWidget g_instance = null;

	private UILabel m_label;
	private Animation m_animation;

	public static AchievementNotificationWidget Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
		m_label = GameObjectUtils.GetChildComponent<UILabel>(transform, "CODE_AchievementName");
		m_animation = GameObjectUtils.GetComponentInChildren<Animation>(gameObject, true);
		GameObjectUtils.EnableChildren(transform, false, false);
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	public void Init(Transform screen)
	{
		transform.parent = screen;
		transform.localScale = Vector3.one;
		StopAllCoroutines();
		GameObjectUtils.EnableChildren(transform, false, false);
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(ShowNotifications());
		}
	}

	// Runs while the widget is under a screen, so that levels unlocked there are shown as they come; the screen is told
	// of each (ViewBaseScreen lights its button for unclaimed achievements).
	private IEnumerator ShowNotifications()
	{
		while (true)
		{
			AchievementData achievements = PlayerData.GetAchievements();
			if (achievements == null || !achievements.HasPendingNotifications())
			{
				yield return 0;
				continue;
			}
			string achievementName = AchievementParams.GetAchievementName(achievements.GetNotification());
			Debug.Log("Achievement unlocked: " + achievementName);
			if (m_label != null)
			{
				m_label.text = achievementName;
			}
			SendMessageUpwards("OnAchievementUnlocked", SendMessageOptions.DontRequireReceiver);
			GameObjectUtils.EnableChildren(transform, true, false);
			yield return StartCoroutine(PlayAnimation(m_inAnimation));
			yield return new WaitForSeconds(m_showTime);
			yield return StartCoroutine(PlayAnimation(m_outAnimation));
			GameObjectUtils.EnableChildren(transform, false, false);
		}
	}

	private IEnumerator PlayAnimation(string clip)
	{
		if (m_animation != null && !string.IsNullOrEmpty(clip) && m_animation.Play(clip))
		{
			while (m_animation.isPlaying)
			{
				yield return 0;
			}
		}
	}
}
