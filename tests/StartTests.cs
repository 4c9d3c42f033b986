/*
 * Each test starts a fresh player through a Session with its own prefs, sends console commands and
 * checks the printed text. The tests cover the main menu in English and French, the refusal of bad
 * command arguments, the starting board and turn, and a pawn moved by touch followed by the two
 * AIs' replies.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuShowsItsButtonsInEnglish()
	{
		using Session s = new Session();
		string screen = s.Look();
		foreach (string button in new[] { "New game", "Options", "Rules", "Quit", "Buy the full version" })
			Assert.Contains("Button \"" + button + "\"", screen);
	}

	[Fact]
	public void MainMenuIsInFrenchUnderAFrenchCulture()
	{
		// The culture is saved and restored in finally, so later tests see the former culture even
		// when an assertion fails.
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
		try
		{
			using Session s = new Session();
			string screen = s.Look();
			Assert.Contains("Button \"Nouvelle partie\"", screen);
			Assert.Contains("Button \"Quitter\"", screen);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	// the console's commands with an argument missing or not understood
	[Fact]
	public void ACommandWithAMissingOrWrongArgumentIsRefusedAndTheProgramGoesOn()
	{
		using Session s = new Session();
		// Each command either lacks its argument or has one not understood; the last check shows
		// the menu still works afterwards.
		foreach (string command in new[] { "pinch", "pinch far", "key", "key Q1", "orient", "orient sideways", "wait", "wait long" })
			Assert.Contains("bad or missing argument: " + command, s.Run(command));
		Assert.Contains("Button \"Play\"", s.Run("click New game", "look"));
	}

	[Fact]
	public void PlayLoadsTheBoardWithWhiteToPlay()
	{
		using Session s = new Session();
		GameLogic game = s.NewGame();
		string[] board = s.Run("board").Split('\n', System.StringSplitOptions.RemoveEmptyEntries);
		Assert.Equal(72, board.Length);
		Assert.Contains("White King j1", board);
		Assert.Contains("Black King q24", board);
		Assert.Contains("Grey King b23", board);
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());
		Assert.Contains("blinking marker: WhiteMarker", s.Look());
	}

	[Fact]
	public void APawnMovedByTouchThenBlackAndGreyAnswer()
	{
		using Session s = new Session();
		s.NewGame();
		// Tapping the White pawn on g6 marks the tiles it may reach.
		string screen = s.Run("tap g6", "look");
		Assert.Contains("g8 ValidTile", screen);
		Assert.Contains("g10 ValidTile", screen);
		Assert.Contains("g12 ValidTile", screen);
		Assert.Contains("Box \"Play this move?\"", s.Run("tap g10", "look"));
		// The AI moves are not fixed, so only the army of each later move is checked.
		string played = s.Run("click Yes", "wait 15");
		Assert.Contains("Performing move Pawn1-White from Tileg6 to Tileg10", played);
		Assert.Contains("-Black from", played);
		Assert.Contains("-Grey from", played);
		Assert.Contains("White Pawn1 g10", s.Run("board"));
	}
}
