/*
 * Replays the sibling ticker's text. Once the ticker has shown all of it, this waits m_repeatTime
 * real seconds, then calls SetText with the text captured at Start, which re-enables the ticker. A
 * negative m_timeToRepeat means it is still waiting for the ticker to finish.
 */
using UnityEngine;

/// <summary>
/// Simple ticker that repeats its text
/// </summary>
public class UIRepeatLabelTicker : MonoBehaviour
{
	public float m_repeatTime = 3f;
	
	private UILabelTicker m_ticker;
	private string m_text = string.Empty;
	private float m_timeToRepeat = -1f;
	
	void Start()
	{
		this.m_ticker = gameObject.GetComponent<UILabelTicker>();
		this.m_text = this.m_ticker.GetText();
	}
	
	void OnEnable()
	{
		this.m_timeToRepeat = -1f;
	}
	
	void Update()
	{
		if(this.m_timeToRepeat < 0f)
		{
			if(this.m_ticker.AllTextDisplayed() == true)
			{
				this.m_timeToRepeat = Time.realtimeSinceStartup + this.m_repeatTime;
			}
		}
		else
		{
			if(Time.realtimeSinceStartup > this.m_timeToRepeat)
			{
				this.m_ticker.SetText(this.m_text);
				this.m_timeToRepeat = -1f;
			}
		}
	}
}
