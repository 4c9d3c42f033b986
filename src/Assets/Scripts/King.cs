/*
 * Computes moves, check status and castling for the king on a board shared by White, Black and
 * Grey armies. ComputeValidMoves fills the base validMoves list from twelve fixed tile offsets.
 * While the king is unmoved and not in check, it also calls CheckForCastling, which adds castling
 * moves and records one flag per rook. CheckForChess, FlagChessInvalidMoves and
 * RemoveCastlingInvalidMoves then test tiles against live enemy pieces. RemoveCastlingInvalidMoves
 * reads those flags and isChess, so it only has an effect after ComputeValidMoves and
 * CheckForChess have run. initialPos is cleared on the king's first move and restored when that
 * move is cancelled, which brings castling back.
 */
using System.Collections.Generic;
using UnityEngine;

public class King : Piece
{
    /// <summary>
    /// True while an enemy piece's attack moves include the king's tile. SetIsChess sets it
    /// together with the highlight material, so the two stay in step.
    /// </summary>
    public bool isChess = false;
    /// <summary>
    /// Cleared by AdditionalMoveActions on the king's first move and restored by
    /// CancelAdditionalMoveActions. Castling is only offered while it is true.
    /// </summary>
    public bool initialPos = false;

    /// <summary>
    /// The three castling partners. Castling with rook1 or rook3 also requires rook2 to be unmoved
    /// and alive; castling with rook2 requires only rook2 itself.
    /// </summary>
    public Rook rook1;
    public Rook rook2;
    public Rook rook3;

    /// <summary>
    /// Set by CheckForCastling when the matching castling move is added, and cleared by
    /// RemoveCastlingInvalidMoves when it takes that move back out. Together they record which
    /// castling moves are currently in validMoves.
    /// </summary>
    private bool canCastleWithRook1 = false;
    private bool canCastleWithRook2 = false;
    private bool canCastleWithRook3 = false;

    /// <summary>
    /// Rebuilt by FlagChessInvalidMoves as the subset of validMoves whose end tile an enemy piece
    /// attacks. Moves are only listed here; they are not removed from validMoves.
    /// </summary>
    public List<Move> invalidMoves = new List<Move>();
    /// <summary>
    /// A copy of validMoves taken before castling moves are appended, so it holds only the plain
    /// king steps.
    /// </summary>
    public List<Move> movesToShowWhenImEnemyPieceSelected = new List<Move>();

    protected override void Start()
    {
        base.Start();
    }

    public override void Init()
    {
        initialPos = true;
        type = E_PieceType.King;
        SetIsChess(false);
        // The castling flags are cleared so a re-initialised king starts with no castling move
        // recorded.
        canCastleWithRook1 = canCastleWithRook2 = canCastleWithRook3 = false;

        base.Init();

        // Adds 90 degrees around the local Y axis to whatever rotation the piece has after
        // base.Init, so the turn is relative, not absolute.
        Vector3 euler = myTransform.localRotation.eulerAngles;
        myTransform.localRotation = Quaternion.Euler(euler.x, euler.y + 90f, euler.z);
    }

