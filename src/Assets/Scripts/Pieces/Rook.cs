/*
 * Rook piece for a board with three armies whose tiles are keyed by a column letter and a row
 * number. It puts each of three rooks on a fixed starting tile chosen by its name and army. It
 * builds moves by walking six straight rays from its tile. It records on a move whether that move
 * was its first, so cancelling the move can restore the unmoved state. ComputeValidMoves fills the
 * inherited move lists, protection score, watched pieces and king-danger flags. AddCastlingMove
 * offers castling only through the linked king, and only when that king's IsValidMove accepts this
 * rook's tile.
 */
using UnityEngine;

public class Rook : Piece {

    /// <summary>
    /// True until the rook's first move. AdditionalMoveActions clears it and marks that move, and
    /// cancelling that same move sets it back, so undoing moves in order restores it exactly.
    /// </summary>
    public bool initialPos;
    /// <summary>
    /// King this rook castles with, assigned outside this class; while it is null AddCastlingMove
    /// adds nothing.
    /// </summary>
    public King king;

    // Use this for initialization
    protected override void Start() {

        base.Start();

    }

    /// <summary>
    /// Each Init call resets the rook to unmoved, so re-initialising a piece also restores that
    /// state.
    /// </summary>
    public override void Init() {

        initialPos = true;
        type = E_PieceType.Rook;

        base.Init();

    }
    /// <summary>
    /// Picks the starting tile from the piece's name and army before the base step runs; a name
    /// other than Rook1, Rook2 or Rook3 leaves tile as it was.
    /// </summary>
    protected override void AssignInitialTile() {

        if (name == "Rook1") {
            if (army == E_Army.White) {
                tile = gameInfo.GetTile("g4");
            } else if (army == E_Army.Black) {
                tile = gameInfo.GetTile("q18");
            } else {
                tile = gameInfo.GetTile("e26");
            }
        } else if (name == "Rook2") {
            if (army == E_Army.White) {
                tile = gameInfo.GetTile("j3");
            } else if (army == E_Army.Black) {
                tile = gameInfo.GetTile("p23");
            } else {
                tile = gameInfo.GetTile("c22");
            }
        } else if (name == "Rook3") {
            if (army == E_Army.White) {
                tile = gameInfo.GetTile("m4");
            } else if (army == E_Army.Black) {
                tile = gameInfo.GetTile("n27");
            } else {
                tile = gameInfo.GetTile("b17");
            }
        }
        
        base.AssignInitialTile();
        
    }

    // Update is called once per frame
    protected override void Update() {

        base.Update();

    }

    /// <summary>
    /// Only the first move clears initialPos and sets wasInitialPos on that move; any later move
    /// leaves both alone.
    /// </summary>
    public override void AdditionalMoveActions(Move currentMove, bool isRealMove) {

        if (initialPos) {
            initialPos = false;
            currentMove.wasInitialPos = true;
        }

    }

    /// <summary>
    /// Undo for AdditionalMoveActions: restores initialPos only when the cancelled move is the one
    /// that first moved the rook; cancelling a later move keeps it false.
    /// </summary>
    public override void CancelAdditionalMoveActions(Move currentMove) {

        if (currentMove.wasInitialPos) {
            initialPos = true;
        }

    }

