/*
 * Counts a label's number from a start to an end value over about m_time seconds of real time.
 * Every step writes the prefix, the formatted number and the suffix. Go starts the counting
 * coroutine, or retargets one that is already running from the current value. Add and Subtract
 * work relative to m_currentEnd, so repeated calls accumulate. OnEnable restarts counting when the
 * shown value has not yet reached the target.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Number ticker.
/// </summary>
public class UILabelNumberTicker : MonoBehaviour
{
	public Animation m_goAnimation = null;
	
	UILabel m_label = null;
	public string m_preText = string.Empty;
	public string m_postText = string.Empty;
	public float m_time = 1f;
	bool m_updating = false;
	
	private int m_current = 0;
	private int m_currentStart = 0;
	private int m_currentEnd = 0;
	private float m_fraction = 0f;
	
	void Awake()
	{
		m_label = gameObject.GetComponent<UILabel>();
	}
	
	void OnEnable()
	{
		UpdateLabel();
		if(m_current != m_currentEnd)
		{
			StartCoroutine(UpdateTicker());
		}
	}
	
	void OnDisable()
	{
		m_updating = false;
	}
	
	public void Set(string text)
	{
		m_label.text = text;
	}
	
	public void Set(int num)
	{
		m_current = num;
		m_currentEnd = num;
		m_currentStart = num;
		UpdateLabel();
	}
	
	public void Go(int startNum, int endNum)
	{
		// Does nothing when the count is already settled on endNum.
		if(m_currentEnd == endNum && m_current == endNum)
		{
			return;	
		}
	
		// While counting, startNum is ignored: the running coroutine continues from the value now
		// shown toward the new end, with its progress reset.
		if(m_updating)
		{
			m_currentStart = m_current;
			m_currentEnd = endNum;
			m_fraction = 0f;
		}
		else
		{
			// The animation plays only when counting up.
			if(m_goAnimation != null && endNum > startNum)
			{
				m_goAnimation.Play();
			}
			
			m_current = startNum;
			m_currentStart = startNum;
			m_currentEnd = endNum;
			UpdateLabel();
			
			if(gameObject.activeInHierarchy)
			{
				StartCoroutine(UpdateTicker());
			}
		}
	}
	
	public void Go(int endNum)
	{
		Go(m_current, endNum);
	}
	
	public void Add(int num)
	{
		Go(m_currentEnd + num);
	}
	
	public void Subtract(int num)
	{
		Go(m_currentEnd - num);
	}
	
	public bool IsUpdating()
	{
		return m_updating;
	}
	
	public float GetFraction()
	{
		return m_fraction;
	}
	
	public int GetCurrentTarget()
	{
		return m_currentEnd;
	}
	
	private IEnumerator UpdateTicker()
	{
		float previousTime = Time.realtimeSinceStartup;
		
		m_updating = true;
		
		float rate = (1f / m_time); 
		
		m_fraction = 0f;
		while(m_fraction < 0.99f)
		{
			// Floors the interpolated value; counting 100 to 0 at fraction 0.255 gives 74.5, shown
			// as 74.
			m_current = Mathf.FloorToInt(Mathf.Lerp(m_currentStart, m_currentEnd, m_fraction));
			UpdateLabel();
			
			// Uses real time, so counting continues when timeScale is 0; with m_time 1 the
			// fraction grows by 1 per second.
			float dt = Time.realtimeSinceStartup - previousTime;
			previousTime = Time.realtimeSinceStartup;
			
			m_fraction += dt * rate;
			
			// HACK:
			// Gross hack because the math for this update ticker is screwed up,
			// rather than go about the trouble of making sure it is non-frame
			// dependent, we can just speed up the animation if the person
			// is spamming the touch.
			if (Input.GetMouseButton(0))
			{
				// While the mouse button is held, the fraction triples each frame, so the count
				// ends within a few frames.
				m_fraction *= 3;
			}
			
			
			yield return 0;
		}
		
		// The loop stops at 0.99, so the exact end value is written here.
		m_fraction = 1f;
		m_current = m_currentEnd;
		UpdateLabel();
		
		m_updating = false;
	}
	
	private void UpdateLabel()
	{
		if(m_label != null)
		{
			m_label.text = m_preText + NGUIUtils.GetNiceNumber(m_current) + m_postText;
		}
	}
}
