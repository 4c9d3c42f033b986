/*
 * Runs a pawn of one of three armies on a board whose tiles are named by a letter and a number: it
 * places each pawn on its start tile, lists its steps, captures and threatened tiles, and keeps
 * move state. Tile arithmetic treats the character at index 4 of a tile name as the letter and the
 * rest as the number. ComputeValidMoves fills validMoves, peacefulMoves and the potential attack
 * lists. ComputePotentialAdditionalAttackMoves reads those through IsAttackMove, so it must run
 * after them, and FlagAttackableTiles then adds this pawn to each target tile's
 * piecesAbleToAttackHere. AdditionalMoveActions runs after each move: it updates advancement,
 * gives en passant moves to enemy pawns found in those tile lists, and starts promotion, while
 * CancelAdditionalMoveActions reverses the advancement changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pawn : Piece {

    /// <summary>
    /// Stays true until the first AdditionalMoveActions call, and only while it is true are the
    /// two- and three-step forward tiles looked up; CancelAdditionalMoveActions sets it back when
    /// the undone move carries wasInitialPos.
    /// </summary>
    bool initialPos;							// has the piece never moved?
	/// <summary>
	/// Tiles advanced so far: 0 after Init, then +3 or +2 for a first move whose number changed
	/// like a three- or two-step advance, and +1 for any other move; it is the advancement score
	/// and the base for each move's pawnAdvancement.
	/// </summary>
	public int advancement;
    public bool didGenerateEnPassantMoves;
    /// <summary>
    /// Rebuilt from scratch by ComputePotentialAdditionalAttackMoves; only the end tiles are read,
    /// by FlagAttackableTiles and IsAdditionalPotentialAttackMove.
    /// </summary>
    public List<Move> potentialAdditionalAttackMoves = new List<Move>(); // applies when we move next to an opponent's pawn in OUR territory
    /// <summary>
    /// Non-capturing moves (forward steps and territory diagonal steps), cleared at the start of
    /// each ComputeValidMoves; IsAttackMove uses it so these never count as attacks.
    /// </summary>
    public List<Move> peacefulMoves = new List<Move>();
    /// <summary>
    /// Filled by an enemy pawn's CheckAndCreateEnPassantMoves during a real move, then copied into
    /// validMoves by ComputeValidMoves when it is this army's turn.
    /// </summary>
    public List<Move> enPassantMoves = new List<Move>();                // en passant are special attack moves

    protected override void Start() {
        base.Start();
    }

    /// <summary>
    /// Marks the pawn as a possible danger to all three kings from the start and resets the
    /// first-move state, with the type set before base.Init runs.
    /// </summary>
    public override void Init() {
        this.type = E_PieceType.Pawn;
        this.FlagAsPotentiallyDangerousForKing(E_Army.White);
        this.FlagAsPotentiallyDangerousForKing(E_Army.Grey);
        this.FlagAsPotentiallyDangerousForKing(E_Army.Black);
        this.initialPos = true;
		this.advancement = 0;
        base.Init();
    }

    /// <summary>
    /// Start tile is picked from the object name Pawn1 to Pawn12 and the army; any army other than
    /// White and Black takes the third tile. A name outside that set leaves tile unchanged before
    /// base.AssignInitialTile.
    /// </summary>
    protected override void AssignInitialTile(){
        // WHITE FORWARD PAWNS
        if (this.name == "Pawn1"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("g6");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("p17");
            else this.tile = this.gameInfo.GetTile("f25");
		}
        else if (this.name == "Pawn2"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("h5");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("p19");
            else this.tile = this.gameInfo.GetTile("e24");
		}
        else if (this.name == "Pawn3"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("h7");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("o18");
            else this.tile = this.gameInfo.GetTile("f23");
		}
        else if (this.name == "Pawn4"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("i4");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("p21");
            else this.tile = this.gameInfo.GetTile("d23");
		}
        else if (this.name == "Pawn5"){
			if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("i6");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("o20");
            else this.tile = this.gameInfo.GetTile("e22");
		}
        else if (this.name == "Pawn6"){
			if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("j5");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("o22");
			else this.tile = this.gameInfo.GetTile("d21");
		}
        else if (this.name == "Pawn7"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("j7");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("n21");
            else this.tile = this.gameInfo.GetTile("e20");
		}
        else if (this.name == "Pawn8"){
			if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("k4");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("o24");
			else this.tile = this.gameInfo.GetTile("c20");
		}
        else if (this.name == "Pawn9"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("k6");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("n23");
            else this.tile = this.gameInfo.GetTile("d19");
		}
        else if (this.name == "Pawn10"){
			if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("l5");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("n25");
			else this.tile = this.gameInfo.GetTile("c18");
		}
        else if (this.name == "Pawn11"){
            if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("l7");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("m24");
            else this.tile = this.gameInfo.GetTile("d17");
		}
        else if (this.name == "Pawn12"){
			if(this.army == E_Army.White) this.tile = this.gameInfo.GetTile("m6");
            else if (this.army == E_Army.Black) this.tile = this.gameInfo.GetTile("m26");
			else this.tile = this.gameInfo.GetTile("c16");
		}

        base.AssignInitialTile();
    }

    protected override void Update() {
        base.Update();                      // for piece position
    }

    /// <summary>
    /// A tile counts as attacked when it is a valid move onto an enemy piece that is not one of the
    /// peaceful moves, so a forward or diagonal step never counts even if an enemy now stands on
    /// its tile, or when it is a potential attack move (an empty or friendly tile on a capture
    /// line).
    /// </summary>
    public override bool IsAttackMove(Tile givenTile) {
        if ((this.IsValidMove(givenTile)
             && givenTile.piece
             && givenTile.piece.army != this.army
             && !this.IsPeacefulMove(givenTile)) || this.IsPotentialAttackMove(givenTile))
            return true;
        else return false;
    }

    /// <summary>
    /// Compares tile references across the current peacefulMoves; an empty list gives false.
    /// </summary>
    public bool IsPeacefulMove(Tile givenTile) {
        foreach(Move move in this.peacefulMoves){
            if(move.endTile == givenTile) return true;
        }
        return false;
    }

    /// <summary>
    /// Same scan over potentialAdditionalAttackMoves, which hold only the extra threatened tiles
    /// built for the other side's turn.
    /// </summary>
    public bool IsAdditionalPotentialAttackMove(Tile givenTile) {
        foreach(Move move in this.potentialAdditionalAttackMoves){
            if(move.endTile == givenTile) return true;
        }
        return false;
    }

    /// <summary>
    /// The move's killed piece is set only when an enemy stands on the tile; an empty or friendly
    /// tile gives null.
    /// </summary>
    protected void AddAdditionalPotentialAttackMove(Tile endTile){
        Move move = new Move(
            this.tile,
            endTile,
            this,
            (endTile.piece && endTile.piece.army != this.army) ? endTile.piece : null
        );
        this.potentialAdditionalAttackMoves.Add(move);
    }

    /// <summary>
    /// Callers pass only empty tiles, so the killed piece here comes out null.
    /// </summary>
    protected void AddPeacefulMove(Tile endTile){
        Move move = new Move(
            this.tile,
            endTile,
            this,
            (endTile.piece && endTile.piece.army != this.army) ? endTile.piece : null
        );
        this.peacefulMoves.Add(move);
    }

    // Called after a move made with this piece
    public override void AdditionalMoveActions(Move currentMove, bool isRealMove){

        // generate de l'en passant
        if (this.initialPos == true){
			// The flag is cleared here and copied onto the move as wasInitialPos, which is all
			// CancelAdditionalMoveActions has to restore it from.
			this.initialPos = false;
            currentMove.wasInitialPos = true;
			// Only the number parts of the tile names are compared: index 4 holds the letter, so
			// Substring(5) is the number, e.g. a White move from g6 to g12 gives 6 and 12.
			int startTileValue = int.Parse(currentMove.startTile.name.Substring(5));
			int endTileValue = int.Parse(currentMove.endTile.name.Substring(5));
            // A difference of +6 (White steps +2 per tile) or -3 (Black and Grey step -1 per tile)
            // is taken as a three-step advance. Example: White g6 to g12 adds 3 and checks en
            // passant on g8 and g10; Black p17 to m14 checks o16 and n15.
            if (endTileValue == startTileValue + 6
                || endTileValue == startTileValue - 3) {        // if moved forward 2 tiles
                this.advancement += 3;
                // The single | keeps both calls running even when the first returns true, so enemy
                // pawns near either skipped tile get their en passant move.
                if(this.CheckAndCreateEnPassantMoves(currentMove.startTile, 1, isRealMove)
                    | this.CheckAndCreateEnPassantMoves(currentMove.startTile, 2, isRealMove)){
                    currentMove.didGenerateEnPassantMoves = true;
                }
            }
            else if (endTileValue == startTileValue + 4
                    || endTileValue == startTileValue - 2) {        // if moved forward 1 tile
                // A difference of +4 (White) or -2 (others) is taken as two steps, leaving one
                // skipped tile, offset 1; e.g. White g6 to g10 checks only g8.
                this.advancement += 2;
                if(this.CheckAndCreateEnPassantMoves(currentMove.startTile, 1, isRealMove)){
                    currentMove.didGenerateEnPassantMoves = true;
                }
            }
            else this.advancement++;                                // if riped a Pawn
        }
		else this.advancement++;	// if riped a Pawn

        // check for promotion
        if(this.tile.army != this.army && this.CheckForPromotion()) {
            // Promotion is only tried on a tile of another army's territory and when
            // CheckForPromotion finds the board edge ahead; the move keeps this pawn so the
            // promotion can be linked back to it.
            currentMove.didPromoteAPawn = true;
            currentMove.PromotedPawnBackup = this;
            if(isRealMove) {
                // An AI player's pawn becomes a Queen at once, while a human player's pawn is
                // lifted 0.18 above the end tile and input stays blocked until Promote, which
                // clears isPromoting and re-enables input on a real move, is called.
                if(gameInfo.IsCurrentPlayerAI()) this.Promote(isRealMove, "Queen");
                else {
                    gameInfo.animationStartTime = Time.time;
                    this.SetAnimationPath(
                        currentMove.startTile.myTransform.position,
                        currentMove.endTile.myTransform.position + new Vector3(0f, 0.18f, 0f)
                    );
                    gameInfo.isPromoting = true;
                    gameInfo.allowGameInputs = false;
                }
            }
            else this.Promote(isRealMove, "Queen");
        }
    }

    /// <summary>
    /// A first move is undone by restoring the Init state, since advancement was 0 before it; any
    /// later move added exactly 1, so subtracting 1 reverses it.
    /// </summary>
    public override void CancelAdditionalMoveActions(Move currentMove){
        if(currentMove.wasInitialPos) {
            this.initialPos = true;
            this.advancement = 0;
        }
        else this.advancement -= 1;
    }

    /// <summary>
    /// Looks at the tile skipped at step tileOffset of a multi-step advance and returns true when
    /// an enemy pawn is listed as able to attack it; only on a real move does it also add the en
    /// passant move and flag that pawn.
    /// </summary>
    bool CheckAndCreateEnPassantMoves(Tile moveStartTile, int tileOffset, bool isRealMove){
        bool result = false;

        Tile potentialEnPassantTile = null;
        string potentialEnPassantTileName = null;
        // The letter is used as its character code so that adding or subtracting an offset moves
        // to the neighbouring letter, e.g. 'g' + 1 gives 'h'.
        char startTileFirstPart = moveStartTile.name[4];
        string startTileSecondPart = moveStartTile.name.Substring(5);
        int startTileSecondPartValue = int.Parse(startTileSecondPart);
        int startTileFirstPartValue = startTileFirstPart;

        if(this.army == E_Army.White) {
            // White's skipped tiles keep the letter and step the number by 2, e.g. start g6 with
            // offset 1 gives g8 and offset 2 gives g10.
            potentialEnPassantTileName = "" + startTileFirstPart + (startTileSecondPartValue + 2 * tileOffset);
        }
        else if(this.army == E_Army.Black) {
            // Black steps both letter and number down by the offset, e.g. start p17 with offset 1
            // gives o16.
            potentialEnPassantTileName = "" + (char)(startTileFirstPartValue - tileOffset) + (startTileSecondPartValue - tileOffset);
        }
        else if(this.army == E_Army.Grey) {
            // Grey raises the letter and lowers the number, e.g. start f25 with offset 1 gives
            // g24.
            potentialEnPassantTileName = "" + (char)(startTileFirstPartValue + tileOffset) + (startTileSecondPartValue - tileOffset);
        }


        if(potentialEnPassantTileName != null) {
            potentialEnPassantTile = gameInfo.GetTile(potentialEnPassantTileName);
            if(potentialEnPassantTile != null) {
                // piecesAbleToAttackHere is the list FlagAttackableTiles fills, so it reflects the
                // last time moves were flagged, from before this move.
                foreach(Piece pieceAbleToAttack in potentialEnPassantTile.piecesAbleToAttackHere){
                    if(pieceAbleToAttack.army != this.army && pieceAbleToAttack.type == E_PieceType.Pawn) {
                        // On a simulated move nothing is added, but result still becomes true, so
                        // the move is still marked as having generated en passant moves.
                        if(isRealMove) {
                            Debug.Log(pieceAbleToAttack.name + " will be able to move en passant on " + potentialEnPassantTile.name);
                            (pieceAbleToAttack as Pawn).enPassantMoves.Add(new Move(pieceAbleToAttack.tile, potentialEnPassantTile, pieceAbleToAttack, this));
                            (pieceAbleToAttack as Pawn).enPassantMoves[(pieceAbleToAttack as Pawn).enPassantMoves.Count - 1].isEnPassant = true;
                            // The en passant move is built from the enemy pawn's current tile to
                            // the skipped tile, with this pawn as the piece it kills, and the
                            // enemy is flagged to recompute so the move shows up.
                            pieceAbleToAttack.autoFlagAsNeedingToRecomputeMoves = true;
                        }
                        result = true;
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// For each army it adds forward steps, the two front captures, and extra diagonal moves that
    /// apply in or near another army's territory, then pending en passant moves and king-proximity
    /// flags. Each capture target that is empty or friendly becomes a potential attack move
    /// instead.
    /// </summary>
    public override void ComputeValidMoves() {
        Tile tempTile = null;
        Tile tempTile2 = null;
        Tile tempTile3 = null;
        char tileFirstPart = this.tile.name[4];
        string tileSecondPart = this.tile.name.Substring(5);
        int tileSecondPartValue = int.Parse(tileSecondPart);
        int tileFirstPartValue = tileFirstPart;

        // Only peacefulMoves is cleared here; each added valid move then gets pawnAdvancement set
        // on the last entry of validMoves.
        this.peacefulMoves.Clear();

        if (this.army == E_Army.White){
            // moves
            tempTile = this.gameInfo.GetTile(""+tileFirstPart+(tileSecondPartValue + 2));
            if(this.initialPos == true)
                tempTile2 = this.gameInfo.GetTile(""+tileFirstPart+(tileSecondPartValue + 4));
            if(this.initialPos == true)
                tempTile3 = this.gameInfo.GetTile(""+tileFirstPart+(tileSecondPartValue + 6));

            // Each further step is looked at only if the step before is empty, so a blocker stops
            // the advance and is added to piecesToWatch.
            if (tempTile && !tempTile.piece){ 	                // FRONT
				this.AddValidMove(tempTile);
                this.AddPeacefulMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
                if (tempTile2 && !tempTile2.piece){             // FRONTX2
					this.AddValidMove(tempTile2);
                    this.AddPeacefulMove(tempTile2);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 2;
                    if (tempTile3 && !tempTile3.piece){         // FRONTX3
						this.AddValidMove(tempTile3);
                        this.AddPeacefulMove(tempTile3);
						this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 3;
                    }
                    else if (tempTile3 && tempTile3.piece){     // FRONTX3 PIECE
                        this.piecesToWatch.Add(tempTile3.piece);
                    }
                }
                else if (tempTile2 && tempTile2.piece){         // FRONTX2 PIECE
                    this.piecesToWatch.Add(tempTile2.piece);
                }
            }
            else if (tempTile && tempTile.piece){               // FRONT PIECE
                this.piecesToWatch.Add(tempTile.piece);
            }


            // attacks
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue + 3));
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){              // FRONTLEFT
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTLEFT "POSSIBLE ATTACK"
                // An empty or friendly tile is still threatened; a friendly non-King piece there
                // adds its possession score to protectedPieces.
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }

            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue + 3));
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){              // FRONTRIGHT
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTRIGHT "POSSIBLE ATTACK"
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }

			// These moves apply when the pawn stands in Black's territory or on its border, or in
			// its own territory while a Black invader is present.
			if ((this.gameInfo.blackInvaderInWhiteTerritory && this.tile.army == this.army) || this.tile.army == E_Army.Black || this.tile.isBlackBorder){
				// The step letter +1, number +1 is the reverse of a Black pawn's forward step, so
				// it is a non-capturing move.
				tempTile  = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue + 1));
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);								// BLACK'S PAWN PROTECTION
                    this.AddPeacefulMove(tempTile);
                    this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
				else if(tempTile && tempTile.piece){						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }
						
				// The capture tile letter +2 with the same number is handled like the front
				// captures: capture on an enemy, potential attack otherwise.
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 2)+tileSecondPart);   
				if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // DIAGONAL 2
					this.AddValidMove(tempTile);											// BLACK'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}

			// Same pattern for Grey's territory with the letter offsets negated: letter -1, number
			// +1 to move, letter -2 to capture.
			if ((this.gameInfo.greyInvaderInWhiteTerritory && this.tile.army == this.army) || this.tile.army == E_Army.Grey || this.tile.isGreyBorder){
				tempTile  = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue + 1));
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);								// GREY'S PAWN PROTECTION
                    this.AddPeacefulMove(tempTile);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile && tempTile.piece){						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }
						
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 2)+tileSecondPart);   
				if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // DIAGONAL 2
					this.AddValidMove(tempTile);											// GREY'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}
        }
        else if (this.army == E_Army.Black){
            // moves
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue - 1));
            if(this.initialPos == true)
                tempTile2 = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 2)+(tileSecondPartValue - 2));
            if(this.initialPos == true)
                tempTile3 = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 3)+(tileSecondPartValue - 3));

            if (tempTile && !tempTile.piece){                   // FRONT
				this.AddValidMove(tempTile);
                this.AddPeacefulMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
                if (tempTile2 && !tempTile2.piece){             // FRONTX2
					this.AddValidMove(tempTile2);
                    this.AddPeacefulMove(tempTile2);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 2;
                    if (tempTile3 && !tempTile3.piece){         // FRONTX3
						this.AddValidMove(tempTile3);
                        this.AddPeacefulMove(tempTile3);
						this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 3;
                    }
                    else if (tempTile3 && tempTile3.piece){     // FRONTX3 PIECE
                        this.piecesToWatch.Add(tempTile3.piece);
                    }
                }
                else if (tempTile2 && tempTile2.piece){         // FRONTX2 PIECE
                    this.piecesToWatch.Add(tempTile2.piece);
                }
            }
            else if (tempTile && tempTile.piece){               // FRONT PIECE
                this.piecesToWatch.Add(tempTile.piece);
            }

            // attacks
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue - 3));
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){              // FRONTLEFT: ATTACK
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTLEFT "POSSIBLE ATTACK"
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }
				
			tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 2)+tileSecondPart);
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // FRONTRIGHT: ATTACK
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTRIGHT "POSSIBLE ATTACK"
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }

			// In White's territory, or on its border or with a White invader at home, Black gets
			// the step with the same letter and number -2 (the reverse of White's forward step)
			// and the capture at letter +1, number -3.
			if ((this.gameInfo.whiteInvaderInBlackTerritory && this.tile.army == this.army) || this.tile.army == E_Army.White || this.tile.isWhiteBorder){
				tempTile = this.gameInfo.GetTile(""+tileFirstPart+(tileSecondPartValue - 2));   
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);								// WHITE'S PAWN PROTECTION
                    this.AddPeacefulMove(tempTile);
                    this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if(tempTile && tempTile.piece) {						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }

				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue - 3));
                if (tempTile && tempTile.piece && tempTile.piece.army != this.army){             // DIAGONAL 2: ATTACK
					this.AddValidMove(tempTile);											// WHITE'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}

			// In Grey's territory, Black gets the step letter -1, number +1 (the reverse of Grey's
			// forward step) and the capture at letter -1, number +3.
			if ((this.gameInfo.greyInvaderInBlackTerritory && this.tile.army == this.army) || this.tile.army == E_Army.Grey || this.tile.isGreyBorder){
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue + 1));
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);								// GREY'S PAWN PROTECTION
                    this.AddPeacefulMove(tempTile);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if(tempTile && tempTile.piece) {						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }
						
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue + 3));   
				if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // DIAGONAL 2: ATTACK
					this.AddValidMove(tempTile);											// GREY'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}
        }
        else if (this.army == E_Army.Grey){
            // moves
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue - 1));
            if(this.initialPos == true)
                tempTile2 = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 2)+(tileSecondPartValue - 2));
            if(this.initialPos == true)
                tempTile3 = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 3)+(tileSecondPartValue - 3));

            if (tempTile && !tempTile.piece){                   // FRONT
				this.AddValidMove(tempTile);
                this.AddPeacefulMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
                if (tempTile2 && !tempTile2.piece){             // FRONTX2
					this.AddValidMove(tempTile2);
                    this.AddPeacefulMove(tempTile2);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 2;
                    if (tempTile3 && !tempTile3.piece){         // FRONTX3
						this.AddValidMove(tempTile3);
                        this.AddPeacefulMove(tempTile3);
						this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 3;
                    }
                    else if (tempTile3 && tempTile3.piece){     // FRONTX3 PIECE
                        this.piecesToWatch.Add(tempTile3.piece);
                    }
                }
                else if (tempTile2 && tempTile2.piece){         // FRONTX2 PIECE
                    this.piecesToWatch.Add(tempTile2.piece);
                }
            }
            else if (tempTile && tempTile.piece){               // FRONT PIECE
                this.piecesToWatch.Add(tempTile.piece);
            }

            // attacks
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue - 3));
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){              // FRONTLEFT: ATTACK
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTLEFT "POSSIBLE ATTACK"
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }
				
			tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 2)+tileSecondPart);
            if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // FRONTRIGHT: ATTACK
				this.AddValidMove(tempTile);
				this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
			}
            else if (tempTile){				// FRONTRIGHT "POSSIBLE ATTACK"
                this.AddPotentialAttackMove(tempTile);
                if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                    this.protectedPieces += tempTile.piece.GetPosessionScore();
            }

			// In White's territory, Grey gets the step with the same letter and number -2 and the
			// capture at letter -1, number -3.
			if ((this.gameInfo.whiteInvaderInGreyTerritory && this.tile.army == this.army) || this.tile.army == E_Army.White || this.tile.isWhiteBorder){
				tempTile = this.gameInfo.GetTile(""+tileFirstPart+(int.Parse(tileSecondPart) - 2));   
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);							// WHITE'S PAWN PROTECTION 
                    this.AddPeacefulMove(tempTile);
                    this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if(tempTile && tempTile.piece) {						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }

				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue - 3));
                if (tempTile && tempTile.piece && tempTile.piece.army != this.army){             // DIAGONAL 2: ATTACK
					this.AddValidMove(tempTile);											// WHITE'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}

			// In Black's territory, Grey gets the step letter +1, number +1 (the reverse of
			// Black's forward step) and the capture at letter +1, number +3.
			if ((this.gameInfo.blackInvaderInGreyTerritory && this.tile.army == this.army) || this.tile.army == E_Army.Black || this.tile.isBlackBorder){
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue + 1));
				if (tempTile && !tempTile.piece){							// DIAGONAL 1
					this.AddValidMove(tempTile);								// BLACK'S PAWN PROTECTION
                    this.AddPeacefulMove(tempTile);
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if(tempTile && tempTile.piece) {						// DIAGONAL 1 PIECE
                    this.piecesToWatch.Add(tempTile.piece);
                }
						
				tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue + 3));   
				if (tempTile && tempTile.piece && tempTile.piece.army != this.army){          // DIAGONAL 2: ATTACK
					this.AddValidMove(tempTile);											// BLACK'S PAWN PROTECTION
					this.validMoves[this.validMoves.Count - 1].pawnAdvancement = this.advancement + 1;
				}
                else if (tempTile){						// DIAGONAL 2 "POSSIBLE ATTACK"
                    this.AddPotentialAttackMove(tempTile);
                    if(tempTile.piece && tempTile.piece.type != E_PieceType.King && tempTile.piece.army == this.army)
                        this.protectedPieces += tempTile.piece.GetPosessionScore();
                }
			}
        }

        // GENERATE EN PASSANT
        if(this.enPassantMoves.Count > 0) {
            // Stored en passant moves become valid only on this army's turn, and any whose target
            // pawn no longer has a tile is skipped.
            if(this.gameInfo.GetCurrentPlayer() == this.army) {
                foreach(Move enPassantMove in this.enPassantMoves) {
                    if(!enPassantMove.killedPiece.tile) continue;   // the pawn to take was taken since
                    Debug.Log("Added an en passant move to " + this.name + " that will kill " + enPassantMove.killedPiece);
                    this.validMoves.Add(enPassantMove);
                }
            }
            // The pawn is flagged for recomputation whenever en passant moves are pending,
            // whoever's turn it is.
            this.autoFlagAsNeedingToRecomputeMoves = true;
        }

        // flag eliminated armies' King as "endangered" if this piece gets close to it
        if(gameInfo.eliminatedArmy != E_Army.White 
            && this.tile.IsPieceWithinRadius(gameInfo.whiteKing, 2)){
                // Kings of armies that are not eliminated are flagged when this pawn is within
                // radius 2 of them; this code only sets these flags and never clears them.
                this.FlagAsPotentiallyDangerousForKing(E_Army.White);
        }
        if(gameInfo.eliminatedArmy != E_Army.Black 
            && this.tile.IsPieceWithinRadius(gameInfo.blackKing, 2)){
                this.FlagAsPotentiallyDangerousForKing(E_Army.Black);
        }
        if(gameInfo.eliminatedArmy != E_Army.Grey 
            && this.tile.IsPieceWithinRadius(gameInfo.greyKing, 2)){
                this.FlagAsPotentiallyDangerousForKing(E_Army.Grey);
        }
    }

    /// <summary>
    /// On the opposing army's turn, a pawn in its own territory also threatens the capture tile it
    /// would use against that army, unless IsAttackMove already covers it. This reads validMoves
    /// and peacefulMoves, so ComputeValidMoves has to run first.
    /// </summary>
    public void ComputePotentialAdditionalAttackMoves() {
        this.potentialAdditionalAttackMoves.Clear();
        Tile tempTile = null;
        char tileFirstPart = this.tile.name[4];
        string tileSecondPart = this.tile.name.Substring(5);
        int tileSecondPartValue = int.Parse(tileSecondPart);
        int tileFirstPartValue = tileFirstPart;

        if (this.army == E_Army.White){
            // White's tile letter +2, same number, is its diagonal capture against Black, and is
            // added only while Black is to move and the pawn is in White's territory.
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 2)+tileSecondPart);   
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.Black && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){        //DIAGONAL6
                this.AddAdditionalPotentialAttackMove(tempTile);
            }

            // The mirrored tile letter -2 is used for Grey's turn.
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 2)+tileSecondPart);        
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.Grey && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){          //DIAGONAL5                            
                this.AddAdditionalPotentialAttackMove(tempTile);
            }
        }
        else if (this.army == E_Army.Black){
            // Black threatens letter +1, number -3 on White's turn and letter -1, number +3 on
            // Grey's turn, matching its territory captures.
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue - 3));        
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.White && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){           //DIAGONAL3
                this.AddAdditionalPotentialAttackMove(tempTile);
            }

            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue + 3));        
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.Grey && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){          //DIAGONAL4
                this.AddAdditionalPotentialAttackMove(tempTile);
            }
        }
        else if (this.army == E_Army.Grey){
            // Grey threatens letter -1, number -3 on White's turn and letter +1, number +3 on
            // Black's turn.
            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue - 1)+(tileSecondPartValue - 3));        
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.White && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){           //DIAGONAL1
                this.AddAdditionalPotentialAttackMove(tempTile);
            }

            tempTile = this.gameInfo.GetTile(""+(char)(tileFirstPartValue + 1)+(tileSecondPartValue + 3));        
            if (tempTile && this.gameInfo.GetCurrentPlayer() == E_Army.Black && this.tile.army == this.army
                 && !this.IsAttackMove(tempTile)){          //DIAGONAL2
                this.AddAdditionalPotentialAttackMove(tempTile);
            }
        }
    }

    /// <summary>
    /// Adds this pawn to the attacker list of every tile it could capture on: valid moves that kill
    /// a piece (including en passant), then all potential attack moves, then the extra ones.
    /// </summary>
    public override void FlagAttackableTiles(){
        // monitor possible attacks
        foreach(Move move in this.validMoves){
            if(move.killedPiece != null){
                move.endTile.piecesAbleToAttackHere.Add(this);
            }
        }
        foreach(Move move in this.potentialAttackMoves){
            move.endTile.piecesAbleToAttackHere.Add(this);
        }
        // monitor ADDITIONAL possible attacks
        foreach(Move move in this.potentialAdditionalAttackMoves){
            // The Contains check keeps an extra threat from listing this pawn twice on a tile
            // already added above.
            if(!move.endTile.piecesAbleToAttackHere.Contains(this)){
                move.endTile.piecesAbleToAttackHere.Add(this);
            }
        }
    }

    // renders selected piece invisible and prepare
    public void Promote(bool isRealMove, string promoteTo) {
        // The prefab is found by the piece name under Prefabs/PromotionReferences;
        // AdditionalMoveActions passes "Queen" for AI and simulated moves.
        GameObject newPieceObject = Object.Instantiate(Resources.Load("Prefabs/PromotionReferences/" + promoteTo)) as GameObject;
        Piece newPiece = newPieceObject.GetComponent ("Piece") as Piece;

        // Logs an error when the loaded object has no Piece component.
        if(!newPiece) Debug.LogError("String 'PromoteTo' for promotion of " + this.name + "-" + this.army + " is invalid");

		// Black and Grey get a texture offset on this pawn's material, while White keeps its
		// current offset.
		if(this.army == E_Army.Black)
			this.renderer.material.mainTextureOffset = new Vector2(0, 0.5f);
		else if(this.army == E_Army.Grey)
			this.renderer.material.mainTextureOffset = new Vector2(0.5f, 0);
		
        // The new piece takes this pawn's army and tile, and is added to the last entry of
        // movesHistory to recompute its moves, so at least one move must already be recorded.
        newPiece.army = this.army;
        newPiece.tile = this.tile;
		newPiece.Init();
        gameInfo.movesHistory.Last.Value.piecesNeedingToRecomputeMoves.Add(newPiece);
        newPiece.autoFlagAsNeedingToRecomputeMoves = true;

        this.gameObject.layer = 0;
        // gameInfo.pieces is rebuilt from the scene so that the new piece is included.
        gameInfo.pieces = FindObjectsOfType (typeof(Piece)) as Piece [];

        // On a real move the new piece is shown and the pawn is hidden and put on layer 2 (Unity's
        // Ignore Raycast layer), and the promotion input lock from AdditionalMoveActions is
        // released.
        if(isRealMove) {
            newPiece.renderer.enabled = true;
            this.alive = false;
            this.renderer.enabled = false;
            this.gameObject.layer = 2;
            gameInfo.isPromoting = false;
            gameInfo.allowGameInputs = true;
            Object.Instantiate(Resources.Load ("Prefabs/LoadingCubePara"));
        }
        else {
            // A simulated promotion only marks the pawn dead, so it stays visible and on layer 0.
            this.alive = false;
        }

    }

	//Check if the pawn has reached the end of its territory
    bool CheckForPromotion(){
        // Returns true when a tile the pawn could step to next is off the board: always the
        // forward tile, and in another army's territory also that territory's diagonal step.
        // Example: a White pawn on g6 checks g8, and on a Black tile also checks the tile at
        // letter +1, number +1.
        Tile checkTile = null;
        char tileFirstPart = tile.name[4];
        string tileSecondPart = tile.name.Substring(5);

		if(this.army == E_Army.White){
			checkTile = gameInfo.GetTile(""+tileFirstPart+(int.Parse(tileSecondPart) + 2));
            if(!checkTile) return true;
            if(tile.army == E_Army.Black) {
                checkTile = gameInfo.GetTile(""+(char)(tileFirstPart + 1)+(int.Parse(tileSecondPart) + 1));
                if(!checkTile) return true;
            }
            if(tile.army == E_Army.Grey) {
                checkTile = gameInfo.GetTile(""+(char)(tileFirstPart - 1)+(int.Parse(tileSecondPart) + 1));
                if(!checkTile) return true;
            }
		}
		else if(this.army == E_Army.Black){
			checkTile = gameInfo.GetTile(""+(char)(tileFirstPart - 1)+(int.Parse(tileSecondPart) - 1));
            if(!checkTile) return true;
            if(tile.army == E_Army.White) {
                checkTile = gameInfo.GetTile(""+tileFirstPart+(int.Parse(tileSecondPart) - 2));
                if(!checkTile) return true;
            }
            if(tile.army == E_Army.Grey) {
                checkTile = gameInfo.GetTile(""+(char)(tileFirstPart - 1)+(int.Parse(tileSecondPart) + 1));
                if(!checkTile) return true;
            }
		}
		else if(this.army == E_Army.Grey){
			checkTile = gameInfo.GetTile(""+(char)(tileFirstPart + 1)+(int.Parse(tileSecondPart) - 1));
            if(!checkTile) return true;
            if(tile.army == E_Army.White) {
                checkTile = gameInfo.GetTile(""+tileFirstPart+(int.Parse(tileSecondPart) - 2));
                if(!checkTile) return true;
            }
            if(tile.army == E_Army.Black) {
                checkTile = gameInfo.GetTile(""+(char)(tileFirstPart + 1)+(int.Parse(tileSecondPart) + 1));
                if(!checkTile) return true;
            }
		}

        return false;
    }

    /// <summary>
    /// Every pawn is worth 1 in possession and protection scores.
    /// </summary>
    public override int GetPosessionScore() {
        return 1;
    }

    /// <summary>
    /// The advancement score is the running step count, so pawns that have moved further score
    /// higher.
    /// </summary>
    public override int GetAdvancementScore() {
        return this.advancement;
    }
}
