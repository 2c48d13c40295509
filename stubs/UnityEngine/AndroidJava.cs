// Stand-in for the Unity engine's Java bridge (AndroidJavaObject, AndroidJavaClass): there is no Java on a desktop player, so every use fails; the game only reaches it on Android.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			throw new NotSupportedException("No Java on this platform: " + className);
		}

		public T Call<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
		public T Get<T>(string fieldName) { throw new NotSupportedException(); }
		public void CallStatic(string methodName, params object[] args) { throw new NotSupportedException(); }
		public T CallStatic<T>(string methodName, params object[] args) { throw new NotSupportedException(); }
		public T GetStatic<T>(string fieldName) { throw new NotSupportedException(); }
		public IntPtr GetRawClass() { throw new NotSupportedException(); }

		public void Dispose()
		{
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className)
		{
		}
	}
}
