using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameMenuTests
{
	// The line of the screen that shows the control
	static string Line(string screen, string control)
	{
		// First throws when no line starts with the control, which fails the test.
		return screen.Split('\n').First(l => l.StartsWith(control));
	}

	// The board, one piece a line, in a fixed order
	static string Board(Session s)
	{
		// Sorted so that two boards compare equal whatever order the pieces are printed in.
		return string.Join("\n", s.Run("board").Split('\n', StringSplitOptions.RemoveEmptyEntries).OrderBy(l => l));
	}

	// The clock of each army as shown (White, Black, Grey)
	static float[] Clocks()
	{
		// Read from the frame last drawn, so it is called after the session has run a frame.
		GUIControl[] labels = GUI.lastFrame.Where(c => c.kind == "Label" && c.style == "ClockLabel").ToArray();
		// drawn: the three names (White, Grey, Black), then the times of White, Black and Grey
		return labels.Skip(3).Select(c => float.Parse(c.text, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
	}

	[Fact]
	public void InGameMenuCancelsTheLastRoundOpensOptionsResumesAndQuitsAfterConfirmation()
	{
		using Session s = new Session();
		GameLogic game = s.NewGame();
		string start = Board(s);
		// Before any move there is nothing to cancel.
		Assert.EndsWith(" grey", Line(s.Run("click Menu", "look"), "Button \"Cancel last move\""));
		// Fifteen seconds let both AIs answer White's move.
		s.Run("click Resume", "tap g6", "tap g10", "click Yes", "wait 15");
		Assert.NotEqual(start, Board(s));

		string menu = s.Run("click Menu", "look");
		Assert.DoesNotContain("grey", Line(menu, "Button \"Cancel last move\""));
		// In a game with AIs conceding is greyed; without them it is not.
		Assert.EndsWith(" grey", Line(menu, "Button \"Concede\""));
		// One cancel takes back White's move and both AIs' answers: the board is at the start
		// again, with White to play.
		s.Run("click Cancel last move", "wait 10");
		Assert.Equal(start, Board(s));
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());

		Assert.Contains("Box \"Options\"", s.Run("click Menu", "click Options", "look"));
		Assert.Contains("Box \"Menu\"", s.Run("click Back", "look"));
		string resumed = s.Run("click Resume", "tap g6", "look");
		Assert.DoesNotContain("Box \"Menu\"", resumed);
		Assert.Contains("g10 ValidTile", resumed);

		Assert.Contains("Label \"Leave this game?\"", s.Run("click Menu", "click Quit", "look"));
		Assert.Contains("Box \"Menu\"", s.Run("click No", "look"));
		// Quit asks first; No returns to the menu, Yes leaves, and a second lets the main menu
		// come.
		Assert.Contains("Button \"New game\"", s.Run("click Quit", "click Yes", "wait 1", "look"));
	}

	[Fact]
	public void ConcedeInAGameWithoutAIPutsTheArmyOutAndBlackPlays()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		GameLogic game = s.NewGame(E_GameMode.LastManStanding, false, false, false);
		Assert.DoesNotContain("grey", Line(s.Run("click Menu", "look"), "Button \"Concede\""));
		Assert.Contains("Box \"Checkmate! An army is out of the game.\"", s.Run("click Concede", "look"));
		s.Run("click OK", "wait 3");
		string board = s.Run("board");
		Assert.DoesNotContain("White King", board);
		Assert.Contains("White Pawn1 g6 (out)", board);
		Assert.Contains("Black King q24", board);
		Assert.False(game.gameOver);
		Assert.Contains("blinking marker: BlackMarker", s.Look());
	}

	[Fact]
	public void ClocksInAGameWithoutAIRunOnlyForTheArmyToPlay()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		s.NewGame(E_GameMode.FirstBlood, false, false, false);
		string screen = s.Run("wait 2", "look");
		foreach (string name in new[] { "White: ", "Black: ", "Grey: " })
			Assert.Contains("Label \"" + name + "\"", screen);
		float[] t = Clocks();
		Assert.True(t[0] >= 2, "White's clock runs on its turn: " + t[0]);
		// Black and Grey have not had a turn, so their clocks still read 0.
		Assert.Equal(0, t[1]);
		Assert.Equal(0, t[2]);

		s.Run("tap g6", "tap g10", "click Yes", "wait 3");
		float[] u = Clocks();
		s.Run("wait 2");
		float[] v = Clocks();
		// White's clock stands still while Black plays; 1.9 rather than 2 leaves room for the
		// frames' rounding.
		Assert.Equal(u[0], v[0]);
		Assert.True(v[1] >= u[1] + 1.9f, "Black's clock runs on its turn: " + u[1] + " then " + v[1]);
		Assert.Equal(0, v[2]);
	}

	[Fact]
	public void KeyUTakesBackTheLastMoveAndKeyEEndsTheTurn()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		GameLogic game = s.NewGame(E_GameMode.FirstBlood, false, false, false);
		string start = Board(s);
		s.Run("tap g6", "tap g10", "click Yes", "wait 3");
		Assert.Contains("White Pawn1 g10", Board(s));
		Assert.Equal(E_Army.Black, game.GetCurrentPlayer());

		// Taken back while Black is to play: White's pawn returns and White plays again.
		s.Run("key U", "wait 5");
		Assert.Equal(start, Board(s));
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());
		Assert.Contains("blinking marker: WhiteMarker", s.Look());

		// Ending the turn without a move leaves the board as it was and passes to Black.
		s.Run("key E", "wait 5");
		Assert.Equal(start, Board(s));
		Assert.Equal(E_Army.Black, game.GetCurrentPlayer());
		Assert.Contains("blinking marker: BlackMarker", s.Look());
	}

	[Fact]
	public void KeyOGivesGreyToAnAIAndKeyPHandsItBackToThePlayer()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		GameLogic game = s.NewGame(E_GameMode.FirstBlood, false, false, false);
		// O hands Grey to the AI before White and Black play one move each.
		s.Run("key O", "tap g6", "tap g10", "click Yes", "wait 3", "tap p17", "tap o16", "click Yes");
		// P is read while the AI's army is to play and inputs are on: the frame between the AI's choice and its move
		for (int frame = 0; frame < 300 && !(game.GetCurrentPlayer() == E_Army.Grey && game.allowGameInputs); frame++)
			s.Run("wait 0.034");
		string played = s.Run("key P");
		// Grey's move may be a castle, after which every piece's moves are computed again: wait until White may play
		for (int wait = 0; wait < 100 && (game.isLoading || !game.allowGameInputs || game.GetCurrentPlayer() != E_Army.White); wait++)
			played += s.Run("wait 0.2");
		Assert.Contains("-Grey from", played);
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());

		played = s.Run("tap i6", "tap i8", "click Yes", "wait 3", "tap o16", "tap n15", "click Yes", "wait 5");
		// Grey is the player's again: no AI line is printed while White and Black play, and Grey
		// is left to play.
		Assert.DoesNotContain("AIPlayer", played);
		Assert.Equal(E_Army.Grey, game.GetCurrentPlayer());
		Assert.Contains("blinking marker: GreyMarker", s.Look());
	}

	[Fact]
	public void AIsAtEachDifficultyPlayLegalMovesUntilTheGameEnds()
	{
		for (int difficulty = 0; difficulty < 3; difficulty++)
		{
			// the game has no draw rule: when the armies are left without the pieces to mate, it goes on; then another game
			bool ended = false;
			for (int game = 0; game < 3 && !ended; game++)
				ended = PlayAgainstTwoAIs(difficulty, new Random(difficulty * 3 + game));
			Assert.True(ended, "no game ended at difficulty " + difficulty);
		}
	}

	// White (played here) against Black and Grey AIs: each AI move is one of the game's valid moves when played; true once the game is over
	static bool PlayAgainstTwoAIs(int difficulty, Random random)
	{
		using Session s = new Session();
		s.BuyFullVersion();
		MovesWithoutConfirmation(s);
		GameLogic game = s.NewGame(E_GameMode.FirstBlood, false, true, true, difficulty);
		string[] legal = null;
		Move last = null;
		int aiMoves = 0, still = 0;
		while (!game.gameOver)
		{
			// Without a draw rule a game may never end; after 200 AI moves it is given up as not
			// ended.
			if (aiMoves == 200)
				return false;
			s.Run("wait 0.034");
			Move played = game.movesHistory.Count > 0 ? game.movesHistory.Last.Value : null;
			// Frames since the last new move; 600 frames of 0.034 seconds come to about twenty
			// seconds.
			still = played == last ? still + 1 : 0;
			Assert.True(still < 600, "the game stands still at difficulty " + difficulty);
			// The legal moves were taken on the frame the AI chose; the move that then appears
			// must be one of them.
			if (legal != null && played != last)
			{
				Assert.Contains(Name(played), legal);
				legal = null;
				aiMoves++;
			}
			// the AI has chosen (inputs are on again): its move is played on the next frame
			else if (game.IsCurrentPlayerAI() && game.allowGameInputs && played == last)
				legal = MovesOf(game, game.GetCurrentPlayer()).Select(Name).ToArray();
			last = played;
			// A promotion waits for its choice; the queen is taken so the game goes on.
			if (game.isPromoting)
				s.Run("click QueenThumb");
			else if (!game.IsCurrentPlayerAI() && game.allowGameInputs && !game.gameOver)
				PlayWhite(game, s, random);
		}
		Assert.True(aiMoves > 0);
		Assert.Contains("Button \"Main menu\"", s.Run("wait 1", "look"));
		return true;
	}

	static string Name(Move m) { return m.piece.name + "-" + m.piece.army + " from " + m.startTile.name + " to " + m.endTile.name; }

	static List<Move> MovesOf(GameLogic game, E_Army army)
	{
		return game.pieces.Where(p => p.army == army && p.alive).SelectMany(p => p.validMoves).ToList();
	}

	// White takes nothing: its king walks towards the nearest enemy king, or else a piece goes where an enemy can take it
	static void PlayWhite(GameLogic game, Session s, Random random)
	{
		List<Move> moves = MovesOf(game, E_Army.White);
		// If every move takes, one of them is played anyway.
		if (moves.Any(m => !m.killedPiece))
			moves = moves.Where(m => !m.killedPiece).ToList();
		King[] enemies = game.kings.Where(k => k.alive && k.army != E_Army.White).ToArray();
		Func<Tile, float> distance = t => enemies.Min(k => (k.transform.position - t.transform.position).magnitude);
		Move move = moves.Where(m => m.piece == game.whiteKing && distance(m.endTile) < distance(m.startTile)).OrderBy(m => distance(m.endTile)).FirstOrDefault();
		if (move == null)
		{
			List<Move> others = moves.Where(m => m.piece != game.whiteKing).ToList();
			List<Move> offered = others.Where(m => m.endTile.piecesAbleToAttackHere.Any(p => p.army != E_Army.White)).ToList();
			// A piece offered to an enemy first, else any move but the king's, else the king's own
			// moves.
			List<Move> choice = offered.Count > 0 ? offered : others.Count > 0 ? others : moves;
			move = choice[random.Next(choice.Count)];
		}
		// Tile names carry a four-letter prefix: "Tileg6" is tapped as "g6".
		s.Run("tap " + move.startTile.name.Substring(4));
		// a piece that the move takes stands raised once the mover is selected: the tap lands on it there, not on what stands before its tile
		string end = move.endTile.name.Substring(4);
		if (move.endTile.piece)
		{
			Vector3 taken = Camera.main.WorldToScreenPoint(move.endTile.piece.transform.position);
			// The tap goes to the raised piece's screen point, given as "x y".
			end = taken.x + " " + taken.y;
		}
		s.Run("tap " + end);
	}

	[Fact]
	public void AnEnPassantWhosePawnWasTakenMeanwhileLeavesTheGameGoingOn()
	{
		using Session s = new Session();
		GameLogic game = GameOfThreePlayersWithoutConfirmation(s);
		// Grey's pawn walks to i10 while White and Black make room
		foreach (string move in new[] { "m6 m8", "o18 l15", "c16 f13", "m8 m10", "p17 o16", "f13 g12", "m10 m12", "p19 o18", "g12 h11", "m12 m14", "o16 n15", "h11 i10" })
			Assert.Contains(" to Tile" + move.Split(' ')[1] + " ", Play(game, s, move));
		// White's pawn jumps past it: Grey may take it en passant on k10, but Black takes it first
		Assert.Contains("Pawn12 will be able to move en passant on Tilek10", Play(game, s, "k6 k12"));
		Assert.Contains("kill Pawn9", Play(game, s, "l15 k12"));
		Assert.Equal(E_Army.Grey, game.GetCurrentPlayer());
		string screen = s.Run("tap i10", "look");
		Assert.Contains("blinking marker: GreyMarker", screen);
		Assert.DoesNotContain("k10 ValidTile", screen);
	}

	[Fact]
	public void AnAIThatPlaysTheSameMoveTooOftenLooksForAnotherOne()
	{
		using Session s = new Session();
		GameLogic game = GameOfThreePlayersWithoutConfirmation(s);
		// White's king walks up to Grey's rook
		foreach (string move in ("j1 j3,n23 k20,f25 g24,i6 i8,o18 l15,f23 g22,j3 i6,p19 m16,e26 f25,i6 j9,m24 j21,c16 f13,j9 h9,p17 m14,"
			+ "e20 g18,h9 g12,m26 j23,g24 h23,g12 g14,n21 k18,f25 f15,g14 i14,h23 j23,i14 i16,k20 j23,f15 h17,i16 h17,b17 e14,h17 g18,"
			+ "e14 d15,g18 f15,d15 f17,f15 g14,f17 e16").Split(','))
			Play(game, s, move);
		// Grey to the AI; White's king and Grey's rook check each other in turn, Black waits
		s.Run("key O");
		string played = Play(game, s, "g14 f13");
		foreach (string move in new[] { "f13 f15", "f15 f13", "f13 f15", "f15 f13", "f13 f15" })
			played += Play(game, s, move);
		// The rook shuttles between e16 and d15 five times in a row.
		Assert.Equal(5, played.Split('\n').Count(l => l.StartsWith("Performing move Rook3-Grey from Tilee16 to Tiled15") || l.StartsWith("Performing move Rook3-Grey from Tiled15 to Tilee16")));
		// Substring throws if the warning was never printed, failing the test there.
		string after = played.Substring(played.IndexOf("PLAYED TOO MANY TIMES THE SAME MOVE CONSECUTIVELY"));
		string next = after.Split('\n').First(l => l.StartsWith("Performing move"));
		Assert.StartsWith("Performing move Rook3-Grey from Tiled15 to ", next);
		// The rook's next move leaves d15 for a tile other than e16.
		Assert.DoesNotContain("to Tilee16", next);
	}

	[Fact]
	public void AHardAIInCheckWhoseRandomAnswersAreAllCoveredStillPlays()
	{
		using Session s = new Session();
		GameLogic game = GameOfThreePlayersWithoutConfirmation(s);
		foreach (string move in ("g6 g8,m24 j21,d17 g14,i6 i12,n21 m20,f25 g24,m6 m12,o18 m16,g14 g12,m12 l13,m26 l25,a18 d17,j7 j13,p19 o18,"
			+ "e22 f21,j5 j7,r19 l19,f21 g20,k2 i8,o20 n19,c26 e22,j3 j5,q22 r19,c22 b23,j7 j9,l19 k16,c16 d15,h3 j7,l25 k24,d19 g16").Split(','))
			Play(game, s, move);
		// Grey to the AI, still at its opening's random moves; White's queen checks Grey, whose answers all land where an enemy can take them
		s.Run("key O");
		string played = Play(game, s, "i8 g10");
		Assert.Contains("Performing move Queen2-White from Tilei8 to Tileg10", played);
		Assert.Contains("-Grey from", played);
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());
	}

	// In the main menu's options: moves without the confirmation box
	static void MovesWithoutConfirmation(Session s)
	{
		s.Run("click Options");
		// The first Off of the options is the move confirmation.
		s.ClickNth("Off", 0);
		s.Run("click Back");
	}

	// From the main menu: the full version, moves without the confirmation box, three players
	static GameLogic GameOfThreePlayersWithoutConfirmation(Session s)
	{
		s.BuyFullVersion();
		MovesWithoutConfirmation(s);
		return s.NewGame(E_GameMode.FirstBlood, false, false, false);
	}

	// A move by two taps; then the AIs' turns, until a player is to play
	static string Play(GameLogic game, Session s, string move)
	{
		string[] tiles = move.Split(' ');
		// No Yes click: these games play moves without the confirmation box.
		string printed = s.Run("tap " + tiles[0], "tap " + tiles[1]);
		// At most 100 waits of 0.2 seconds, twenty seconds, for the AIs' turns and the loading.
		for (int wait = 0; wait < 100 && (game.isLoading || !game.allowGameInputs || game.IsCurrentPlayerAI()); wait++)
			printed += s.Run("wait 0.2");
		return printed;
	}
}
