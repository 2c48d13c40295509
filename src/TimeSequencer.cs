/*
 * Schedules callbacks at absolute times read from ServerTime. An Event given a positive time
 * registers itself with the shared TimeSequencer, which keeps its list sorted by trigger time.
 * Each Update, once ServerTime reports synced, it pops and fires every event at the head whose
 * time has been reached, stopping at the first future one. Set, Cancel and Reset go through
 * Instance, which stays null until a TimeSequencer has run Awake.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TimeSequencer : MonoBehaviour
{
	private List<Event> m_events = new List<Event>(64);

	[Serializable]
	public class Event
	{
		public delegate void OnTimeEventFunc();
		
		private double			m_time = -1;
		private bool			m_active = false;
		private string			m_id = string.Empty;
		private OnTimeEventFunc	m_callback = null;
		
		public Event()
		{
			
		}
		
		public Event( string id, double time, OnTimeEventFunc callback )
		{
			Set( id, time, callback );
		}
		
		~Event()
		{
			Cancel();
		}
		
		public void Set( string id, double time, OnTimeEventFunc callback )
		{
			m_id = id;
			// A time of zero or below cancels instead, leaving the id stored but the event
			// inactive with time -1.
			if( time > 0.0f )
			{
				m_time = time;
				m_callback = callback;
				m_active = true;
				TimeSequencer.Instance().Add(this);
			}
			else
			{
				Cancel();
			}
		}
		
		public void Cancel()
		{
			m_active = false;
			m_time = -1;
			TimeSequencer.Instance().Remove(this);
		}
		
		/// <summary>
		/// Keeps the stored id and callback and changes only the trigger time; a non-positive time
		/// cancels.
		/// </summary>
		public void Reset( double time )
		{
			TimeSequencer.Instance().Remove( this );
			Set( m_id, time, m_callback );
		}
		
		public double GetTimeOfTrigger()
		{
			return m_time;
		}
		
		public float GetTimeRemaining()
		{
			// Negative once the trigger time has passed; a cancelled event, with time -1, gives a
			// large negative value.
			return (float)(m_time - ServerTime.GetCurrentTimeInSeconds());
		}
		
		public bool IsActive()
		{
			return m_active;
		}
		
		public bool IsFinished()
		{
			// Finish leaves m_time positive and clears m_active, so this is true after firing;
			// Cancel resets the time to -1, so a cancelled event never counts as finished.
			return ( m_time > 0 && !IsActive() );
		}
		
		public string GetID()
		{
			return m_id;
		}

		public void Finish()
		{
			m_active = false;
			// The event is inactive and already off the list before the callback runs, so the
			// callback can call Reset to schedule it again.
			m_callback();
		}
	}

	private static TimeSequencer g_instance = null;

	public static TimeSequencer Instance()
	{
		return g_instance;
	}

	void Awake()
	{
		// The last TimeSequencer to wake becomes the shared instance.
		g_instance = this;
	}

	public void Clear()
	{
		m_events.Clear();
	}

	public void Add(Event e)
	{
		if(!m_events.Contains(e))
		{
			m_events.Add( e );
		}
		
		// The list is re-sorted on every Add; List.Sort is not stable, so events with equal times
		// may fire in either order.
		m_events.Sort ( delegate(Event a, Event b)
		               {
			if(a.GetTimeOfTrigger() < b.GetTimeOfTrigger())
				return -1;
			
			if(a.GetTimeOfTrigger() > b.GetTimeOfTrigger())
				return 1;

			return 0;
		});
	}

	public void Remove(Event e)
	{
		m_events.Remove(e);
	}


	void Update()
	{
		if( !ServerTime.Instance().IsSynced() )
		{
			return;
		}

		if( m_events.Count > 0 )
		{
			// Time is read once per Update, so every due event in this frame is compared against
			// the same moment.
			double localtime = ServerTime.GetCurrentTimeInSeconds();
			
			while( m_events.Count > 0 )
			{
				Event e = m_events[0];
				
				if(e == null)
				{
					m_events.RemoveAt(0);
					continue;
				}

				// An event that a callback schedules again at or before localtime fires again
				// within this same loop.
				if( localtime >= e.GetTimeOfTrigger() ) // if eventtime has passed, event should be fired
				{
					m_events.RemoveAt( 0 );
					e.Finish();
				}
				else
				{
					break;
				}
			}
		}
	}
}
