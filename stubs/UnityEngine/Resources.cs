// A stand-in for the Unity engine: Resources (files beside the binaries, and the host's prefabs),
// PlayerPrefs kept in a file, and Input fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
		public static string folder = Path.Combine(AppContext.BaseDirectory, "Resources");

		public static Object Load(string path)
		{
			if (Player.prefabs.TryGetValue(path, out GameObject prefab)) return prefab;
			if (loaded.TryGetValue(path, out Object asset)) return asset;
			string name = Path.GetFileName(path);
			string file = Path.Combine(folder, path);
			// Only the text of a .txt file is read; a .mat, .png or .wav file gives an empty asset
			// with just its name, unlike Unity, which loads the content.
			if (File.Exists(file + ".txt")) asset = new TextAsset(name, File.ReadAllText(file + ".txt"));
			else if (File.Exists(file + ".mat")) asset = new Material(name);
			else if (File.Exists(file + ".png")) asset = new Texture(name);
			else if (File.Exists(file + ".wav")) asset = new AudioClip(name);
			else return null;
			loaded[path] = asset;
			return asset;
		}
	}

	public static class PlayerPrefs
	{
		public static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "ThreePlayerChess", "PlayerPrefs.txt");
		static Dictionary<string, int> values;

		internal static void Reset() { values = null; }

		static Dictionary<string, int> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, int>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int eq = line.LastIndexOf('=');
						if (eq > 0) values[line.Substring(0, eq)] = int.Parse(line.Substring(eq + 1));
					}
			}
			return values;
		}

		public static bool HasKey(string key) { return Values().ContainsKey(key); }
		public static int GetInt(string key) { return Values().TryGetValue(key, out int v) ? v : 0; }
		public static void SetInt(string key, int value)
		{
			// Each call rewrites the file at once, where Unity writes preferences on Save or when
			// the application quits.
			Values()[key] = value;
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
			File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value));
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public TouchPhase phase;
	}

	public enum KeyCode { None, E, O, P, U }

	public static class Input
	{
		static Touch[] current = new Touch[0];
		static readonly Queue<Touch[]> queuedTouches = new Queue<Touch[]>();
		static readonly Queue<KeyCode> queuedKeys = new Queue<KeyCode>();
		static KeyCode key;

		public static DeviceOrientation deviceOrientation = DeviceOrientation.LandscapeLeft;
		public static Touch[] touches { get { return (Touch[])current.Clone(); } }
		public static int touchCount { get { return current.Length; } }
		public static bool GetKeyDown(KeyCode k) { return key == k; }

		// the host's input: each call is what one frame sees
		public static void QueueTouches(params Touch[] frame) { queuedTouches.Enqueue(frame); }
		public static void QueueKey(KeyCode k) { queuedKeys.Enqueue(k); }
		public static bool idle { get { return queuedTouches.Count == 0 && queuedKeys.Count == 0; } }

		internal static void BeginFrame()
		{
			current = queuedTouches.Count > 0 ? queuedTouches.Dequeue() : new Touch[0];
			key = queuedKeys.Count > 0 ? queuedKeys.Dequeue() : KeyCode.None;
		}
		internal static void Reset()
		{
			current = new Touch[0]; queuedTouches.Clear(); queuedKeys.Clear(); key = KeyCode.None;
			deviceOrientation = DeviceOrientation.LandscapeLeft;
		}
	}
}
