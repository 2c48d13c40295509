using System.Collections.Generic;
using UnityEngine;

// The front end's screen stack. Screens are FEScreen objects below this one, found by name; only those on
// the stack are active. A request changes the stack at once, while the screens are told in order, one
// request after another: OnTransitionAwayFromScreenStarted/Finished to screens leaving,
// OnTransitionToScreenStarted/Finished to the screen arriving (each Finished a frame after its Started),
// and OnResumeFromOverlay(name) to a screen uncovered by a pop.
public class FEScreenManager : MonoBehaviour
{
	// The first screen, shown once the scene has started.
	public string m_initialScreen = string.Empty;

	private class Transition
	{
		public string m_description;
		public List<FEScreen> m_leaving = new List<FEScreen>();
		public FEScreen m_entering;
		// Overlapped: the screen arrives while the others leave; otherwise it waits for them.
		public bool m_overlapped;
		public FEScreen m_resumed;
		public string m_resumedFrom;
		public bool m_left;
		public int m_phaseFrame;
	}

	private const int MAX_TRACKED_TRANSITIONS = 20;

	private static FEScreenManager g_instance = null;

	private List<FEScreen> m_stack = new List<FEScreen>();
	private Queue<Transition> m_queue = new Queue<Transition>();
	private Transition m_current;
	private List<string> m_trackedTransitions = new List<string>();

	public static FEScreenManager Instance()
	{
		return g_instance;
	}

	private void Awake()
	{
		g_instance = this;
	}

	private void OnDestroy()
	{
		if (g_instance == this)
		{
			g_instance = null;
		}
	}

	// Screens wake with the scene; those not on the stack are put away here, after every Awake.
	private void Start()
	{
		foreach (FEScreen screen in GetComponentsInChildren<FEScreen>(true))
		{
			if (!m_stack.Contains(screen) && (m_current == null || !m_current.m_leaving.Contains(screen)))
			{
				screen.gameObject.SetActive(false);
			}
		}
		if (m_stack.Count == 0 && !string.IsNullOrEmpty(m_initialScreen))
		{
			OverlappedTransitionToScreen(m_initialScreen);
		}
	}

	private void Update()
	{
		if (m_current != null && Time.frameCount > m_current.m_phaseFrame)
		{
			Step();
		}
	}

	public void PushScreen(string screenName)
	{
		FEScreen screen = Resolve(screenName);
		if (screen == null)
		{
			return;
		}
		Transition t = new Transition();
		t.m_description = "Push " + screenName;
		t.m_entering = screen;
		m_stack.Remove(screen);
		m_stack.Add(screen);
		Enqueue(t);
	}

	// With no name the top screen goes; a named one goes from wherever it is on the stack.
	public void PopScreen(string screenName = "")
	{
		FEScreen screen = string.IsNullOrEmpty(screenName) ? GetCurrentScreen() : FindOnStack(screenName);
		if (screen == null)
		{
			Debug.LogWarning("FEScreenManager: nothing to pop" + (string.IsNullOrEmpty(screenName) ? string.Empty : ", " + screenName + " is not on the stack"));
			return;
		}
		Transition t = new Transition();
		t.m_description = "Pop " + screen.name;
		t.m_leaving.Add(screen);
		if (screen == GetCurrentScreen() && m_stack.Count > 1)
		{
			t.m_resumed = m_stack[m_stack.Count - 2];
			t.m_resumedFrom = screen.name;
		}
		m_stack.Remove(screen);
		Enqueue(t);
	}

	// The top screen is replaced.
	public void TransitionToNewScreen(string screenName, bool overlapped = false)
	{
		FEScreen screen = Resolve(screenName);
		if (screen == null)
		{
			return;
		}
		Transition t = new Transition();
		t.m_description = "Transition to " + screenName;
		FEScreen top = GetCurrentScreen();
		if (top != null)
		{
			t.m_leaving.Add(top);
			m_stack.Remove(top);
		}
		t.m_entering = screen;
		t.m_overlapped = overlapped;
		m_stack.Remove(screen);
		m_stack.Add(screen);
		Enqueue(t);
	}

	// Every screen leaves while the new one arrives, which is then alone on the stack.
	public void OverlappedTransitionToScreen(string screenName)
	{
		FEScreen screen = Resolve(screenName);
		if (screen == null)
		{
			return;
		}
		Transition t = new Transition();
		t.m_description = "Overlapped transition to " + screenName;
		for (int i = m_stack.Count - 1; i >= 0; i--)
		{
			if (m_stack[i] != screen)
			{
				t.m_leaving.Add(m_stack[i]);
			}
		}
		t.m_entering = screen;
		t.m_overlapped = true;
		m_stack.Clear();
		m_stack.Add(screen);
		Enqueue(t);
	}

