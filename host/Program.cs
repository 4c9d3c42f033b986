// The console player: starts at the main menu and reads commands, one a line, from standard input.
using System;

public static class Program
{
	public static void Main(string[] args)
	{
		Commands.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
			if (!Commands.Run(line)) break;
	}
}
