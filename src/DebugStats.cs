/*
 * A singleton that keeps one latest display string for each stat id. Nothing shown here reads the
 * strings back.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime;

public class DebugStats : MonoBehaviour 
{
	private static DebugStats g_instance = null;
	private Dictionary<string, string> m_statStrings = new Dictionary<string, string>();

	public void AddStat (string uid, string statString)
	{
		// A repeated uid replaces the earlier string rather than adding a second entry.
		m_statStrings [uid] = statString;
	}

	void Awake()
	{
		// The last instance to wake becomes the global one, and Instance returns null before any
		// Awake.
		g_instance = this;
	}
	
	public static DebugStats Instance()
	{
		return g_instance;
	}

}
