using System.Linq;
using UnityEngine;
using Xunit;

// The rules of three-player chess and the end of a game, as played
public class RulesTests
{
	// Frames until the turn that a move ended is over (the loading cube gone); what they printed
	static string Settle(Session s)
	{
		string printed = s.Run("wait 0.1");
		// Up to 100 further waits of 0.1 seconds, ten seconds, while the loading cube is found.
		for (int i = 0; i < 100 && Session.Find<Loading>(); i++) printed += s.Run("wait 0.1");
		return printed;
	}

	// Plays moves "from to", each one offered by the game to the army whose turn it is
	static void Play(Session s, GameLogic game, params string[] moves)
	{
		foreach (string m in moves)
		{
			string[] t = m.Split(' ');
			Piece piece = game.GetTile(t[0]).piece;
			// A piece of another army fails here, before its move is looked up.
			Assert.True(piece && piece.army == game.GetCurrentPlayer(), m + ": not a piece of " + game.GetCurrentPlayer());
			Move move = piece.GetMove(t[1]);
			Assert.True(move != null, m + ": not offered");
			game.PerformMove(move, true);
			Settle(s);
		}
	}

	// Arranges a position quickly: moves a piece to a tile, taking what stands there, whatever the rules say;
	// the turn passes as after any move
	static void Place(Session s, GameLogic game, params string[] moves)
	{
		foreach (string m in moves)
		{
			string[] t = m.Split(' ');
			Piece piece = game.GetTile(t[0]).piece;
			Tile to = game.GetTile(t[1]);
			piece.autoFlagAsNeedingToRecomputeMoves = true;   // so that the game computes its moves anew on its new tile
			// The piece standing on the target is passed as taken, whatever its army.
			game.PerformMove(new Move(piece.tile, to, piece, to.piece), true);
			Settle(s);
		}
	}

	// The tiles that the screen shows lit as moves of the selected piece
	static string[] ValidTiles(string screen)
	{
		string line = screen.Split('\n').FirstOrDefault(l => l.StartsWith("tiles lit: "));
		// No lit line gives an empty array, which Assert.Empty reads as a piece with no moves.
		if (line == null) return new string[0];
		// Entries read "g10 ValidTile"; the tile names come out in ordinal order, so "g10" and
		// "g12" sort before "g8".
		return line.Substring("tiles lit: ".Length).Trim().Split(", ")
			.Where(t => t.EndsWith(" ValidTile") || t.EndsWith(" ValidTileSelected"))
			.Select(t => t.Split(' ')[0]).OrderBy(t => t).ToArray();
	}

	static GameLogic ThreeHumans(Session s, E_GameMode mode = E_GameMode.FirstBlood)
	{
		s.BuyFullVersion();
		// The full version lets all three armies be human.
		return s.NewGame(mode, false, false, false);
	}

	[Fact]
	public void EachKindOfPieceOffersItsMovesAndATakenPieceGoesBesideItsTakersSide()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Assert.Equal(new[] { "g10", "g12", "g8" }, ValidTiles(s.Run("tap g6", "look")));
		// White brings its pieces out while Black's and Grey's knights go back and forth.
		Play(s, game, "g6 g12", "q20 o16", "d25 f21", "i6 i10", "o16 q20", "c16 d15", "i4 i8", "q20 o16", "d15 e14", "k6 k8", "o16 q20", "e14 f13");

		Assert.Equal(new[] { "m10", "m12", "m8" }, ValidTiles(s.Run("tap m6", "look")));          // pawn: straight on, 1 to 3 tiles at first
		Assert.Equal(new[] { "g8" }, ValidTiles(s.Run("tap h3", "look")));                         // knight: i8 is its own pawn's
		Assert.Equal(new[] { "f21", "g18", "h15", "i12", "j9", "k6" }, ValidTiles(s.Run("tap l3", "look"))); // bishop: up to Grey's knight
		Assert.Equal(new[] { "g10", "g6", "g8" }, ValidTiles(s.Run("tap g4", "look")));          // rook: up to its own pawn
		Assert.Equal(new[] { "i4", "i6" }, ValidTiles(s.Run("tap i2", "look")));                  // queen
		Assert.Equal(new[] { "i4", "j3" }, ValidTiles(s.Run("tap j1", "look")));                  // king: a step, and castling with rook 2

