using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A player started anew through the host, with prefs of its own; what it prints is kept.
public sealed class Session : IDisposable
{
	readonly TextWriter console = Console.Out;
	readonly StringWriter output = new StringWriter();
	public readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");

	public Session(bool pastFirstRun = true)
	{
		Console.SetOut(output);
		if (pastFirstRun) File.WriteAllText(prefs, "firstTime=0\n");
		Commands.Start(prefs);
	}

	// A new run of the program on the same prefs
	public void Restart() { Commands.Start(prefs); }

	// Runs the commands and returns what they printed
	public string Run(params string[] commands)
	{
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

	public void Dispose()
	{
		Console.SetOut(console);
		IABAndroid.answersPaid = false;
		File.Delete(prefs);
	}
}