    protected override void AssignInitialTile()
    {
        // Fixed starting tiles: White on j1, Black on q24, and any other army on b23. The tile is
        // set before base.AssignInitialTile runs.
        if (army == E_Army.White)
            tile = gameInfo.GetTile("j1");
        else if (army == E_Army.Black)
            tile = gameInfo.GetTile("q24");
        else
            tile = gameInfo.GetTile("b23");

        base.AssignInitialTile();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void SetIsChess(bool isCh)
    {
        // Setting true keeps the first material and appends the check highlight as a second one;
        // setting false keeps only the first. Because only the first material is kept either way,
        // repeated calls with true don't stack highlights.
        if (isCh)
        {
            isChess = true;
            renderer.materials = new Material[] {renderer.material, gameInfo.chessedKingMaterial};
        }
        else
        {
            isChess = false;
            renderer.materials = new Material[] {renderer.material};
        }
    }

    public override void AdditionalMoveActions(Move currentMove, bool isRealMove)
    {
        // Only the king's first move flips initialPos and marks the move. Undoing any later move
        // therefore leaves initialPos false.
        if (initialPos)
        {
            initialPos = false;
            currentMove.wasInitialPos = true;
        }
    }

    public override void CancelAdditionalMoveActions(Move currentMove)
    {
        // Reverses AdditionalMoveActions. Only cancelling the move that took the king off its
        // starting state brings castling rights back.
        if (currentMove.wasInitialPos)
            initialPos = true;
    }

    public override void ComputeValidMoves()
    {
        // Tile names carry the column letter at index 4 and the row number from index 5 on. The
        // row must parse as an integer or int.Parse throws. Example: a name ending in j1 gives
        // letter 'j' and number 1.
        char tileLetter = tile.name[4];
        string tileNumberS = tile.name.Substring(5);
        int tileNumber = int.Parse(tileNumberS);

        int tileLetterInt = tileLetter;
        Tile tempTile;

        // Twelve candidates follow: two letters or two numbers away, then one letter away combined
        // with one or three numbers away. From j1 these are l1, h1, j3, j-1, k2, k4, k0, k-2, i2,
        // i4, i0 and i-2, and any name GetTile finds nothing for is skipped. A tile that is empty
        // or not held by the king's own army becomes a valid move. A tile held by an own piece
        // instead becomes a potential attack move: that piece is watched and its possession score
        // is added to protectedPieces.
        tempTile = gameInfo.GetTile((char)(tileLetterInt + 2) + tileNumberS);
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt - 2) + tileNumberS);
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile(tileLetter + (tileNumber + 2).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile(tileLetter + (tileNumber - 2).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt + 1) + (tileNumber + 1).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt + 1) + (tileNumber + 3).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt + 1) + (tileNumber - 1).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt + 1) + (tileNumber - 3).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt - 1) + (tileNumber + 1).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt - 1) + (tileNumber + 3).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt - 1) + (tileNumber - 1).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        tempTile = gameInfo.GetTile((char)(tileLetterInt - 1) + (tileNumber - 3).ToString());
        if (tempTile && (!tempTile.piece || (tempTile.piece && tempTile.piece.army != army)))
            AddValidMove(tempTile);
        else if (tempTile && tempTile.piece && tempTile.piece.army == army)
        {
            piecesToWatch.Add(tempTile.piece);
            AddPotentialAttackMove(tempTile);
            protectedPieces += tempTile.piece.GetPosessionScore();
        }

        // Taken before CheckForCastling runs, so castling moves never appear in this list.
        movesToShowWhenImEnemyPieceSelected = new List<Move>(validMoves);


        //Castling
        if (initialPos && !isChess)
            CheckForCastling();
    }

    public void FlagChessInvalidMoves()
    {
        // Cleared first so moves flagged on an earlier call don't linger after validMoves changes.
        invalidMoves.Clear();

        for (int i = 0; i < validMoves.Count; ++i)
            if (CheckIfInvalidMove(validMoves[i].endTile))
                invalidMoves.Add(validMoves[i]);
    }

    private bool CheckIfInvalidMove(Tile t)
    {
        // Returns at the first live enemy that attacks t, counting pawns' additional potential
        // attacks as well. That attacker is added to piecesToWatch as a side effect, so probing a
        // tile also grows that list. Pieces of army None, of the king's own army, dead pieces and
        // aliveButEliminated pieces are ignored.
        foreach (Piece p in gameInfo.pieces)
        {
            if (p.army != E_Army.None && p.army != army && p.alive && !p.aliveButEliminated)
            {
                if (p.IsAttackMove(t) || (p.type == E_PieceType.Pawn && (p as Pawn).IsAdditionalPotentialAttackMove(t)))
                {
                    piecesToWatch.Add(p);
                    return true;
                }
            }
        }

        return false;
    }

    public bool CheckForChess()
    {
        // Cleared first so the result reflects only the current position.
        SetIsChess(false);

        foreach (Piece p in gameInfo.pieces)
        {
            if (p.army != E_Army.None && p.army != army && p.alive && !p.aliveButEliminated)
            {
                // Only IsAttackMove is tested here, unlike CheckIfInvalidMove, which also tests
                // pawn additional potential attacks.
                if (p.IsAttackMove(tile))
                {
                    SetIsChess(true);
                    // The first attacker found wins: chessingPlayer records its army and the loop
                    // stops, so a second checking army is not recorded.
                    gameInfo.chessingPlayer = p.army;
                    break;
                }
            }
        }

        return isChess;
    }

    public bool IsMovesToShowWhenImEnemyPieceSelected(Tile givenTile)
    {
        foreach (Move m in movesToShowWhenImEnemyPieceSelected)
        {
            // A move with a tileToClickOverride matches only on that tile; without one, it matches
            // on its end tile. Example: a move ending on k2 with override l3 matches l3 but not
            // k2.
            if (m.tileToClickOverride == givenTile || (!m.tileToClickOverride && m.endTile == givenTile))
                return true;
        }

        return false;
    }

    private void CheckForCastling()
    {
        //Castling
        canCastleWithRook1 = canCastleWithRook2 = canCastleWithRook3 = false;


        // Same name layout as in ComputeValidMoves. Each side castling requires two empty tiles
        // between the king and the rook, found with letter and number offsets. From White's j1 the
        // rook1 path is i2 then h3, and the rook3 path is k2 then l3.
        char tileLetter = tile.name[4];
        string tileNumber = tile.name.Substring(5);

        if (army == E_Army.White)
        {
            if (rook1 && rook1.initialPos && rook1.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                Tile tempTile = gameInfo.GetTile((char)(tileLetter - 1) + (int.Parse(tileNumber) + 1).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile((char)(tileLetter - 2) + (int.Parse(tileNumber) + 2).ToString());

                    if (!tempTile.piece)
                    {
                        // Passes rook1's tile twice, rook1 itself, and h3, the farther of the two
                        // path tiles just checked.
                        AddValidCastlingMove(rook1.tile, rook1, rook1.tile, gameInfo.GetTile("h3"));
                        canCastleWithRook1 = true;
                    }
                }
            }

            // Castling with rook2 checks no path tiles and passes the king's own tile as the last
            // argument. RemoveCastlingInvalidMoves withdraws it only when the king is in check.
            if (rook2 && rook2.initialPos && rook2.alive)
            {
                AddValidCastlingMove(rook2.tile, rook2, rook2.tile, this.tile);
                canCastleWithRook2 = true;
            }

            if (rook3 && rook3.initialPos && rook3.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                Tile tempTile = gameInfo.GetTile((char)(tileLetter + 1) + (int.Parse(tileNumber) + 1).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile((char)(tileLetter + 2) + (int.Parse(tileNumber) + 2).ToString());

                    if (!tempTile.piece)
                    {
                        AddValidCastlingMove(rook3.tile, rook3, rook3.tile, gameInfo.GetTile("l3"));
                        canCastleWithRook3 = true;
                    }
                }
            }
        }
        else if (army == E_Army.Grey)
        {
            // Grey's rook1 path steps up in both letter and number: from b23 that is c24 then d25,
            // the same tiles RemoveCastlingInvalidMoves tests.
            if (rook1 && rook1.initialPos && rook1.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                Tile tempTile = gameInfo.GetTile((char)(tileLetter + 1) + (int.Parse(tileNumber) + 1).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile((char)(tileLetter + 2) + (int.Parse(tileNumber) + 2).ToString());

                    if (!tempTile.piece)
                    {
                        AddValidCastlingMove(rook1.tile, rook1, rook1.tile, gameInfo.GetTile("d25"));
                        canCastleWithRook1 = true;
                    }
                }
            }

            if (rook2 && rook2.initialPos && rook2.alive)
            {
                AddValidCastlingMove(rook2.tile, rook2, rook2.tile, this.tile);
                canCastleWithRook2 = true;
            }

            if (rook3 && rook3.initialPos && rook3.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                // Grey's rook3 path keeps the letter and steps the number down by two: from b23
                // that is b21 then b19.
                Tile tempTile = gameInfo.GetTile(tileLetter + (int.Parse(tileNumber) - 2).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile(tileLetter + (int.Parse(tileNumber) - 4).ToString());

                    if (!tempTile.piece)
                    {
                        AddValidCastlingMove(rook3.tile, rook3, rook3.tile, gameInfo.GetTile("b19"));
                        canCastleWithRook3 = true;
                    }
                }
            }
        }
        else if (army == E_Army.Black)
        {
            if (rook1 && rook1.initialPos && rook1.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                // Black's rook1 path keeps the letter and steps the number down: from q24 that is
                // q22 then q20.
                Tile tempTile = gameInfo.GetTile(tileLetter + (int.Parse(tileNumber) - 2).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile(tileLetter + (int.Parse(tileNumber) - 4).ToString());

                    if (!tempTile.piece)
                    {
                        AddValidCastlingMove(rook1.tile, rook1, rook1.tile, gameInfo.GetTile("q20"));
                        canCastleWithRook1 = true;
                    }
                }
            }

            if (rook2 && rook2.initialPos && rook2.alive)
            {
                AddValidCastlingMove(rook2.tile, rook2, rook2.tile, this.tile);
                canCastleWithRook2 = true;
            }

            if (rook3 && rook3.initialPos && rook3.alive && rook2 && rook2.initialPos && rook2.alive)
            {
                // Black's rook3 path steps both letter and number: from q24 that is p25 then o26.
                Tile tempTile = gameInfo.GetTile((char)(tileLetter - 1) + (int.Parse(tileNumber) + 1).ToString());

                if (!tempTile.piece)
                {
                    tempTile = gameInfo.GetTile((char)(tileLetter - 2) + (int.Parse(tileNumber) + 2).ToString());

                    if (!tempTile.piece)
                    {
                        AddValidCastlingMove(rook3.tile, rook3, rook3.tile, gameInfo.GetTile("o26"));
                        canCastleWithRook3 = true;
                    }
                }
            }
        }
    }

    public void RemoveCastlingInvalidMoves()
    {
        // Works from the flags left by CheckForCastling. Each side castling is dropped if the king
        // is in check or a path tile is attacked; the rook2 castling is dropped only when in
        // check. The tile names are fixed, which matches the king's starting tile, since castling
        // is only added while initialPos is true. Path tiles are probed before isChess is tested,
        // so a found attacker is added to piecesToWatch even when the king is already in check.
        if (army == E_Army.White)
        {
            if (canCastleWithRook1)
            {
                if (CheckIfInvalidMove(gameInfo.GetTile("i2")) || CheckIfInvalidMove(gameInfo.GetTile("h3")) || isChess)
                {
                    // The castling move is looked up by tile name and removed from validMoves. Its
                    // flag is cleared so a repeat call does nothing.
                    Move move = GetMove("g4");
                    validMoves.Remove(move);
                    canCastleWithRook1 = false;
                }
            }

            if (canCastleWithRook2 && isChess)
            {
                // The rook2 castling move is found by the name j3, two numbers above White's
                // starting tile j1.
                Move move = GetMove("j3");
                validMoves.Remove(move);
                canCastleWithRook2 = false;
            }

            if (canCastleWithRook3)
            {
                if (CheckIfInvalidMove(gameInfo.GetTile("k2")) || CheckIfInvalidMove(gameInfo.GetTile("l3")) || isChess)
                {
                    Move move = GetMove("m4");
                    validMoves.Remove(move);
                    canCastleWithRook3 = false;
                }
            }
        }
        else if (army == E_Army.Grey)
        {
            if (canCastleWithRook1)
            {
                // Same pattern for Grey: the path tiles c24 and d25 are tested, and the move is
                // found by the name e26.
                if (CheckIfInvalidMove(gameInfo.GetTile("c24")) || CheckIfInvalidMove(gameInfo.GetTile("d25")) || isChess)
                {
                    Move move = GetMove("e26");
                    validMoves.Remove(move);
                    canCastleWithRook1 = false;
                }
            }

            if (canCastleWithRook2 && isChess)
            {
                Move move = GetMove("c22");
                validMoves.Remove(move);
                canCastleWithRook2 = false;
            }

            if (canCastleWithRook3)
            {
                // Grey's rook3 path tiles b21 and b19 are tested, and the move is found by the
                // name b17.
                if (CheckIfInvalidMove(gameInfo.GetTile("b21")) || CheckIfInvalidMove(gameInfo.GetTile("b19")) || isChess)
                {
                    Move move = GetMove("b17");
                    validMoves.Remove(move);
                    canCastleWithRook3 = false;
                }
            }
        }
        else if (army == E_Army.Black)
        {
            if (canCastleWithRook1)
            {
                // Same pattern for Black: the path tiles q22 and q20 are tested, and the move is
                // found by the name q18.
                if (CheckIfInvalidMove(gameInfo.GetTile("q22")) || CheckIfInvalidMove(gameInfo.GetTile("q20")) || isChess)
                {
                    Move move = GetMove("q18");
                    validMoves.Remove(move);
                    canCastleWithRook1 = false;
                }
            }

            if (canCastleWithRook2 && isChess)
            {
                Move move = GetMove("p23");
                validMoves.Remove(move);
                canCastleWithRook2 = false;
            }

            if (canCastleWithRook3)
            {
                // Black's rook3 path tiles p25 and o26 are tested, and the move is found by the
                // name n27.
                if (CheckIfInvalidMove(gameInfo.GetTile("p25")) || CheckIfInvalidMove(gameInfo.GetTile("o26")) || isChess)
                {
                    Move move = GetMove("n27");
                    validMoves.Remove(move);
                    canCastleWithRook3 = false;
                }
            }
        }
    }

    public override int GetPosessionScore()
    {
        // A fixed value. In this file's ComputeValidMoves, scores like this are summed into
        // protectedPieces for each own piece the king guards.
        return 100;
    }
}
