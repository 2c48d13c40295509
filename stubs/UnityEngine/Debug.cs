// Stand-in for the Unity engine's Debug and StackTraceUtility: the log goes to the console (stdout), warnings and errors marked.
using System;
using System.Diagnostics;

namespace UnityEngine
{
	public static class Debug
	{
		static void Write(string prefix, object message)
		{
			Console.Out.WriteLine(prefix + (message ?? "Null"));
		}

		public static void Log(object message) { Write("", message); }
		/// <summary>
		/// The context is ignored in this stub; Unity uses it to point to that object in the editor
		/// console.
		/// </summary>
		public static void Log(object message, Object context) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogWarning(object message, Object context) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogError(object message, Object context) { Write("Error: ", message); }
		public static void LogException(Exception exception) { Write("Error: ", exception); }
	}

	public static class StackTraceUtility
	{
		public static string ExtractStackTrace()
		{
			return new StackTrace(1, true).ToString();
		}
	}
}
