// Stand-in for the Unity engine's player loop, the host's side: prefabs and scenes registered by name, frames stepped one at a time or in real time until Application.Quit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// The host registers scenes and prefabs, then drives frames with Step or Run. Scripts,
	/// coroutines, queued destroys and level loads wait in the static lists here until Step reaches
	/// their phase. Reset empties all of these lists, along with the Resources, PlayerPrefs and
	/// Time state. Level loads queued during a frame run at its end, after due destroys, and a
	/// non-additive load first destroys every live root not kept by DontDestroyOnLoad.
	/// </summary>
	public static class PlayerLoop
	{
		static readonly List<GameObject> s_live = new List<GameObject>();
		static readonly List<GameObject> s_assets = new List<GameObject>();
		static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		static readonly List<(Object obj, double at)> s_destroys = new List<(Object, double)>();
		static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>();
		static readonly List<string> s_sceneOrder = new List<string>();
		static readonly List<(string name, bool additive, AsyncOperation op)> s_levels = new List<(string, bool, AsyncOperation)>();
		static double s_fixedTime;
		internal static bool s_quit;

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			Resources.s_prefabs[path] = prefab;
		}

		public static GameObject CreatePrefab(string name)
		{
			GameObject prefab = new GameObject(name, false);
			s_assets.Add(prefab);
			return prefab;
		}

		public static void RegisterScene(string name, Action build)
		{
			if (!s_scenes.ContainsKey(name))
			{
				s_sceneOrder.Add(name);
			}
			s_scenes[name] = build;
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < s_sceneOrder.Count ? s_sceneOrder[index] : "#" + index;
		}

		public static bool QuitRequested { get { return s_quit; } }

		internal static int Frame { get { return Time.s_frameCount; } }
		internal static List<GameObject> LiveObjects() { return s_live; }
		internal static void AddLive(GameObject go) { s_live.Add(go); }
		internal static void RemoveLive(GameObject go) { s_live.Remove(go); }
		internal static void Track(MonoBehaviour behaviour) { s_behaviours.Add(behaviour); }
		internal static void AddCoroutine(Coroutine co) { s_coroutines.Add(co); }

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in s_coroutines)
			{
				if (ReferenceEquals(co.m_owner, owner) && which(co))
				{
					co.m_done = true;
				}
			}
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			s_destroys.Add((obj, Time.s_time + delay));
		}

		internal static AsyncOperation QueueLevel(string name, bool additive)
		{
			AsyncOperation op = new AsyncOperation();
			if (s_scenes.ContainsKey(name))
			{
				s_levels.Add((name, additive, op));
			}
			else
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				op.m_done = true;
			}
			return op;
		}

		// One frame: Start for new scripts, FixedUpdate as the fixed step falls due, Update, coroutines,
		// LateUpdate, end-of-frame coroutines, then due destroys and level loads.
		public static void Step()
		{
			Time.Advance();
			int frame = Frame;
			WWW.Poll();
			for (int i = 0; i < s_behaviours.Count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (!b.m_started && b.Running)
				{
					b.m_started = true;
					if (Messages.Call(b, "Start") is IEnumerator routine)
					{
						b.StartCoroutine(routine);
					}
				}
			}
			s_fixedTime += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && s_fixedTime >= Time.fixedDeltaTime)
			{
				s_fixedTime -= Time.fixedDeltaTime;
				CallAll("FixedUpdate");
			}
			CallAll("Update");
			for (int i = 0; i < s_coroutines.Count; i++)
			{
				if (s_coroutines[i].Ready(frame))
				{
					s_coroutines[i].Resume();
				}
			}
			CallAll("LateUpdate");
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (!co.m_done && co.WaitsForEndOfFrame)
				{
					co.Resume();
				}
			}
			for (int i = 0; i < s_destroys.Count; i++)
			{
				if (s_destroys[i].at <= Time.s_time)
				{
					Object obj = s_destroys[i].obj;
					s_destroys.RemoveAt(i--);
					if (obj)
					{
						obj.DestroyNow();
					}
				}
			}
			while (s_levels.Count > 0)
			{
				var level = s_levels[0];
				s_levels.RemoveAt(0);
				LoadLevel(level.name, level.additive);
				level.op.m_done = true;
			}
			s_behaviours.RemoveAll(b => b.m_destroyed);
			s_coroutines.RemoveAll(co => co.m_done);
		}

		static void CallAll(string message)
		{
			int count = s_behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour b = s_behaviours[i];
				if (b.m_started && b.Running)
				{
					Messages.Call(b, message);
				}
			}
		}

		static void LoadLevel(string name, bool additive)
		{
			if (!additive)
			{
				foreach (GameObject go in s_live.ToArray())
				{
					if (go && go.transform.parent == null && !go.m_keepOnLoad)
					{
						go.DestroyNow();
					}
				}
				Application.s_loadedLevelName = name;
			}
			try
			{
				s_scenes[name]();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}

		// Frames at the given real rate; game time steps by the same amount.
		public static void Run(float realSecondsPerFrame)
		{
			if (realSecondsPerFrame > 0f)
			{
				Time.s_step = realSecondsPerFrame;
			}
			Stopwatch clock = Stopwatch.StartNew();
			double next = 0.0;
			while (!s_quit)
			{
				Step();
				next += realSecondsPerFrame;
				double wait = next - clock.Elapsed.TotalSeconds;
				if (wait > 0.0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(wait));
				}
				else if (wait < -0.5)
				{
					// Far behind (a slow frame): carry on from now rather than rush to catch up.
					next = clock.Elapsed.TotalSeconds;
				}
			}
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (!b.m_destroyed && b.gameObject.activeInHierarchy)
				{
					Messages.Call(b, "OnApplicationQuit");
				}
			}
			DestroyAll();
		}

		static void DestroyAll()
		{
			foreach (GameObject go in s_live.ToArray())
			{
				if (go && go.transform.parent == null)
				{
					go.DestroyNow();
				}
			}
		}

		public static void Reset()
		{
			DestroyAll();
			foreach (GameObject prefab in s_assets)
			{
				prefab.DestroyNow();
			}
			s_live.Clear();
			s_assets.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroys.Clear();
			s_scenes.Clear();
			s_sceneOrder.Clear();
			s_levels.Clear();
			Resources.Clear();
			PlayerPrefs.ClearCache();
			Time.Reset();
			Input.mousePosition = Vector3.zero;
			s_fixedTime = 0.0;
			s_quit = false;
			Application.s_loadedLevelName = "";
		}
	}
}
