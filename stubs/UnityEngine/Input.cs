// Stand-in for the Unity engine's Input: a headless player has no touches, mouse or keys, so nothing is ever pressed; the host may rest the pointer on a spot.
using System;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		Tab = 9,
		Escape = 27,
		Plus = 43,
		Minus = 45,
		A = 97,
		P = 112,
		R = 114,
		KeypadMinus = 269,
		KeypadPlus = 270
	}

	public struct Touch
	{
		public TouchPhase phase { get; set; }
	}

	public enum LocationServiceStatus
	{
		Stopped,
		Initializing,
		Running,
		Failed
	}

	public struct LocationInfo
	{
		public float latitude { get; set; }
		public float longitude { get; set; }
	}

	// A desktop has no location device: the service is off and never gets a fix.
	public class LocationService
	{
		public bool isEnabledByUser { get { return false; } }
		public LocationServiceStatus status { get; private set; }
		public LocationInfo lastData { get { return new LocationInfo(); } }

		public void Start()
		{
			status = LocationServiceStatus.Failed;
		}

		public void Stop()
		{
			status = LocationServiceStatus.Stopped;
		}
	}

	public static class Input
	{
		public static LocationService location { get; } = new LocationService();
		public static int touchCount { get { return 0; } }
		public static string inputString { get { return ""; } }
		public static Vector3 mousePosition { get; set; }

		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static bool GetKeyDown(KeyCode key) { return false; }
		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
	}
}
