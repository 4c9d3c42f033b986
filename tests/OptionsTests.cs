/*
 * Drives a Session through menu clicks, then checks the screen text and GameLogic fields: options
 * open and close from both menus, and the move confirmation, skin and playable-piece choices take
 * effect and last.
 */
using UnityEngine;
using Xunit;

public class OptionsTests
{
	[Fact]
	public void OptionsOpenAndCloseFromBothMenus()
	{
		using Session s = new Session();
		Assert.Contains("Box \"Options\"", s.Run("click Options", "look"));
		Assert.Contains("Button \"New game\"", s.Run("click Back", "look"));

		s.NewGame();
		// The in-game options add the indication toggles, and Back must lead to the in-game menu,
		// with Resume, rather than to the main menu.
		string options = s.Run("click Menu", "click Options", "look");
		Assert.Contains("Label \"Show enemy moves\"", options);
		Assert.Contains("Label \"Show playable pieces\"", options);
		Assert.Contains("Button \"Resume\"", s.Run("click Back", "look"));
	}

	[Fact]
	public void MoveConfirmationOffMovesAtOnceAndLastsToTheNextGame()
	{
		using Session s = new Session();
		s.Run("click Options", "click Off", "click Back");
		GameLogic game = s.NewGame();
		Assert.False(game.needMoveConfirmation);
		Assert.DoesNotContain("Play this move?", s.Run("tap g6", "tap g10", "look"));
		Assert.Contains("White Pawn1 g10", s.Run("board"));

		// Quitting and starting another game shows the setting outlives the game it was changed
		// in.
		s.Run("click Menu", "click Quit", "click Yes");
		Assert.False(s.NewGame().needMoveConfirmation);
	}

	[Fact]
	public void SkinTwoRenamesTheArmiesInTheNewGameBox()
	{
		using Session s = new Session();
		s.Run("click Options", "click Wood", "click Back");
		Assert.Contains("Label \"Gold: \"", s.Run("click New game", "look"));
		// The skin choice is stored in PlayerPrefs under skinValue, with Wood stored as 2.
		Assert.Equal(2, PlayerPrefs.GetInt("skinValue"));
	}

	[Fact]
	public void PlayablePiecesShownInAnEasyGameAndClearedWhenTurnedOff()
	{
		using Session s = new Session();
		GameLogic game = s.NewGame();
		Assert.Contains("g6 CurrentPlayerMovablePiecesTile", s.Look());
		s.Run("click Menu", "click Options");
		// Index 3 picks the fourth Off button on the options screen, the one whose effect is
		// asserted next.
		s.ClickNth("Off", 3);
		Assert.False(game.needPlayablePiecesIndications);
		// Turning the flag off is not enough: after resuming, the tiles must lose their marking
		// too.
		Assert.DoesNotContain("CurrentPlayerMovablePiecesTile", s.Run("click Back", "click Resume", "look"));
	}
}