		Piece knight = game.GetTile("f21").piece;
		Assert.Contains("and eventually kill Knight2.", s.Run("tap l3", "tap f21", "click Yes"));
		Settle(s);
		Assert.Contains("White Bishop3 f21", s.Run("board"));
		Assert.False(knight.alive);
		// The taken knight lies below the board and nearer than g2, on White's side.
		Assert.True(knight.transform.position.z < game.GetTile("g2").transform.position.z && knight.transform.position.y < 0);
	}

	[Fact]
	public void ATappedEnemyPieceShowsItsMovesUntilTappedAgainOrThatIndicationIsSwitchedOff()
	{
		using Session s = new Session();
		s.NewGame();
		string screen = s.Run("tap o20", "look");   // Black's pawn
		Assert.Contains("o20 CurrentlySelectedTile", screen);
		Assert.Contains("m20 AttackMoveTile", screen);
		Assert.Contains("n19 EnemyValidTile", screen);
		Assert.DoesNotContain("o20 CurrentlySelectedTile", s.Run("tap o20", "look"));   // tapped again: let go

		s.Run("tap o20", "click Menu", "click Options");
		s.ClickNth("Off", 2);   // show enemy moves: off, the pawn still selected
		s.Run("click Back", "click Resume");
		Assert.DoesNotContain("n19 EnemyValidTile", s.Look());
		Assert.DoesNotContain("n19 EnemyValidTile", s.Run("tap o20", "look"));
	}

	[Fact]
	public void ADragFromAPieceToAnEmptyLitTileMovesItLikeTwoTaps()
	{
		using Session s = new Session();
		s.NewGame();
		Assert.Contains("Box \"Play this move?\"", s.Run("drag g6 g10", "look"));
		Assert.Contains("Performing move Pawn1-White from Tileg6 to Tileg10", s.Run("click Yes"));
		Settle(s);
		Assert.Contains("White Pawn1 g10", s.Run("board"));
	}

	[Fact]
	public void ACheckLightsTheKingSoundsAndTheCheckedArmyPlaysNextWithOnlyMovesThatSaveItsKing()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, "k6 k8", "q20 o16", "c16 d15", "g6 g8", "o16 m12", "d15 e14", "g8 g10", "m12 j11", "e14 f13", "g10 g12");
		string played = s.Run("tap j11", "tap k6", "click Yes");   // Black's knight checks White's king
		played += Settle(s);
		Assert.Contains("Performing move Knight2-Black from Tilej11 to Tilek6", played);
		Assert.Contains("sound: echecEng", played);
		string screen = s.Look();
		Assert.Contains("piece White King on j1 with ChessedKing", screen);
		Assert.Contains("blinking marker: WhiteMarker", screen);   // White plays before Grey
		Assert.Equal(E_Army.White, game.GetCurrentPlayer());

		Assert.Equal(new[] { "k6" }, ValidTiles(s.Run("tap l3", "look")));   // only taking the knight
		Assert.Empty(ValidTiles(s.Run("tap g12", "look")));
		Assert.Empty(ValidTiles(s.Run("tap j1", "look")));                   // no castling out of check
		// Every White move left ends on k6, the knight's tile.
		Assert.True(game.pieces.Where(p => p.army == E_Army.White && p.alive).SelectMany(p => p.validMoves).All(m => m.endTile.name == "Tilek6"));
	}

	// the answer to a check checks another king
	[Fact]
	public void ACheckGivenByTheAnswerToACheckIsSeenAndTheCheckedArmyPlaysNext()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, "g6 g8", "q20 o16");
		// Place passes the turn as Grey's, so the next Play starts with White.
		Place(s, game, "b23 f21");   // Grey's king behind White's pawn on k6, on the line of White's bishop
		Play(s, game, "g8 g10", "o16 m12", "c16 d15", "g10 g12", "m12 j11", "d15 e14", "m6 m8", "j11 k6", "l3 k6");
		Assert.Equal(E_Army.Grey, game.GetCurrentPlayer());
		Assert.Contains("piece Grey King on f21 with ChessedKing", s.Look());
		Assert.True(game.pieces.Where(p => p.army == E_Army.Grey && p.alive).SelectMany(p => p.validMoves).Any());
		Assert.True(game.whiteKing.alive && game.blackKing.alive && game.greyKing.alive);
	}

	// Black's pawn on p21 stands between White's bishop and Black's king
	[Fact]
	public void APinnedPieceIsOfferedNoMoveThatWouldLeaveItsKingInCheck()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, "k6 k10", "o18 n17", "c16 d15", "l3 k6", "o20 n19", "d15 e14", "g6 g8");
		// Black's pawn has left o20, opening the line from the bishop to Black's king.
		Assert.Null(game.GetTile("o20").piece);
		Assert.Empty(ValidTiles(s.Run("tap p21", "look")));
		Assert.Equal(new[] { "o18" }, ValidTiles(s.Run("tap p19", "look")));   // onto the bishop's line
	}

	// The moves of a first blood or last man standing game to White's checkmate by Black's knight on i6;
	// Grey's moves make room for the mate of Grey that follows in last man standing
	static readonly string[] WhiteMated = { "g6 g8", "q20 o16", "e22 f21", "h1 g6", "o16 m12", "c26 e22", "g6 i10", "m12 j11", "e22 g18", "m6 m8", "j11 i6" };

	[Fact]
	public void AMateInFirstBloodEndsTheGameNamingTheWinner()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, WhiteMated);
		Assert.True(game.gameOver);
		string screen = s.Look();
		Assert.Contains("Box \"The Black army wins!\"", screen);
		Assert.Contains("Button \"Main menu\"", screen);
		Assert.Contains("Button \"New game\"", s.Run("click Main menu", "wait 1", "look"));
	}

	[Fact]
	public void AMateInLastManStandingPutsAnArmyOutAndTheNextMateEndsTheGame()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s, E_GameMode.LastManStanding);
		Play(s, game, WhiteMated);
		Assert.False(game.gameOver);
		Assert.Equal(E_Army.White, game.eliminatedArmy);
		Assert.Contains("Box \"Checkmate! An army is out of the game.\"", s.Look());
		string board = s.Run("board");
		Assert.DoesNotContain("White King", board);                // the king leaves the board
		Assert.Contains("White Pawn1 g8 (out)", board);           // its pieces stay
		// Beside Black's side means below the board and past r19.
		Assert.True(game.whiteKing.transform.position.y < 0 && game.whiteKing.transform.position.x > game.GetTile("r19").transform.position.x);   // beside Black's side

		Assert.DoesNotContain("Checkmate!", s.Run("click OK", "look"));
		Assert.NotEqual(E_Army.White, game.GetCurrentPlayer());
		// Black and Grey alternate, White being out.
		Play(s, game, "i6 h11", "g18 f13", "h11 g16", "d19 e18", "g16 h21", "c16 d15", "h21 e22");   // Black's knight mates Grey
		Assert.True(game.gameOver);
		Assert.Contains("Box \"The Black army wins!\"", s.Look());
	}

	// the army that concedes after the first mate leaves the last one as winner
	[Fact]
	public void AConcessionAfterAMateInLastManStandingNamesTheArmyLeftTheWinner()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s, E_GameMode.LastManStanding);
		Play(s, game, WhiteMated);
		// Black is to play and concedes, leaving Grey the only army.
		s.Run("click OK", "click Menu", "click Concede");
		Assert.True(game.gameOver);
		Assert.Contains("Box \"The Grey army wins!\"", s.Look());
	}

	// key U: the mate that put White out taken back, White's pieces move again
	[Fact]
	public void AMateThatPutAnArmyOutTakenBackLeavesItsPiecesTheirMoves()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s, E_GameMode.LastManStanding);
		Play(s, game, WhiteMated);
		// OK closes the box; U then takes the mate back.
		s.Run("click OK", "key U");
		Settle(s);
		Assert.Equal(E_Army.None, game.eliminatedArmy);
		// Black and Grey play once each, so White is to play with its knight on i10.
		Play(s, game, "m26 l25", "c16 d15");
		Assert.Equal(new[] { "g14", "g6", "h15", "j15", "k14", "l11", "l9" }, ValidTiles(s.Run("tap i10", "look")));   // White's knight
	}

	// White's king alone, every tile around it held by Black, and White to play
	[Fact]
	public void AnArmyWithNoMoveAndNoCheckEndsTheGameWithNobodyWinning()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		// Black's rooks, bishop and knight take every White piece but the king, never checking it
		Place(s, game, "q18 g6", "g6 h7", "h7 h5", "h5 g4", "g4 g2", "n27 m6", "m6 l7", "l7 l5", "l5 m4", "m4 m2", "r19 j7", "m2 k4",
			"g2 i4", "q20 h1", "h1 h3", "k4 l1", "h3 i2", "i2 k2", "k2 j3", "j7 l3", "i4 i6", "l1 k6", "j3 j5");
		Assert.False(game.gameOver);
		// Grey's move hands the turn to White, which has no move and no check.
		Play(s, game, "c16 d15");
		Assert.True(game.gameOver);
		Assert.False(game.whiteKing.isChess);
		Assert.Equal(E_Army.None, game.winner);
		Assert.Contains("Box \"Stalemate: nobody wins.\"", s.Look());
	}

	[Fact]
	public void APawnAtTheEndOfItsWayBecomesThePieceChosenWhichThenMovesAsOne()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		// Black's and Grey's knights go back and forth while White's pawn walks from g6 to g22.
		Play(s, game, "g6 g12", "q20 o16", "d25 f21", "g12 g14", "o16 q20", "f21 d25", "g14 g16", "q20 o16", "d25 f21",
			"g16 g18", "o16 q20", "f21 d25", "g18 g20", "q20 o16", "d25 f21", "g20 g22", "o16 q20", "f21 d25");
		// what each piece on g24 can reach and what it cannot: g6 down the file, d15 along a diagonal, f19 a knight's jump
		var choices = new (string button, E_PieceType type, string[] reaches, string[] doesNotReach)[] {
			("QueenThumb", E_PieceType.Queen, new[] { "g6", "d15" }, new[] { "f19" }),
			("RookThumb", E_PieceType.Rook, new[] { "g6" }, new[] { "d15", "f19" }),
			("BishopThumb", E_PieceType.Bishop, new[] { "d15" }, new[] { "g6", "f19" }),
			("KnightThumb", E_PieceType.Knight, new[] { "f19" }, new[] { "g6", "d15" }) };
		foreach (var choice in choices)
		{
			// The pawn is back on g22 each round, so the same promotion is played again.
			string screen = s.Run("tap g22", "tap g24", "click Yes", "wait 1", "look");
			Assert.Contains("Box \"Choose the promotion\"", screen);
			s.Run("click " + choice.button);
			Settle(s);
			Piece promoted = game.GetTile("g24").piece;
			Assert.Equal(choice.type, promoted.type);
			Assert.Equal(E_Army.White, promoted.army);
			Assert.All(choice.reaches, t => Assert.NotNull(promoted.GetMove(t)));
			Assert.All(choice.doesNotReach, t => Assert.Null(promoted.GetMove(t)));
			Assert.Equal(E_Army.Black, game.GetCurrentPlayer());
			s.Run("key U");   // the pawn back on g22, for the next choice
			Settle(s);
			Assert.Equal(E_PieceType.Pawn, game.GetTile("g22").piece.type);
		}
	}

	[Fact]
	public void AnAIsPawnAtTheEndOfItsWayBecomesAQueen()
	{
		using Session s = new Session();
		s.BuyFullVersion();
		GameLogic game = s.NewGame(E_GameMode.FirstBlood, false, false, true, 0);
		// Placed as White's turn; Black then plays and the Grey AI answers.
		Place(s, game, "c16 h5");   // a Grey pawn that can take White's queen on i2, the end of its way
		Play(s, game, "q20 o16");
		// Time for the AI to choose and move.
		s.Run("wait 3");
		Settle(s);
		Piece queen = game.GetTile("i2").piece;
		Assert.Equal(E_Army.Grey, queen.army);
		Assert.Equal(E_PieceType.Queen, queen.type);
		// The AI's promotion is made with no choice box.
		Assert.DoesNotContain("Choose the promotion", s.Look());
	}

	// with the move confirmation on, a tap on a piece that is
	// the target of the move (here the rook or king to castle with) played another move of the selected piece
	[Fact]
	public void EachArmyCastlesWithEachOfItsThreeRooks()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		// the tiles between the kings and rooks 1 and 3 emptied
		Place(s, game, "i2 i12", "q22 o16", "c24 g16", "h3 k12", "q20 n15", "d25 f15", "k2 j13", "p25 k14", "b21 h13", "l3 m12", "o26 l13", "b19 g14");
		var castlings = new[] { (game.whiteKing, new[] { "g4", "j3", "m4" }), (game.blackKing, new[] { "q18", "p23", "n27" }), (game.greyKing, new[] { "e26", "c22", "b17" }) };
		foreach (var (king, rookTiles) in castlings)
			foreach (string rookTile in rookTiles)
			{
				Move move = king.GetMove(rookTile);
				// Each castling names the rook standing on that tile.
				Assert.True(move != null && move.castledWith == game.GetTile(rookTile).piece, king.army + " castling on " + rookTile);
			}
		Assert.Equal(new[] { "g4", "i2", "j3", "k2", "m4" }, ValidTiles(s.Run("tap j1", "look")));   // two steps and three castlings

		// The king is still selected from the tap above; m4 is rook 3's tile.
		s.Run("tap m4", "click Yes");   // White with rook 3: the king on its tile, the rook beside, rook 2 on the king's
		Settle(s);
		s.Run("tap q18", "tap q24", "click Yes");   // Black from rook 1's side
		Settle(s);
		s.Run("tap c22", "tap b23", "click Yes");   // Grey's rook 2 and king change places
		Settle(s);
		string board = s.Run("board");
		foreach (string placed in new[] { "White King m4", "White Rook3 l3", "White Rook2 j1", "Black King q18", "Black Rook1 q20", "Black Rook2 q24", "Grey King c22", "Grey Rook2 b23" })
			Assert.Contains(placed, board);
	}

	// Black's knight on m8 watches l3, which White's king would go through to castle with rook 3
	[Fact]
	public void NoCastlingThroughCheck()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, "k6 k10", "q20 o16", "d25 f21", "l3 j9", "o16 l17", "f21 d25", "k2 l3", "l17 k12", "d25 f21", "l3 k6", "k12 m8", "f21 d25");
		// k2 is a step and j3 castles with rook 2; m4 is missing.
		Assert.Equal(new[] { "j3", "k2" }, ValidTiles(s.Run("tap j1", "look")));   // a step to k2 and castling with rook 2, not with rook 3
		Assert.Null(game.whiteKing.GetMove("m4"));
	}

	// White's pawn takes en passant Black's pawn that went past it
	[Fact]
	public void APawnThatGoesPastAnEnemyPawnCanBeTakenEnPassant()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		// Black's pawn steps three tiles past n15; Grey plays, and White may then take.
		Play(s, game, "m6 m12", "p17 m14", "d25 f21");   // Black's pawn goes past n15, which White's pawn on m12 watches
		Piece blackPawn = game.GetTile("m14").piece;
		Assert.Equal(new[] { "n15" }, ValidTiles(s.Run("tap m12", "look")));
		Assert.Contains("Performing move Pawn12-White from Tilem12 to Tilen15 and eventually kill Pawn1.", s.Run("tap n15", "click Yes"));
		Settle(s);
		Assert.False(blackPawn.alive);
		Assert.Null(game.GetTile("m14").piece);
		Assert.Contains("White Pawn12 n15", s.Run("board"));
	}

	// a pawn's three-tile step past two enemy pawns, each watching one of the tiles passed, can be taken by either
	[Fact]
	public void APawnThatGoesPastTwoEnemyPawnsCanBeTakenEnPassantByEach()
	{
		using Session s = new Session();
		GameLogic game = ThreeHumans(s);
		Play(s, game, "m6 m12", "m26 l25");
		// Placed as Grey's turn, so White and then Black play next.
		Place(s, game, "d17 m16");   // a Grey pawn that watches o16; White's pawn on m12 watches n15
		Play(s, game, "g6 g8", "p17 m14");   // Black's pawn goes past o16 and n15
		Assert.Contains("o16", ValidTiles(s.Run("tap m16", "look")));
		// Grey plays elsewhere instead; White's right to take stays for its turn.
		Play(s, game, "c16 d15");
		Assert.Equal(new[] { "n15" }, ValidTiles(s.Run("tap m12", "look")));
	}
}
