// Stand-in for a device service's native side calling back into the game: its answers come on a later frame, as a device's services reply.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace P31
{
	internal class Answers : MonoBehaviour
	{
		private static Answers g_instance;
		private List<Action> m_due = new List<Action>();

		public static void Later(Action answer)
		{
			if (g_instance == null)
			{
				GameObject go = new GameObject("DeviceServiceAnswers");
				DontDestroyOnLoad(go);
				g_instance = go.AddComponent<Answers>();
			}
			g_instance.m_due.Add(answer);
		}

		private void Update()
		{
			Action[] due = m_due.ToArray();
			m_due.Clear();
			foreach (Action answer in due)
			{
				answer();
			}
		}
	}
}
