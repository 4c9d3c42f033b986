// A stand-in for the Unity engine: the player loop that runs a scene frame by frame, with the
// scenes and prefabs that the host registers, cloning, destroying and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Player
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Component> awaiting = new List<Component>();
		static readonly List<MonoBehaviour> starting = new List<MonoBehaviour>();
		static readonly List<Object> destroying = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly Dictionary<(Type, string), Action<object>> messages = new Dictionary<(Type, string), Action<object>>();
		static string pendingScene;
		static bool building;

		public static int frameCount { get; private set; }
		public static bool quit { get; internal set; }
		public static string currentScene { get; private set; }

		// Forgets every object, scene, prefab and setting: a player started anew.
		public static void Reset()
		{
			objects.Clear(); awaiting.Clear(); starting.Clear(); destroying.Clear(); coroutines.Clear();
			scenes.Clear(); prefabs.Clear(); Resources.loaded.Clear();
			pendingScene = null; currentScene = null; quit = false; frameCount = 0;
			Time.Reset(); Screen.Reset(); Input.Reset(); GUI.Reset(); PlayerPrefs.Reset();
		}

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		// Builds a game object out of the scene and keeps it as the prefab that Resources.Load finds.
		public static void RegisterPrefab(string path, Func<GameObject> build)
		{
			bool wasBuilding = building;
			building = true;
			GameObject prefab = build();
			building = wasBuilding;
			objects.Remove(prefab);
			prefab.isPrefab = true;
			awaiting.RemoveAll(c => c.gameObject == prefab);
			starting.RemoveAll(c => c.gameObject == prefab);
			prefabs[path] = prefab;
		}

		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects.ToList())
				if (!go.keptOnLoad) DestroyNow(go);
			currentScene = name;
			building = true;
			scenes[name]();
			building = false;
			List<Component> toAwake = awaiting.ToList();
			awaiting.Clear();
			foreach (Component c in toAwake) Awake(c);
		}

		internal static void RequestScene(string name) { pendingScene = name; }

		// One frame: input, Start, FixedUpdate, Update, coroutines, OnGUI, destroys and scene load, time.
		public static void Frame()
		{
			if (currentScene == null) return;
			Input.BeginFrame();
			RunStarts();
			// FixedUpdate is sent exactly once a frame here, where Unity may run it zero or
			// several times a frame depending on its fixed timestep.
			Send("FixedUpdate");
			Send("Update");
			foreach (Coroutine c in coroutines.ToList())
				if (c.lastFrame != frameCount) Step(c);
			coroutines.RemoveAll(c => c.done);
			GUI.BeginFrame();
			Send("OnGUI");
			GUI.EndFrame();
			foreach (Object o in destroying.ToList()) DestroyNow(o);
			destroying.Clear();
			if (pendingScene != null)
			{
				string name = pendingScene;
				pendingScene = null;
				LoadScene(name);
			}
			Time.Advance();
			frameCount++;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			return objects.Where(o => o);
		}

		internal static IEnumerable<Component> SceneComponents()
		{
			return objects.ToList().Where(o => o).SelectMany(o => o.components.ToList()).Where(c => c);
		}

		internal static void Created(Component c)
		{
			if (c is Transform) return;
			if (building) awaiting.Add(c);
			else Awake(c);
		}

		static void Awake(Component c)
		{
			if (!c) return;
			if (c is MonoBehaviour mb)
			{
				Message(mb, "Awake")?.Invoke(mb);
				starting.Add(mb);
			}
		}

		static void RunStarts()
		{
			while (starting.Count > 0)
			{
				List<MonoBehaviour> now = starting.ToList();
				starting.Clear();
				foreach (MonoBehaviour mb in now)
				{
					if (!mb || mb.gameObject.isPrefab) continue;
					mb.started = true;
					Message(mb, "Start")?.Invoke(mb);
				}
			}
		}

		static void Send(string message)
		{
			foreach (Component c in SceneComponents().ToList())
				if (c is MonoBehaviour mb && mb.started && mb)
					Message(mb, message)?.Invoke(mb);
		}

		static Action<object> Message(MonoBehaviour mb, string name)
		{
			Type type = mb.GetType();
			if (!messages.TryGetValue((type, name), out Action<object> call))
			{
				MethodInfo method = null;
				for (Type t = type; t != null && method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (method != null)
				{
					// like the engine, an exception thrown by a script's message is logged and the frame goes on
					Func<object, object> invoke = o => { try { return method.Invoke(o, null); } catch (TargetInvocationException e) { Debug.LogError(e.InnerException); return null; } };
					if (method.ReturnType == typeof(IEnumerator))
						call = o => { if (invoke(o) is IEnumerator routine) ((MonoBehaviour)o).StartCoroutine(routine); };
					else
						call = o => invoke(o);
				}
				messages[(type, name)] = call;
			}
			return call;
		}

		internal static GameObject Clone(GameObject original, Vector3? position, Quaternion? rotation)
		{
			GameObject clone = new GameObject(original.name + "(Clone)");
			clone.layer = original.layer;
			clone.tag = original.tag;
			var map = new Dictionary<object, object> { [original] = clone, [original.transform] = clone.transform };
			var pairs = new List<(Component, Component)>();
			foreach (Component c in original.components.Skip(1))
			{
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = clone;
				clone.components.Add(copy);
				map[c] = copy;
				pairs.Add((c, copy));
			}
			clone.transform.CopyFrom(original.transform);
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			foreach (var (c, copy) in pairs)
			{
				copy.CopyFrom(c);
				for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(c), map));
			}
			foreach (var (_, copy) in pairs) Awake(copy);
			return clone;
		}

		static object CopyValue(object value, Dictionary<object, object> map)
		{
			if (value == null) return null;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			return value;
		}

		internal static void DestroyAtEndOfFrame(Object obj)
		{
			if (obj) destroying.Add(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (!obj) return;
			if (obj is GameObject go)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			}
			else if (obj is Component c)
			{
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			}
			else obj.destroyed = true;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			if (c.done) return;
			if (!c.owner) { c.done = true; return; }
			if (c.waitingFor is Coroutine inner && !inner.done) return;
			if (c.waitingFor is WaitForSeconds && Time.exactTime < c.resumeTime - 1e-6) return;
			c.lastFrame = frameCount;
			try { if (!c.routine.MoveNext()) { c.done = true; return; } }
			catch (Exception e) { Debug.LogError(e); c.done = true; return; } // a coroutine that throws is logged and ends
			c.waitingFor = c.routine.Current;
			if (c.waitingFor is WaitForSeconds w) c.resumeTime = Time.exactTime + w.seconds;
		}
	}

	public static class Time
	{
		internal static double exactTime;
		public static float time { get { return (float)exactTime; } }
		/// <summary>
		/// deltaTime is fixed at 1/30 s and ignores timeScale, and Time.time moves by exactly 1/30
		/// s each frame; in Unity both follow the real frame time and are scaled by timeScale.
		/// </summary>
		public static float deltaTime { get { return 1f / 30f; } }
		public static float timeScale = 1f;
		static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
		public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
		internal static void Reset() { exactTime = 0; timeScale = 1f; }
		internal static void Advance() { exactTime += 1.0 / 30.0; }
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, Landscape = 3, LandscapeRight = 4 }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight }

	public static class Screen
	{
		static ScreenOrientation current;
		public static int width { get; private set; }
		public static int height { get; private set; }
		public static ScreenOrientation orientation
		{
			get { return current; }
			set
			{
				current = value;
				bool portrait = value == ScreenOrientation.Portrait || value == ScreenOrientation.PortraitUpsideDown;
				// The screen size here depends on orientation alone, 800x1280 upright or 1280x800
				// on its side, where Unity reports the device's real resolution.
				width = portrait ? 800 : 1280;
				height = portrait ? 1280 : 800;
			}
		}
		internal static void Reset() { orientation = ScreenOrientation.LandscapeLeft; }
	}

	public enum SystemLanguage { English, French }

	public static class Application
	{
		public static SystemLanguage systemLanguage
		{
			// Only English or French can come out here, chosen from the process's current culture,
			// where Unity reports the device's language out of many.
			get { return System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English; }
		}
		public static void LoadLevel(string name) { Player.RequestScene(name); }
		public static AsyncOperation LoadLevelAsync(string name) { Player.RequestScene(name); return new AsyncOperation(); }
		/// <summary>
		/// OpenURL only logs the address here, where Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("open url: " + url); }
		public static void Quit() { Player.quit = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("error: " + message); }
	}
}
