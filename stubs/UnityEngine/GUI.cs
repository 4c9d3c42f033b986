// A stand-in for the Unity engine: the immediate-mode GUI. It draws nothing; it records every
// control drawn in a frame so that the host can print the screen, and hands a queued click to
// the first Button, Toolbar cell or slider whose rect holds it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIStyle
	{
		public string name;
		/// <summary>
		/// In this stub a string becomes a new style that carries only the name; Unity instead
		/// looks the name up in the current GUI.skin.
		/// </summary>
		public static implicit operator GUIStyle(string name) { return new GUIStyle { name = name }; }
	}

	// one control drawn in the last frame
	public class GUIControl
	{
		public string kind;
		public string text;
		public Rect rect;
		public string style;
		public Color color;
		public bool selected;
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static Color color = Color.white;
		static Vector2? click;
		static readonly Stack<Vector2> offsets = new Stack<Vector2>();
		static List<GUIControl> drawing = new List<GUIControl>();
		public static List<GUIControl> lastFrame { get; private set; } = new List<GUIControl>();

		// the host's click, in GUI coordinates (from the top-left), for the next frame
		public static void QueueClick(Vector2 point) { click = point; }

		internal static void Reset() { click = null; drawing = new List<GUIControl>(); lastFrame = new List<GUIControl>(); color = Color.white; }
		internal static void BeginFrame() { drawing = new List<GUIControl>(); offsets.Clear(); color = Color.white; }
		internal static void EndFrame() { lastFrame = drawing; click = null; }

		static GUIControl Record(string kind, Rect rect, string text, GUIStyle style)
		{
			if (offsets.Count > 0)
			{
				Vector2 o = offsets.Peek();
				rect = new Rect(rect.x + o.x, rect.y + o.y, rect.width, rect.height);
			}
			GUIControl c = new GUIControl { kind = kind, rect = rect, text = text, style = style?.name, color = color };
			drawing.Add(c);
			return c;
		}

		static bool Clicked(Rect rect)
		{
			if (click.HasValue && rect.Contains(click.Value))
			{
				click = null;
				return true;
			}
			return false;
		}

		static string Name(Texture t) { return t ? t.name : string.Empty; }

		public static void Box(Rect rect, string text) { Record("Box", rect, text, null); }
		public static void Box(Rect rect, string text, GUIStyle style) { Record("Box", rect, text, style); }
		public static void Label(Rect rect, string text) { Record("Label", rect, text, null); }
		public static void Label(Rect rect, string text, GUIStyle style) { Record("Label", rect, text, style); }
		public static void Label(Rect rect, Texture image) { Record("Image", rect, Name(image), null); }

		public static bool Button(Rect rect, string text) { return Button(rect, text, null); }
		public static bool Button(Rect rect, Texture image) { return Button(rect, Name(image), null); }
		public static bool Button(Rect rect, string text, GUIStyle style)
		{
			GUIControl c = Record("Button", rect, text, style);
			return Clicked(c.rect);
		}

		public static int Toolbar(Rect rect, int selected, string[] texts, GUIStyle style)
		{
			float w = rect.width / texts.Length;
			int result = selected;
			for (int i = 0; i < texts.Length; i++)
			{
				GUIControl c = Record("Toolbar", new Rect(rect.x + i * w, rect.y, w, rect.height), texts[i], style);
				c.selected = i == selected;
				if (Clicked(c.rect)) result = i;
			}
			return result;
		}
		public static int Toolbar(Rect rect, int selected, string[] texts) { return Toolbar(rect, selected, texts, null); }

		public static float HorizontalSlider(Rect rect, float value, float left, float right)
		{
			GUIControl c = Record("Slider", rect, value.ToString("0.##"), null);
			if (click.HasValue && c.rect.Contains(click.Value))
			{
				value = left + Mathf.Clamp01((click.Value.x - c.rect.x) / c.rect.width) * (right - left);
				click = null;
			}
			return value;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			// Unity keeps the scroll position within the content
			scrollPosition.y = Mathf.Clamp(scrollPosition.y, 0, Mathf.Max(viewRect.height - position.height, 0));
			Record("ScrollView", position, scrollPosition.y.ToString("0"), null);
			Vector2 o = offsets.Count > 0 ? offsets.Peek() : new Vector2(0, 0);
			offsets.Push(new Vector2(o.x + position.x - scrollPosition.x, o.y + position.y - scrollPosition.y));
			return scrollPosition;
		}
		public static void EndScrollView() { offsets.Pop(); }
	}
}
