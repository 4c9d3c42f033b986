/*
 * Value struct holding one piece's saved move lists, protection and threat totals, watched pieces
 * and king-danger flags; its list fields are references, so copying the struct shares those lists.
 */
using UnityEngine;
using System.Collections.Generic;

public struct PieceStateBackup {
    public Piece piece;
		public List<Move> moves;
		public List<Move> potentialAttackMoves;
	public List<Move> enPassantMoves;
	public int protectedPieces;
	public int threatenedPieces;
	public List<Piece> piecesToWatch;
	public bool autoFlagAsNeedingToRecomputeMoves;
	public bool potentiallyDangerousForWhiteKing;
	public bool potentiallyDangerousForBlackKing;
	public bool potentiallyDangerousForGreyKing;
	public bool aliveButEliminated;
}
