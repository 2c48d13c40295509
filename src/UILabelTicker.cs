/*
 * Types a label's text one character at a time, slowing after sentence punctuation. At a line
 * break it pauses and drops the finished line. When all text is shown, it hides the label after
 * m_disableAfterSeconds (if positive) and disables itself. Time advances in FixedUpdate by
 * fixedDeltaTime. In Update it advances by real time only when m_animateWhenPaused is set and
 * deltaTime is zero. Setup takes the label's current, localized text; SetText restarts; AddText
 * appends a line to a running ticker.
 */
using UnityEngine;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

/// <summary>
/// Lable ticker.
/// </summary>
public class UILabelTicker : MonoBehaviour
{
	public int m_charsPerSecond = 20;
	public float m_newLinePauseSeconds = 3f;
	public float m_disableAfterSeconds = 4f;
	
	public bool m_animateWhenPaused = false;
	
	private UILabel m_label = null;
	private string m_text = string.Empty;
	private int m_offset = 0;
	private float m_waitTime = 0f;
	private float m_speed = 1.0f;
    private float m_timeAtLastFrame = 0.0f;
	private float m_timeAtCurrentFrame = 0.0f;
	private float m_realDeltaTime;
	
	void Awake()
	{
		// Keeps the rate at 1 or more, since it is divided into in UpdateTicker.
		this.m_charsPerSecond = Mathf.Max(1, this.m_charsPerSecond);
		this.Setup(GetComponent<UILabel>());
	}
	
	public void Setup(UILabel label)
	{
		this.m_label = label;
		if(this.m_label != null && this.m_label.text.Length > 0)
		{	
			if(Localization.instance != null)
			{
				UILocalize local = GetComponent<UILocalize>();
				if(local != null)
					local.Localize ();
			}
			this.SetText(this.m_label.text);
		}
		else
		{
			// A missing or empty label leaves the ticker disabled.
			enabled = false;
		}
	}
	
	public void AddText(string text)
	{
		// A finished (disabled) ticker or empty text restarts with the new text; otherwise the
		// text is queued after a newline and shows after the line pause.
		if(enabled == false || text.Length == 0)
		{
			this.SetText(text);
		}
		else
		{
			m_text += '\n';
			m_text += text;
		}
	}
	
	public void SetText(string text)
	{
		m_label.text = string.Empty;
		m_text = text;
		m_offset = 0;
		m_waitTime = 0f;
		enabled = true;
		m_label.enabled = true;
		m_speed = 1f;
	}
	
	public string GetText()
	{
		return m_text;
	}
	
	public bool AllTextDisplayed()
	{
		return m_offset >= m_text.Length;
	}
	
	// This is sad :'(   UI update doesn't happen during Time.scale == 0 which is used
	// for the pause menu.
	
	// FastForward
	public void FastForward( float speed )
	{
		// Multiplies elapsed time; each newline and SetText reset it to 1.
		m_speed = speed;
	}

    void OnEnable()
    {
        // Restarts the real-time clock so the first delta after enabling excludes the time spent
        // disabled.
        this.m_timeAtLastFrame = Time.realtimeSinceStartup;
    }
	
    void UpdateRealDeltaTime()
    {
        this.m_timeAtCurrentFrame = Time.realtimeSinceStartup;
        this.m_realDeltaTime = this.m_timeAtCurrentFrame - this.m_timeAtLastFrame;
        this.m_timeAtLastFrame = this.m_timeAtCurrentFrame;
    }
	
	void Update()
	{
		// this will update the frame time when the game is running
		// and not when it is paused.  Must be called here
		// and not FixedUpdate or LateUpdate
		this.UpdateRealDeltaTime();
		if(this.m_animateWhenPaused && Time.deltaTime == 0)
		{
			this.UpdateTicker(this.m_realDeltaTime);
		}
	}
	
	void FixedUpdate()
	{
		UpdateTicker( Time.fixedDeltaTime );
	}
	
	void UpdateTicker( float dt )
	{
		if(m_label.enabled == false)
		{
			return;
		}
		m_waitTime -= dt * m_speed;
		
		// Loops so one large dt can reveal several characters; at 20 chars per second each takes
		// 0.05 s, and '.', '!' or '?' takes 0.2 s.
		while(m_waitTime <= 0 && enabled == true)
		{
			if(m_offset < m_text.Length)
			{
				float waitTime = 1f / m_charsPerSecond;
				char c = m_text[m_offset];
				if(c == '.' || c == '!' || c == '?')
				{
					waitTime *= 4;
				}
				
				m_label.text = m_text.Substring(0, ++m_offset);
				
				if(c == '\n')
				{
					// Drops the finished line so the label next shows only the new line.
					m_text = m_text.Substring(m_offset);
					m_offset = 0;
					waitTime = m_newLinePauseSeconds;
					m_speed = 1f;
				}

				if (m_offset >= m_text.Length)
				{
					// After the last character, waits m_disableAfterSeconds before the else branch
					// hides and disables.
					waitTime = m_disableAfterSeconds;
				}

				m_waitTime += waitTime;
			}
			else
			{
				if(m_disableAfterSeconds > 0f)
				{
					m_label.enabled = false;
				}
				enabled = false;
			}
		}
	}
}
