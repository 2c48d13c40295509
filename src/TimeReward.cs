using UnityEngine;

// The "+N" that rises from a destroyed building when it adds battle time; goes back to its pool
// after m_duration seconds.
public class TimeReward : MonoBehaviour
{
	public float m_duration = 1.5f;
	public float m_riseSpeed = 20f;

	private float m_timeLeft;

	public void Go(int seconds)
	{
		UILabel label = GetComponentInChildren<UILabel>();
		if (label != null)
		{
			label.text = "+" + seconds;
		}
		m_timeLeft = m_duration;
	}

	void Update()
	{
		if (m_timeLeft <= 0f)
		{
			return;
		}
		transform.position += Vector3.up * (m_riseSpeed * Time.deltaTime);
		m_timeLeft -= Time.deltaTime;
		if (m_timeLeft <= 0f)
		{
			GameObjectPoolController.Instance().Destroy(gameObject);
		}
	}
}
