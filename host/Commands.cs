// The host's console: turns typed commands into touches, GUI clicks and key presses, runs the
// frames that follow, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

/// <summary>
/// Frames run after each command so that its effects, such as a loaded scene or a redrawn GUI, show
/// before the next command reads the screen; at the player's 30 frames to a simulated second, 5
/// frames are about 0.17 s.
/// </summary>
public static class Commands
{
	const int FramesAfterCommand = 5;

	// A player started anew at the main menu, its prefs in the given file (or the usual one).
	public static void Start(string prefsFile = null)
	{
		// Reset also resets PlayerPrefs, so the prefs file is set after it; the scenes must be
		// registered before LoadScene, which looks the name up and throws if it is missing.
		Player.Reset();
		if (prefsFile != null) PlayerPrefs.file = prefsFile;
		Scenes.Register();
		Player.LoadScene("MainMenu");
		Frames(FramesAfterCommand);
	}

	public static void Frames(int count)
	{
		// The loop stops as soon as the game quits, so the frames left over from a long wait are
		// not run.
		for (int i = 0; i < count && !Player.quit; i++) Player.Frame();
	}

	/// <summary>
	/// Parsed with the invariant culture so that "0.8" reads the same on any machine; a bad number
	/// throws FormatException, which Run reports.
	/// </summary>
	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Runs one command line; false once the program is to end.
	public static bool Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line runs no frames and only reports whether the game is still running.
		if (words.Length == 0) return !Player.quit;
		// rest is everything after the command word with its inner spaces kept, so "click New
		// game" gives "New game".
		string rest = line.Trim().Substring(words[0].Length).Trim();
		try
		{
			// Command words match in any case; arguments come from words, so extra spaces between
			// them do not matter.
			switch (words[0].ToLowerInvariant())
			{
				case "look": Look(); break;
				case "board": Board(); break;
				case "click": Click(words, rest); break;
				case "tap": Tap(words); break;
				case "drag": Drag(words); break;
				case "doubletap": DoubleTap(words); break;
				case "pinch": Pinch(F(words[1])); break;
				case "key":
					// Key and orientation names are parsed ignoring case, so "key escape" or
					// "orient portrait" work; an unknown name throws ArgumentException.
					Input.QueueKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
					Frames(FramesAfterCommand);
					break;
				case "orient":
					Input.deviceOrientation = (DeviceOrientation)Enum.Parse(typeof(DeviceOrientation), words[1], true);
					Frames(FramesAfterCommand);
					break;
				// Seconds become frames at 30 a second, rounded: "wait 0.8" runs 24 frames, "wait
				// 1" runs 30, and a negative time runs none.
				case "wait": Frames((int)Math.Round(F(words[1]) * 30)); break;
				// quit ends the loop at once, without running any frames.
				case "quit": return false;
				default: Console.WriteLine("unknown command: " + words[0]); break;
			}
		}
		catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException || e is OverflowException)
		{
			Console.WriteLine("bad or missing argument: " + line.Trim());
		}
		// This also catches a quit that the game itself asked for during the command's frames, as
		// when the main menu's Quit button is clicked.
		if (Player.quit) Console.WriteLine("the game quit");
		return !Player.quit;
	}

	static void Click(string[] words, string text)
	{
		Vector2 point;
		// Exactly two numbers after click name a screen point; anything else is taken as a
		// control's text.
		if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			&& float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
			point = new Vector2(x, y);
		else
		{
			// First an exact match on the control's text or its style name (so "click
			// CreditsButton" finds a control by style), then a case-insensitive match on text
			// alone; boxes and labels are never chosen.
			GUIControl control = GUI.lastFrame.FirstOrDefault(c => c.kind != "Box" && c.kind != "Label" && (c.text == text || c.style == text))
				?? GUI.lastFrame.FirstOrDefault(c => c.kind != "Box" && c.kind != "Label" && c.text != null && c.text.Equals(text, StringComparison.OrdinalIgnoreCase));
			if (control == null)
			{
				Console.WriteLine("no button shows " + text);
				return;
			}
			// The click lands on the control's centre: a rect at (285, 510) of size 240x84 gives
			// (405, 552).
			point = new Vector2(control.rect.x + control.rect.width / 2, control.rect.y + control.rect.height / 2);
		}
		GUI.QueueClick(point);
		Frames(FramesAfterCommand);
	}

	// A tile's point on the screen (touch coordinates: origin at the bottom-left)
	public static Vector2? ScreenPoint(string tile)
	{
		// Tiles are found by object name, so "g6" looks for "Tileg6"; a missing or destroyed tile,
		// or no main camera, prints the message and gives null.
		GameObject go = GameObject.Find("Tile" + tile);
		if (!go || !Camera.main)
		{
			Console.WriteLine("no tile " + tile);
			return null;
		}
		// The depth in WorldToScreenPoint's result is dropped when it converts to a Vector2.
		return Camera.main.WorldToScreenPoint(go.transform.position);
	}

	/// <summary>
	/// Reads a point either as two numbers, using two words, or as a tile name, using one; used
	/// tells Drag where its second point starts, so "drag 5 5 105 5" reads words 1-2 then 3-4, and
	/// "drag i12 k12" reads word 1 then word 2.
	/// </summary>
	static Vector2? Point(string[] words, int at, out int used)
	{
		if (words.Length > at + 1 && float.TryParse(words[at], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
			&& float.TryParse(words[at + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
		{
			used = 2;
			return new Vector2(x, y);
		}
		// A number with no second number after it is looked up as a tile name and fails with "no
		// tile"; no word at all gives null without a message.
		used = 1;
		return words.Length > at ? ScreenPoint(words[at]) : null;
	}

	static Touch Finger(int id, Vector2 position, Vector2 delta, TouchPhase phase)
	{
		return new Touch { fingerId = id, position = position, deltaPosition = delta, phase = phase };
	}

	static void Tap(string[] words)
	{
		Vector2? p = Point(words, 1, out _);
		if (p == null) return;
		Input.QueueTouches(Finger(0, p.Value, new Vector2(0, 0), TouchPhase.Began));
		for (int i = 0; i < 3; i++) // the finger rests a moment (about 0.1 s)
			Input.QueueTouches(Finger(0, p.Value, new Vector2(0, 0), TouchPhase.Stationary));
		Input.QueueTouches(Finger(0, p.Value, new Vector2(0, 0), TouchPhase.Ended));
		// Five touch sets were queued (Began, three Stationary, Ended), hence five frames on top
		// of the usual ones.
		Frames(5 + FramesAfterCommand);
	}

	static void DoubleTap(string[] words)
	{
		Vector2? p = Point(words, 1, out _);
		if (p == null) return;
		for (int i = 0; i < 2; i++)
		{
			Input.QueueTouches(Finger(0, p.Value, new Vector2(0, 0), TouchPhase.Began));
			Input.QueueTouches(Finger(0, p.Value, new Vector2(0, 0), TouchPhase.Ended));
		}
		// Two Began/Ended pairs on the same point make four touch sets, hence four extra frames.
		Frames(4 + FramesAfterCommand);
	}

	static void Drag(string[] words)
	{
		Vector2? from = Point(words, 1, out int used);
		Vector2? to = Point(words, 1 + used, out _);
		if (from == null || to == null) return;
		const int steps = 8;
		Input.QueueTouches(Finger(0, from.Value, new Vector2(0, 0), TouchPhase.Began));
		Vector2 last = from.Value;
		for (int i = 1; i <= steps; i++)
		{
			// Each of the 8 Moved touches covers another eighth of the way, with its delta taken
			// from the previous point: from (640, 300) to (640, 500) each step moves 25 pixels up
			// with delta (0, 25).
			Vector2 p = from.Value + (to.Value - from.Value) * ((float)i / steps);
			Input.QueueTouches(Finger(0, p, p - last, TouchPhase.Moved));
			last = p;
		}
		Input.QueueTouches(Finger(0, to.Value, new Vector2(0, 0), TouchPhase.Ended));
		// Began, eight Moved and Ended make steps + 2 touch sets.
		Frames(steps + 2 + FramesAfterCommand);
	}

	static void Pinch(float pixels)
	{
		const int steps = 8;
		// Integer division: a width of 1280 gives a centre x of 640.
		Vector2 c = new Vector2(Screen.width / 2, Screen.height / 2);
		// start is half the fingers' first distance apart. A spread starts them 200 apart, so
		// pinch 10 goes from 200 to 210; a squeeze beyond -100 starts them wider so that they end
		// 100 apart, so pinch -300 goes from 400 to 100.
		float start = Math.Max(100, 50 - pixels / 2); // fingers moving together stop short of each other
		Vector2 half = new Vector2(start, 0);
		Input.QueueTouches(Finger(0, c - half, new Vector2(0, 0), TouchPhase.Began), Finger(1, c + half, new Vector2(0, 0), TouchPhase.Began));
		for (int i = 1; i <= steps; i++)
		{
			// Each step moves each finger pixels/16 outward on its own side, finger 0 to the left
			// and finger 1 to the right, so their deltas are opposite.
			Vector2 spread = new Vector2(start + pixels / 2 * i / steps, 0);
			Vector2 step = new Vector2(pixels / 2 / steps, 0);
			Input.QueueTouches(Finger(0, c - spread, step * -1, TouchPhase.Moved), Finger(1, c + spread, step, TouchPhase.Moved));
		}
		Vector2 end = new Vector2(start + pixels / 2, 0);
		Input.QueueTouches(Finger(0, c - end, new Vector2(0, 0), TouchPhase.Ended), Finger(1, c + end, new Vector2(0, 0), TouchPhase.Ended));
		Frames(steps + 2 + FramesAfterCommand);
	}

	/// <summary>
	/// Drops the four-letter "Tile" prefix from the object name; a null or destroyed tile prints
	/// "-".
	/// </summary>
	static string TileName(Tile tile) { return tile ? tile.name.Substring(4) : "-"; }

	public static void Look()
	{
		Console.WriteLine("screen " + Screen.width + "x" + Screen.height + " " + Screen.orientation);
		foreach (GUIControl c in GUI.lastFrame)
			Console.WriteLine(c.kind + " \"" + c.text + "\" " + c.rect
				+ (c.style != null ? " style " + c.style : "")
				+ (c.selected ? " selected" : "")
				+ (c.color == Color.grey ? " grey" : ""));
		Tile[] tiles = (Tile[])UnityEngine.Object.FindObjectsOfType(typeof(Tile));
		// Only tiles whose renderer is on and has a material are listed, each with that material's
		// name, as in "g8 ValidTile".
		List<string> lit = tiles.Where(t => t.renderer.enabled && t.renderer.sharedMaterial != null)
			.Select(t => TileName(t) + " " + t.renderer.sharedMaterial.name).ToList();
		if (lit.Count > 0) Console.WriteLine("tiles lit: " + string.Join(", ", lit));
		foreach (Piece p in (Piece[])UnityEngine.Object.FindObjectsOfType(typeof(Piece)))
		{
			Material[] m = p.renderer.materials;
			// A live piece counts as raised when it stands more than 0.1 above its tile; only
			// raised pieces and pieces with a second material are printed.
			bool raised = p.tile && p.alive && p.transform.position.y > p.tile.transform.position.y + 0.1f;
			if (p.alive && (m.Length > 1 || raised))
				Console.WriteLine("piece " + p.army + " " + p.name + " on " + TileName(p.tile)
					+ (m.Length > 1 ? " with " + m[1].name : "") + (raised ? " raised" : ""));
		}
		foreach (Marker marker in (Marker[])UnityEngine.Object.FindObjectsOfType(typeof(Marker)))
			if (marker.isBlinking) Console.WriteLine("blinking marker: " + marker.name);
		foreach (LastMoveIndicator i in (LastMoveIndicator[])UnityEngine.Object.FindObjectsOfType(typeof(LastMoveIndicator)))
			if (i.renderer.enabled) Console.WriteLine("last move indicator: " + TileAt(i.start) + " to " + TileAt(i.end));
		if (UnityEngine.Object.FindObjectOfType(typeof(Loading))) Console.WriteLine("loading cube shown");
		OrbitCam cam = (OrbitCam)UnityEngine.Object.FindObjectOfType(typeof(OrbitCam));
		if (Camera.main)
			Console.WriteLine("camera at " + Camera.main.transform.position
				+ (cam && cam.target ? " looking at " + cam.target.name + " " + cam.target.position : ""));
		MenuBGModel model = (MenuBGModel)UnityEngine.Object.FindObjectOfType(typeof(MenuBGModel));
		if (model) Console.WriteLine("menu model turned " + model.transform.eulerAngles.y.ToString("0") + " degrees");
		FPS fps = (FPS)UnityEngine.Object.FindObjectOfType(typeof(FPS));
		if (fps) Console.WriteLine("FPS " + fps.GetFPS());
	}

	static string TileAt(Vector3 position)
	{
		// Nearest on the ground plane: y is ignored, squared distances are compared, and on a tie
		// the first tile found is kept; with no tiles the result is "-".
		Tile nearest = null;
		float best = float.MaxValue;
		foreach (Tile t in (Tile[])UnityEngine.Object.FindObjectsOfType(typeof(Tile)))
		{
			Vector3 d = t.transform.position - position;
			float dist = d.x * d.x + d.z * d.z;
			if (dist < best) { best = dist; nearest = t; }
		}
		return TileName(nearest);
	}

	public static void Board()
	{
		// Pieces that are eliminated but still shown on a tile are listed with "(out)"; hidden
		// pieces and pieces with no tile are left out.
		foreach (Piece p in (Piece[])UnityEngine.Object.FindObjectsOfType(typeof(Piece)))
			if ((p.alive || p.aliveButEliminated) && p.tile && p.renderer.enabled)
				Console.WriteLine(p.army + " " + p.name + " " + TileName(p.tile) + (p.aliveButEliminated ? " (out)" : ""));
	}
}
