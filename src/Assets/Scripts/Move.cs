/*
 * Holds one move: the moving and taken pieces, castling, en passant and promotion data, and lists
 * of pieces and backed-up states. The constructors chain, each adding fields to the shorter one.
 * MoveComparer sorts moves best first, by the score of the taken piece and then by pawn
 * advancement.
 */
using UnityEngine;
using System.Collections.Generic;

public class Move
{
	public Piece piece;
	public Tile startTile;
	public Tile endTile;
	public Piece killedPiece;
	
	// Castling: the other piece and its way, and the tile to click when the end tile is taken
	public Piece castledWith;
	public Tile otherPieceStartTile;
	public Tile otherPieceEndTile;
	public Tile tileToClickOverride;
	public Tile rook2StartTile;
	
	public bool isEnPassant;
	public Tile enPassantKilledPieceTile;
	public bool didGenerateEnPassantMoves;
	
	public bool didPromoteAPawn;
	public Pawn PromotedPawnBackup;
	
	public bool wasInitialPos;
	public bool didCheckMate;
	public bool eliminatedAnArmy;
	public bool isRealMove;
	public int pawnAdvancement;
	
	public List<Piece> piecesNeedingToRecomputeMoves;
	public List<PieceStateBackup> piecesStateBackup;
	
	public Move(Tile startTile, Tile endTile, Piece piece, Piece killedPiece)
	{
		this.startTile = startTile;
		this.endTile = endTile;
		this.piece = piece;
		this.killedPiece = killedPiece;
	}
	
	public Move(Tile startTile, Tile endTile, Piece piece, Piece killedPiece, Piece castledWith, Tile otherPieceStartTile, Tile otherPieceEndTile)
		: this(startTile, endTile, piece, killedPiece)
	{
		this.castledWith = castledWith;
		this.otherPieceStartTile = otherPieceStartTile;
		this.otherPieceEndTile = otherPieceEndTile;
	}
	
	public Move(Tile startTile, Tile endTile, Piece piece, Piece killedPiece, Piece castledWith, Tile otherPieceStartTile, Tile otherPieceEndTile, Tile tileToClickOverride)
		: this(startTile, endTile, piece, killedPiece, castledWith, otherPieceStartTile, otherPieceEndTile)
	{
		this.tileToClickOverride = tileToClickOverride;
	}
}

// Puts first the moves that take the most valuable piece, then those that advance a pawn most
public class MoveComparer : IComparer<Move>
{
	public int Compare(Move a, Move b)
	{
		// A non-capture scores -1, so it sorts after any capture scoring 0 or more. Comparing b to
		// a puts higher values first. Example: captures worth 5 and 3 and a quiet move sort as 5,
		// 3, quiet. Ties fall to pawnAdvancement, larger first.
		int takenA = a.killedPiece ? a.killedPiece.GetPosessionScore() : -1;
		int takenB = b.killedPiece ? b.killedPiece.GetPosessionScore() : -1;
		if(takenA != takenB)
			return takenB.CompareTo(takenA);
		
		return b.pawnAdvancement.CompareTo(a.pawnAdvancement);
	}
}