	// Pops every screen above the named one.
	public void ReturnToScreen(string screenName)
	{
		FEScreen screen = FindOnStack(screenName);
		if (screen == null)
		{
			Debug.LogWarning("FEScreenManager: can't return to " + screenName + ", it is not on the stack");
			return;
		}
		int index = m_stack.IndexOf(screen);
		if (index == m_stack.Count - 1)
		{
			return;
		}
		Transition t = new Transition();
		t.m_description = "Return to " + screenName;
		for (int i = m_stack.Count - 1; i > index; i--)
		{
			t.m_leaving.Add(m_stack[i]);
		}
		t.m_resumed = screen;
		t.m_resumedFrom = m_stack[index + 1].name;
		m_stack.RemoveRange(index + 1, m_stack.Count - index - 1);
		Enqueue(t);
	}

	public bool IsAtScreen(string screenName)
	{
		FEScreen top = GetCurrentScreen();
		return top != null && top.name == screenName;
	}

	public bool IsScreenOnStack(string screenName)
	{
		return FindOnStack(screenName) != null;
	}

	public FEScreen GetCurrentScreen()
	{
		return m_stack.Count > 0 ? m_stack[m_stack.Count - 1] : null;
	}

	public bool IsTransitioning()
	{
		return m_current != null || m_queue.Count > 0;
	}

	// Any screen below this object, on the stack or not.
	public FEScreen FindScreen(string screenName)
	{
		foreach (FEScreen screen in GetComponentsInChildren<FEScreen>(true))
		{
			if (screen.name == screenName)
			{
				return screen;
			}
		}
		return null;
	}

	public T FindScreenComponent<T>(string screenName) where T : Component
	{
		FEScreen screen = FindScreen(screenName);
		return screen != null ? screen.GetComponent<T>() : null;
	}

	// Logs a message with the stack and the latest transitions, for states that should not happen.
	public void LogTrackedTransitions(string message)
	{
		Debug.LogWarning(message + "\nScreen stack: " + StackText() + "\nRecent transitions:\n  " + string.Join("\n  ", m_trackedTransitions.ToArray()));
	}

	private FEScreen FindOnStack(string screenName)
	{
		for (int i = m_stack.Count - 1; i >= 0; i--)
		{
			if (m_stack[i].name == screenName)
			{
				return m_stack[i];
			}
		}
		return null;
	}

	// A screen still behind a proxy is loaded before it is used.
	private FEScreen Resolve(string screenName)
	{
		FEScreen screen = FindScreen(screenName);
		FEScreenProxy proxy = screen != null ? screen.GetComponent<FEScreenProxy>() : null;
		if (proxy != null)
		{
			proxy.ForceScreenLoad();
			screen = FindScreen(screenName);
		}
		if (screen == null)
		{
			Debug.LogError("FEScreenManager: no screen named " + screenName);
		}
		return screen;
	}

	private string StackText()
	{
		List<string> names = new List<string>();
		foreach (FEScreen screen in m_stack)
		{
			names.Add(screen.name);
		}
		return names.Count > 0 ? string.Join(" > ", names.ToArray()) : "(empty)";
	}

	private void Enqueue(Transition t)
	{
		string entry = "frame " + Time.frameCount + ": " + t.m_description + " (stack: " + StackText() + ")";
		Debug.Log("FEScreenManager: " + entry);
		m_trackedTransitions.Add(entry);
		if (m_trackedTransitions.Count > MAX_TRACKED_TRANSITIONS)
		{
			m_trackedTransitions.RemoveAt(0);
		}
		m_queue.Enqueue(t);
		if (m_current == null)
		{
			Begin(m_queue.Dequeue());
		}
	}

	private void Begin(Transition t)
	{
		m_current = t;
		t.m_phaseFrame = Time.frameCount;
		foreach (FEScreen screen in t.m_leaving)
		{
			Send(screen, "OnTransitionAwayFromScreenStarted", null);
		}
		if (t.m_overlapped || t.m_leaving.Count == 0)
		{
			Enter(t);
		}
	}

	private void Step()
	{
		Transition t = m_current;
		t.m_phaseFrame = Time.frameCount;
		bool entered = t.m_overlapped || t.m_leaving.Count == 0;
		if (!t.m_left)
		{
			t.m_left = true;
			foreach (FEScreen screen in t.m_leaving)
			{
				Send(screen, "OnTransitionAwayFromScreenFinished", null);
				if (screen != null && !m_stack.Contains(screen) && screen != t.m_entering)
				{
					screen.gameObject.SetActive(false);
				}
			}
			if (!entered && t.m_entering != null)
			{
				Enter(t);
				return;
			}
		}
		if (t.m_entering != null)
		{
			Send(t.m_entering, "OnTransitionToScreenFinished", null);
		}
		if (t.m_resumed != null && m_stack.Contains(t.m_resumed))
		{
			Send(t.m_resumed, "OnResumeFromOverlay", t.m_resumedFrom);
		}
		m_current = null;
		if (m_queue.Count > 0)
		{
			Begin(m_queue.Dequeue());
		}
	}

	private void Enter(Transition t)
	{
		if (t.m_entering != null)
		{
			t.m_entering.gameObject.SetActive(true);
			Send(t.m_entering, "OnTransitionToScreenStarted", null);
		}
	}

	private void Send(FEScreen screen, string message, object value)
	{
		if (screen != null && screen.gameObject.activeInHierarchy)
		{
			screen.BroadcastMessage(message, value, SendMessageOptions.DontRequireReceiver);
		}
	}
}
