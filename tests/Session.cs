using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player started anew through the host, with prefs of its own; what it prints is kept.
public sealed class Session : IDisposable
{
	/// <summary>
	/// The real Console.Out, so that Dispose can hand console output back once this session is
	/// done.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

	public Session(bool pastFirstRun = true)
	{
		// Redirected before Start, so what the player prints while starting up is kept too.
		Console.SetOut(output);
		// Without pastFirstRun the prefs file is never written, and the player starts on prefs of
		// its own making.
		if (pastFirstRun) File.WriteAllText(prefs, "firstTime=0\n");
		Commands.Start(prefs);
	}

	// A new run of the program on the same prefs
	public void Restart() { Commands.Start(prefs); }

	// Runs the commands and returns what they printed
	public string Run(params string[] commands)
	{
		// Only the text these commands print is returned, while Printed still holds everything
		// from the start.
		int start = output.GetStringBuilder().Length;
		foreach (string c in commands) Commands.Run(c);
		return output.ToString().Substring(start);
	}

	public string Look() { return Run("look"); }

	// All that was printed so far
	public string Printed { get { return output.ToString(); } }

	public static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	// From the main menu into a free game against the two easy AIs
	public GameLogic NewGame()
	{
		Run("click New game", "click Play", "wait 5");
		return Find<GameLogic>();
	}

	// A GUI click on the n-th control of the last frame that shows the text
	public string ClickNth(string text, int n)
	{
		// Labels and Boxes may carry the same text as a button, so they are left out. ElementAt
		// throws when fewer than n+1 controls match.
		GUIControl c = GUI.lastFrame.Where(g => g.text == text && g.kind != "Label" && g.kind != "Box").ElementAt(n);
		return Run("click " + (c.rect.x + c.rect.width / 2) + " " + (c.rect.y + c.rect.height / 2));
	}

	// The store answers paid (a test's own call) and the player buys the full version
	public void BuyFullVersion()
	{
		IABAndroid.answersPaid = true;
		Run("click Buy the full version", "wait 1");
	}

	// From the main menu into a game of the full version: the mode, who plays each army, the AIs' difficulty
	public GameLogic NewGame(E_GameMode mode, bool whiteAI, bool blackAI, bool greyAI, int difficulty = 0)
	{
		Run("click New game", mode == E_GameMode.LastManStanding ? "click Last man standing" : "click First blood");
		// the player toolbars are drawn White, Grey, Black
		ClickNth(whiteAI ? "AI" : "Human", 0);
		ClickNth(greyAI ? "AI" : "Human", 1);
		ClickNth(blackAI ? "AI" : "Human", 2);
		GUIControl slider = GUI.lastFrame.FirstOrDefault(g => g.kind == "Slider");
		// When no slider is drawn, the difficulty is ignored.
		if (slider != null)
			Run("click " + (slider.rect.x + 1 + (slider.rect.width - 2) * difficulty / 2f) + " " + (slider.rect.y + slider.rect.height / 2));
		Run("click Play", "wait 5");
		return Find<GameLogic>();
	}

	public void Dispose()
	{
		Console.SetOut(console);
		// The flag is static, so it is cleared or the next session would start paid.
		IABAndroid.answersPaid = false;
		File.Delete(prefs);
	}
}
