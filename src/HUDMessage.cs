using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HUDMessage : MonoBehaviour
{
	public string m_animationIn = string.Empty;
	public string m_animationOut = string.Empty;
	
	Animation m_animation;
	UILabel m_messageLabel;
	
	/// <summary>
	/// Pending queue, kept sorted with index 0 as the next to show.
	/// </summary>
	List<Message> m_messages = new List<Message>(8);
	bool m_isShowing;
	
	class Message
	{
		public string msg;
		public float addedTime;
		public float timeout;
		public int priority;
		public float displayTime;
	}
	
	void Awake()
	{
		m_messageLabel = gameObject.GetComponentInChildren<UILabel>();
		m_animation = animation;
	}
	
	/// <summary>
	/// Flags if the message is being displayed.
	/// </summary>
	public bool IsShowing()
	{
		return m_isShowing;
	}
	
	/// <summary>
	/// Adds a message to the list and shows it if we're not already displaying.
	/// </summary>
	public void ShowMessage(string msg, float displayTime, int prioriry, float timeout)
	{
		Message m = new Message();
		m.msg = msg;
		m.addedTime = Time.time;
		// Stored as an absolute expiry; a queued message is dropped if it is still waiting past
		// this time.
		m.timeout = Time.time+timeout;
		m.priority = prioriry;
		m.displayTime = displayTime;
		m_messages.Add(m);
		SortMessages();
	
		// Only one UpdateMessage coroutine runs; later messages just join the queue it drains.
		if( !m_isShowing )
		{
			 gameObject.SetActive(true);
			StartCoroutine(UpdateMessage());
		}		
	}
	
	/// <summary>
	/// Goes through our messages and displays them in the correct order.
	/// </summary>
	IEnumerator UpdateMessage()
	{
		m_isShowing = true;

		// Get the message to show
		Message message = GetNextMessage();
		
		// Go until there are no more messages to show
		while( message != null )
		{
			// Update the UI
			m_messageLabel.text = message.msg;
			
			// Rewind so a clip replayed back-to-back starts from its first frame.
			m_animation.Rewind(m_animationIn);
			m_animation.Play(m_animationIn);
			while( m_animation.isPlaying )
			{
				yield return 0;
			}
			
			// Let it show for a bit
			yield return new WaitForSeconds(message.displayTime);
			
			// Animate out
			m_animation.Rewind(m_animationOut);
			m_animation.Play(m_animationOut);
			while( m_animation.isPlaying )
			{
				yield return 0;
			}
			
			// Switch to the next message
			message = GetNextMessage();
		}
		
		gameObject.SetActive(false);
		// Cleared only after the queue is empty, so IsShowing covers the whole sequence including
		// the out animation.
		m_isShowing = false;
	}
	
	/// <summary>
	/// Sorts the messages by priority, then by order of display
	/// </summary>
	void SortMessages()
	{
		// Higher priority first; equal priority keeps oldest first. E.g. priorities 0 then 10 give
		// the 10 first.
		m_messages.Sort((Message a, Message b) =>
		{
			if( a.priority > b.priority )
			{
				return -1;
			}
			else if( a.priority < b.priority )
			{
				return 1;
			}
			else if( a.addedTime > b.addedTime )
			{
				return 1;
			}
			else if( a.addedTime < b.addedTime )
			{
				return -1;
			}
			else
			{
				return 0;
			}
		});
	}
	
	/// <summary>
	/// Returns the next message to show, purging all out-of-date ones.
	/// </summary>
	Message GetNextMessage()
	{
		// Purge anything old
		while( m_messages.Count > 0 && m_messages[0].timeout < Time.time )
		{
			m_messages.RemoveAt(0);
		}
		
		// If we're empty, no more messages
		if( m_messages.Count == 0 )
		{
			return null;
		}
		
		// Return the oldest first message
		Message message = m_messages[0];
		m_messages.RemoveAt(0);	
		return message;
	}
}
