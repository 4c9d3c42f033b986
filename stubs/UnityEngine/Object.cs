// A stand-in for the Unity engine: objects, game objects, components and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string objectName;
		internal bool destroyed;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = !a, bNull = !b;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object other ? this == other : o == null && !this; }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives just the name, while Unity's ToString adds the type in parentheses after it.
		/// </summary>
		public override string ToString() { return this ? name : "null"; }

		public static Object Instantiate(Object original)
		{
			// Any original that is not a GameObject comes back as the same instance in this stub,
			// whereas Unity returns a new clone of it.
			return original is GameObject go ? Player.Clone(go, null, null) : original;
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Player.Clone((GameObject)original, position, rotation);
		}
		public static void Destroy(Object obj) { Player.DestroyAtEndOfFrame(obj); }
		public static void DestroyImmediate(Object obj) { Player.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj as GameObject ?? (obj as Component).gameObject;
			go.keptOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return Player.SceneComponents().FirstOrDefault(type.IsInstanceOfType);
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			Component[] found = Player.SceneComponents().Where(type.IsInstanceOfType).ToArray();
			Array array = Array.CreateInstance(type, found.Length);
			Array.Copy(found, array, found.Length);
			return (Object[])array;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool keptOnLoad;
		internal bool isPrefab;
		public int layer;
		public string tag = "Untagged";

		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Player.objects.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public GameObject gameObject { get { return this; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			Player.Created(c);
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => c && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
		public Component GetComponent(string typeName)
		{
			return components.FirstOrDefault(c =>
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
					if (t.Name == typeName) return (bool)c;
				return false;
			});
		}

		public static GameObject Find(string name)
		{
			// Compares the whole name only, where Unity also accepts a slash-separated path to a
			// child.
			return Player.SceneObjects().FirstOrDefault(o => o.name == name);
		}
		public static GameObject FindWithTag(string tag)
		{
			// An undefined tag finds nothing in this stub, where Unity throws.
			return Player.SceneObjects().FirstOrDefault(o => o.tag == tag);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public AudioSource audio { get { return gameObject.audio; } }
		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public Component GetComponent(string typeName) { return gameObject.GetComponent(typeName); }

		// what Instantiate copies besides the public fields
		internal virtual void CopyFrom(Component original) { }
	}

	public class Behaviour : Component
	{
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Player.StartCoroutine(this, routine);
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingFor;
		internal double resumeTime;
		internal int lastFrame = -1;
		internal bool done;
	}

	public class AsyncOperation : YieldInstruction
	{
	}

	public class Transform : Component
	{
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		/// <summary>
		/// There is no parent hierarchy in this stub, so local rotation is the same as world
		/// rotation, unlike Unity.
		/// </summary>
		public Quaternion localRotation { get { return rotation; } set { rotation = value; } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		internal override void CopyFrom(Component original)
		{
			position = ((Transform)original).position;
			rotation = ((Transform)original).rotation;
		}
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
		public Material(string name) { this.name = name; }
		public Material(Material source) : this(source.name)
		{
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Texture : Object
	{
		public Texture(string name) { this.name = name; }
	}

	public class TextAsset : Object
	{
		public string text { get; }
		public TextAsset(string name, string text) { this.name = name; this.text = text; }
	}

	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class GUISkin : Object
	{
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		Material[] shared = new Material[0];
		bool ownsMaterial;

		// Unity gives each renderer its own copy of its first material once it is asked for
		public Material material
		{
			get
			{
				if (shared.Length == 0) return null;
				if (!ownsMaterial)
				{
					shared[0] = new Material(shared[0]);
					ownsMaterial = true;
				}
				return shared[0];
			}
			set { materials = new Material[] { value }; ownsMaterial = false; }
		}

		public Material[] materials
		{
			get { return (Material[])shared.Clone(); }
			set { ownsMaterial = ownsMaterial && value.Length > 0 && shared.Length > 0 && value[0] == shared[0]; shared = (Material[])value.Clone(); }
		}

		public Material sharedMaterial { get { return shared.Length > 0 ? shared[0] : null; } }

		internal override void CopyFrom(Component original)
		{
			Renderer r = (Renderer)original;
			enabled = r.enabled;
			shared = (Material[])r.shared.Clone();
		}
	}

	public class AudioSource : Component
	{
		public AudioClip clip;
		/// <summary>
		/// Only logs the clip name in this stub; Unity plays the clip.
		/// </summary>
		public void Play() { Debug.Log("sound: " + (clip ? clip.name : "none")); }
		internal override void CopyFrom(Component original) { clip = ((AudioSource)original).clip; }
	}
}