    /// <summary>
    /// Walks six rays from the current tile, each in the same two modes. In normal mode, empty
    /// tiles become moves and the first piece met decides between a capture and a protection. Past
    /// that piece, king-check mode scans on only to see whether a king is the next piece behind it,
    /// and if so flags this rook as dangerous to that king. Results go into inherited fields and
    /// lists; this method adds to them and does not clear them.
    /// </summary>
    public override void ComputeValidMoves () {
        // The column letter is read at index 4 of the tile's name and the row number from index 5
        // to the end; for a name ending in "g4" this gives letter 'g' and number 4.
        char currentTileLetter = tile.name[4];
        string currentTileNumberString = tile.name.Substring(5);
        int currentTileNumber = int.Parse(currentTileNumberString);
        // The letter as its character code, stepped by one in the four slanted rays and cast back
        // with (char) to rebuild tile keys.
        int currentTileLetterInt = currentTileLetter;

        // Each ray starts in normal mode; if the flag carried over from a previous ray, that ray's
        // empty tiles would be skipped and only a king would be looked for.
        justCheckingForPotentialThreatToKings = false;

        //Vertical top
        for (int i = currentTileNumber + 2; i < 29; i+=2) {
            Tile tileToCheck = gameInfo.GetTile(currentTileLetter + "" + i);
            // A key with no tile ends the ray, which is the only stop when a ray leaves the board
            // before reaching its numeric bounds.
            if (!tileToCheck)
                break;
            // An empty tile is a plain move only in normal mode; in king-check mode empty tiles
            // match neither branch and the walk just continues.
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces

                if (!justCheckingForPotentialThreatToKings) {
                    // Opposite army: the tile is a capture move. If that piece is named "King",
                    // the ray stops after flagging that army's king; any other enemy goes on to
                    // the mode check below.
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        // Own army: the tile is not a move target; the piece is added to
                        // piecesToWatch and the tile is recorded as a potential attack move, the
                        // square this rook defends.
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        // A defended friendly piece standing within radius 2 of any of the three
                        // kings flags this rook for that king, whatever army the king belongs to.
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        // Protection total grows by the defended piece's GetPosessionScore, with
                        // kings excluded; defending another rook adds 5.
                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    // After the first non-king piece, the walk goes on past it in king-check mode,
                    // unless this rook is already flagged as dangerous for kings, in which case
                    // the ray ends.
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    // King-check mode: only the next piece on the ray matters. If it is named
                    // "King", that army's king is flagged, even this rook's own, and the ray ends
                    // either way. Example: a line of rook, enemy knight, enemy king gives a
                    // capture on the knight and a danger flag for that king.
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

        // Reset for the same reason as before the first ray.
        justCheckingForPotentialThreatToKings = false;

        //Vertical bottom
        for (int i = currentTileNumber - 2; i > 0; i-=2) {
            Tile tileToCheck = gameInfo.GetTile(currentTileLetter + "" + i);
            if (!tileToCheck)
                break;
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces
                
                if (!justCheckingForPotentialThreatToKings) {
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

        justCheckingForPotentialThreatToKings = false;

        //Horizontal right
        for (int i = currentTileLetterInt + 1, j = currentTileNumber + 1; i < 115 && j < 29; i++, j++) {
            Tile tileToCheck = gameInfo.GetTile((char)i + "" + j);
            if (!tileToCheck)
                break;
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces
                
                if (!justCheckingForPotentialThreatToKings) {
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

        justCheckingForPotentialThreatToKings = false;

        //Horizontal left
        for (int i = currentTileLetterInt - 1, j = int.Parse(currentTileNumberString) + 1; i < 115 && j < 29; i--, j++) {
            Tile tileToCheck = gameInfo.GetTile((char)i + "" + j);
            if (!tileToCheck)
                break;
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces
                
                if (!justCheckingForPotentialThreatToKings) {
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

        justCheckingForPotentialThreatToKings = false;

        //Horizontal right - bottom
        for (int i = currentTileLetterInt + 1, j = currentTileNumber - 1; i < 115 && j < 29; i++, j--) {
            Tile tileToCheck = gameInfo.GetTile((char)i + "" + j);
            if (!tileToCheck)
                break;
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces
                
                if (!justCheckingForPotentialThreatToKings) {
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

        justCheckingForPotentialThreatToKings = false;

        //Horizontal left - bottom
        for (int i = currentTileLetterInt - 1, j = currentTileNumber - 1; i < 115 && j < 29; i--, j--) {
            Tile tileToCheck = gameInfo.GetTile((char)i + "" + j);
            if (!tileToCheck)
                break;
            if (!tileToCheck.piece && !justCheckingForPotentialThreatToKings) {
                AddValidMove(tileToCheck);
            } else if (tileToCheck.piece) {
                //tente things with the opposite army's pieces
                
                if (!justCheckingForPotentialThreatToKings) {
                    if (tileToCheck.piece.army != army) {
                        AddValidMove(tileToCheck);
                        if (tileToCheck.piece.name == "King") {
                            FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                            break;
                        }
                    } else if (tileToCheck.piece.army == army) {
                        piecesToWatch.Add(tileToCheck.piece);
                        AddPotentialAttackMove(tileToCheck);

                        if (tileToCheck.IsPieceWithinRadius(gameInfo.whiteKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.White);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.blackKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Black);
                        }
                        if (tileToCheck.IsPieceWithinRadius(gameInfo.greyKing, 2)) {
                            FlagAsPotentiallyDangerousForKing(E_Army.Grey);
                        }

                        if (tileToCheck.piece.type != E_PieceType.King)
                            protectedPieces += tileToCheck.piece.GetPosessionScore();

                    }
                    if (!IsAlreadyPotentiallyDangerousForKings()) {
                        justCheckingForPotentialThreatToKings = true;
                    } else {
                        break;
                    }
                } else {
                    if (tileToCheck.piece.name == "King") {
                        FlagAsPotentiallyDangerousForKing(tileToCheck.piece.army);
                    }
                    break;
                }
            }
        }

    }

    /// <summary>
    /// The army and this rook's slot on the king (rook1, rook2 or rook3) pick a fixed tile that is
    /// passed as rookInitialTile. For rook1 and rook3 the final tile is the king's current tile.
    /// </summary>
    public void AddCastlingMove() {
        if (king && king.IsValidMove(tile)) {
            // Both stay null when the army is None or this rook is none of the king's three rooks,
            // and they are still passed on to AddValidCastlingMove in that case.
            Tile rookInitialTile = null;
            Tile rookFinalTile = null;
            
            if (army == E_Army.White) {
                if (this == king.rook1) {
                    rookInitialTile = gameInfo.GetTile("h3");
                    rookFinalTile = king.tile; //tile where the king must move as well
                } else if (this == king.rook2) {
                    rookInitialTile = gameInfo.GetTile("j1");
                    //different paradigm: the king doesn't move since the rook jumps over him
                } else if (this == king.rook3) {
                    rookInitialTile = gameInfo.GetTile("l3");
                    rookFinalTile = king.tile;
                }
            } else if (army == E_Army.Grey) {
                if (this == king.rook1) {
                    rookInitialTile = gameInfo.GetTile("d25");
                    rookFinalTile = king.tile;
                } else if (this == king.rook2) {
                    rookInitialTile = gameInfo.GetTile("b23");
                } else if (this == king.rook3) {
                    rookInitialTile = gameInfo.GetTile("b19");
                    rookFinalTile = king.tile;
                }
            } else if (army == E_Army.Black) {
                if (this == king.rook1) {
                    rookInitialTile = gameInfo.GetTile("q20");
                    rookFinalTile = king.tile;
                } else if (this == king.rook2) {
                    rookInitialTile = gameInfo.GetTile("q24");
                } else if (this == king.rook3) {
                    rookInitialTile = gameInfo.GetTile("o26");
                    rookFinalTile = king.tile;
                }
            }
                
            // Arguments in order: the fixed initial tile, the king, the king's current tile, this
            // rook's current tile and the final tile, which is null for rook2.
            AddValidCastlingMove(rookInitialTile, king, king.tile, tile, rookFinalTile);
        }
    }

    /// <summary>
    /// Fixed value of a rook; a piece defending this rook adds it to its own protectedPieces, as
    /// the rays above add the value of each piece this rook defends.
    /// </summary>
    public override int GetPosessionScore() {
        return 5;
    }

}
