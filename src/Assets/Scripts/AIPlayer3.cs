using System.Collections.Generic;
using Random = System.Random;
using UnityEngine;

/**
*	Troisième ia.
**/
public class AIPlayer3 : MonoBehaviour {
	public E_Army armyControlled;

	private const int bestMoveScoreThresholdForCutOff = 60;
	private const int maxScore = 100000;
	private const int minScore = -100000;
	private const int posessionScoreMultiplier = 100;
	private const int pawnAdvancementScoreMultiplier = 10;
	private const int mobilityScoreMultiplier = 2;
	private const int threatsScoreMultiplier = 10;
	private const int protectionsScoreMultiplier = 2;
	/// <summary>
	/// At multiplier 100 these three penalties equal six, six and three possession points.
	/// </summary>
	private const int scoreMalusForPlayingTheOppositeOfLastMove = 600;
	private const int scoreMalusForPlayingKingMoveNotImportant = 600;
	private const int scoreMalusForPlayingSamePieceWhenNotNeeded = 300;
	private GameLogic gameInfo;
	private int nbPliesToSimulate;
	private int bestMoveScore;
	private int scoreReferenceBeforePlaying;
	private bool isRandomizingMove = true;
	private Move bestMove;
	private Move lastMove;
	private Move previousToLastMove;
	private int nbConsecutiveIdenticalMove;
	private int nbMaxConsecutiveIdenticalMove = 4;
	public int aiDifficulty = 2;
	/**
	*	Sets up the ia.
	**/
	public void Start() {
		this.gameInfo = (GameLogic)FindObjectOfType( typeof( GameLogic ) );
		// With one ply the search plays each of our moves and scores the resulting board directly,
		// so the MIN branch is never reached and opponent replies are not simulated.
		this.nbPliesToSimulate = 1;
		// One below minScore so that any returned score, even minScore, replaces it.
		this.bestMoveScore = minScore - 1;
		this.bestMove = null;
		this.lastMove = null;
		this.previousToLastMove = null;
	}
	/**
	*	Play a move.
	**/
	public void Play() {
		this.previousToLastMove = this.lastMove;
		this.lastMove = this.bestMove;
		this.bestMove = null;
		// Reference for the early cutoff at the top ply.
		this.scoreReferenceBeforePlaying = this.ComputeBoardScore();
		this.bestMoveScore = minScore -1;
		// Flags must be cleared before the marking loops below, otherwise endangered or
		// protectsAHigherPiece from the previous turn would survive.
		this.ClearPiecesFlags( this.armyControlled );
		var splittedMoves = this.GetSplittedMoves( this.armyControlled );
		foreach( Move move in splittedMoves[ 1 ] ){
			// Any move by another army that captures one of our pieces marks that piece
			// endangered.
			if( move.killedPiece && move.killedPiece.army == this.armyControlled ){
				move.killedPiece.endangered = true;
			}
		}
		List<Move> potentialAttackMoves = this.GetPotentialAttackMoves( this.armyControlled );
		foreach( Move move in potentialAttackMoves ){
			// A piece covering an ally worth at least as much as itself, kings excepted, is
			// flagged so difficulty 2 avoids moving it.
			if( move.endTile.piece && move.endTile.piece.army == this.armyControlled && move.endTile.piece.GetPosessionScore() >= move.piece.GetPosessionScore() && move.endTile.piece.type != E_PieceType.King ){
				move.piece.protectsAHigherPiece = true;
			}
		}
		MoveComparer comparer = new MoveComparer();
		// This order decides which move is tried first and which one serves as the fallback.
		splittedMoves[ 0 ].Sort( comparer );
		ComputeBestMove( 0, splittedMoves[ 0 ], this.nbPliesToSimulate, minScore, maxScore, true, false, false, false );
		Debug.Log( $"AIPlayer's best move is {this.bestMove.piece.name}-{this.bestMove.piece.army} from {this.bestMove.startTile.name} to {this.bestMove.endTile.name} and eventually kill {this.bestMove.killedPiece}. This move scored {this.bestMoveScore} " );

		//Si le meilleur move a été joué plus de 4 fois d'affilées, on utilise un autre move.
		if( this.lastMove != null && this.previousToLastMove != null ){
			// Compared with the move two turns back, so back-and-forth shuffles count; after
			// nbMaxConsecutiveIdenticalMove repeats the move is dropped and the search rerun.
			if( this.bestMove.piece == this.previousToLastMove.piece && this.bestMove.startTile == this.previousToLastMove.startTile && this.bestMove.endTile == this.previousToLastMove.endTile ){
				this.nbConsecutiveIdenticalMove++;
				if( this.nbConsecutiveIdenticalMove >= this.nbMaxConsecutiveIdenticalMove ){
					Debug.Log( "PLAYED TOO MANY TIMES THE SAME MOVE CONSECUTIVELY; thus looking for a new move.");
					splittedMoves[ 0 ].Remove( this.bestMove );
					// When no other move remains, bestMove is kept and the repeated move is still
					// played.
					if( splittedMoves[ 0 ].Count > 0 ) this.bestMove = null;
					this.nbConsecutiveIdenticalMove = 0;
					this.bestMoveScore = minScore -1;
					ComputeBestMove( 0, splittedMoves[ 0 ], this.nbPliesToSimulate, minScore, maxScore, true, false, false, false );
					Debug.Log( $"AIPlayer's best move is {this.bestMove.piece.name}-{this.bestMove.piece.army} from {this.bestMove.startTile.name} to {this.bestMove.endTile.name} and eventually kill {this.bestMove.killedPiece}. This move scored {this.bestMoveScore} " );
				}
			}else{
				this.nbConsecutiveIdenticalMove = 0;
			}
		}

		this.gameInfo.PendingPerformMove( this.bestMove );
	}
	private int ComputeBestMove( int currentPlayer, List<Move> moves, int currentPly, int alpha, int beta, bool isTopPly, bool isOppositeFromLastMove, bool isKingMoveNotImportant, bool isSamePieceMoveButNotNeeded ){
		// Leaf: valid moves are recomputed for the simulated position before scoring, then the
		// flags passed down subtract their penalties.
		if( currentPly == 0 ){
			this.gameInfo.AIComputeValidMoves();
			int score = this.ComputeBoardScore();

			if( isOppositeFromLastMove ){
				score -= scoreMalusForPlayingTheOppositeOfLastMove;
			}
			if( isKingMoveNotImportant ){
				score -= scoreMalusForPlayingKingMoveNotImportant;
			}
			if( isSamePieceMoveButNotNeeded ){
				score -= scoreMalusForPlayingSamePieceWhenNotNeeded;
			}

			return score;
		}else{
			List<Move> generatedMoves = new List<Move>();
			//MAX PLAYER: ME
			if( currentPlayer == 0 ){

				foreach( Move move in moves ){
					// If this is the first pass computing the best move, and the ai has no good choice, then move like idiot random.
					if( this.bestMove == null && move == moves[ moves.Count - 1 ] ){
						this.bestMoveScore = 0;
						this.bestMove = move;
						return 0;
					}

					// In the rest of the game, if a move permits to kill or save a piece, then stop randomizing.
					if( this.isRandomizingMove ){
						if( move.killedPiece || move.piece.endangered ){
							this.isRandomizingMove = false;
						}
					}
					// Stay Random until there is no opportunity to kill or save a piece with a move.
					if( this.isRandomizingMove ){
						Random randomizer = new Random();
						this.bestMove = moves[ randomizer.Next( moves.Count ) ];
						if( aiDifficulty >= 2 ){
							bool attackedByLessValuablePiece = false;
							if( this.bestMove.endTile.piecesAbleToAttackHere.Count > 1 ){
								foreach( Piece pieceAttacking in this.bestMove.endTile.piecesAbleToAttackHere ){
									if( pieceAttacking.army != this.armyControlled){
										attackedByLessValuablePiece = true;
										break;
									}
								}
							}
							if( this.bestMove.didGenerateEnPassantMoves || attackedByLessValuablePiece ){
								// Removing from the list being enumerated only works because the
								// return right after leaves this foreach; each retry draws from a
								// smaller list.
								moves.Remove( this.bestMove );
								return this.ComputeBestMove( currentPlayer, moves, currentPly, alpha, beta, isTopPly, isOppositeFromLastMove, isKingMoveNotImportant, isSamePieceMoveButNotNeeded );
							}
						}
						return 0;
					}

					// If this is neither the first nor the rest of the game.
					if( move.didGenerateEnPassantMoves && aiDifficulty >= 2 ){
						//this move is strongly discouraged, as gregious as a self kill
						continue;
					}else{
						if( aiDifficulty == 0 ){
							//If the move can kill a piece of high value, do it, unless it is protected and is less valuable than the current piece or it is a pawn;
							if( move.killedPiece && !move.killedPiece.aliveButEliminated ) {
								// Difficulty 0 accepts capturing an equal-value protected piece;
								// difficulty 1 below requires a strictly higher value.
								if( move.killedPiece.GetPosessionScore() >= move.piece.GetPosessionScore() || ! move.killedPiece.isProtected || move.piece.type == E_PieceType.Pawn ){
									this.bestMoveScore = 1;
									this.bestMove = move;
									return 1;
								}
							}
							//Else if your piece is endangered and if it cannot be protected, move it far away.
							if( move.piece.endangered && move.piece.type != E_PieceType.Pawn ){
								bool hasNotEnoughProtectors = true;
								foreach( Piece pieceAttacking in move.endTile.piecesAbleToAttackHere ){
									if( pieceAttacking.army != move.piece.army ){
										hasNotEnoughProtectors = false;
										break;
									}
								}
								if( hasNotEnoughProtectors ){
									this.bestMoveScore = -1;
									this.bestMove = move;
									return -1;
								}
							}
						}
						//ai hard
						if( aiDifficulty == 1 ){
							//If the move can kill a piece of high value, do it, unless it is protected and is less or as valuable than the current piece or it is a pawn;
							if( move.killedPiece && !move.killedPiece.aliveButEliminated ) {
								if( move.killedPiece.GetPosessionScore() > move.piece.GetPosessionScore() || ! move.killedPiece.isProtected || move.piece.type == E_PieceType.Pawn ){
									this.bestMoveScore = 1;
									this.bestMove = move;
									return 1;
								}
							}
							//Else if your piece is endangered and if it cannot be protected, move it far away.
							if( move.piece.endangered && move.piece.type != E_PieceType.Pawn ){
								Piece mostValuableEnnemyThreat = null;
								Piece lessValuableEnnemyThreat = null;
								foreach( Piece pieceAttacking in move.piece.tile.piecesAbleToAttackHere ){
									if( pieceAttacking.army != move.piece.army ){
										if( mostValuableEnnemyThreat == null ){
											mostValuableEnnemyThreat = pieceAttacking;
											lessValuableEnnemyThreat = pieceAttacking;
										}else if( pieceAttacking.GetPosessionScore() > mostValuableEnnemyThreat.GetPosessionScore() ){
											mostValuableEnnemyThreat = pieceAttacking;
										}else if( pieceAttacking.GetPosessionScore() < lessValuableEnnemyThreat.GetPosessionScore() ){
											lessValuableEnnemyThreat = pieceAttacking;
										}
									}
								}
								//If it cannot attack a more valuable piece, stay and wait.
								if( move.piece.GetPosessionScore() < lessValuableEnnemyThreat.GetPosessionScore() && move.piece.isProtected ){
									continue;
								}
								//If it can kill right after, stay and wait.
								bool canKillEnnemy = false;
								// Waiting is preferred when one of our pieces can take the
								// strongest attacker and that attacker is unprotected or worth
								// more.
								foreach( Piece pieceAttacking in mostValuableEnnemyThreat.tile.piecesAbleToAttackHere ){
									if( pieceAttacking.army == this.armyControlled ){
										if( !mostValuableEnnemyThreat.isProtected || mostValuableEnnemyThreat.GetPosessionScore() > pieceAttacking.GetPosessionScore() ){
											canKillEnnemy = true;
											break;
										}
									}
								}
								if( canKillEnnemy ){
									continue;
								}
								bool hasNotEnoughProtectors = true;
								foreach( Piece pieceAttacking in move.endTile.piecesAbleToAttackHere ){
									if( pieceAttacking.army != move.piece.army ){
										hasNotEnoughProtectors = false;
										break;
									}
								}
								if( hasNotEnoughProtectors ){
									this.bestMoveScore = -1;
									this.bestMove = move;
									return -1;
								}
							}
						}
						//If the move implies a lost battle, then avoid it.
						if( move.endTile.piecesAbleToAttackHere.Count > 1 || ( move.piece.type == E_PieceType.Pawn && ! move.killedPiece && move.endTile.piecesAbleToAttackHere.Count > 0 ) ){
							int nbEnnemies = 0;
							int nbAllies = 0;
							float ennemiesAverageValue = 0;
							float alliesAverageValue = 0;
							bool isEnnemyDefendedByKing = false;
							foreach( Piece pieceAttacking in move.endTile.piecesAbleToAttackHere ) {
								if( pieceAttacking.army == this.armyControlled ){
									nbAllies++;
									alliesAverageValue += pieceAttacking.GetPosessionScore();
								}else{
									nbEnnemies++;
									ennemiesAverageValue += pieceAttacking.GetPosessionScore();
									if( pieceAttacking.type == E_PieceType.King ){
										isEnnemyDefendedByKing = true;
									}
								}
							}
							// Float division: with no allies or no enemies the average is 0/0 =
							// NaN, every > test against NaN is false, and only the count
							// comparisons decide.
							alliesAverageValue /= nbAllies;
							ennemiesAverageValue /= nbEnnemies;
							if( aiDifficulty == 0 ){
								if( nbAllies <= nbEnnemies || ( nbAllies > nbEnnemies && alliesAverageValue > ennemiesAverageValue  && move.piece.type != E_PieceType.Pawn ) ){
									continue;
								}
							}else if( aiDifficulty == 1 ){
								if( ( nbAllies <= nbEnnemies || ( nbAllies > nbEnnemies && alliesAverageValue > ennemiesAverageValue ) ) && ( move.piece.type != E_PieceType.Pawn || ( move.piece.type == E_PieceType.Pawn && ( !move.killedPiece || move.killedPiece.type == E_PieceType.Pawn ) ) ) ){
									continue;
								}
							}else if( aiDifficulty == 2 ){
								if( ( nbAllies <= nbEnnemies || ( nbAllies > nbEnnemies && alliesAverageValue > ennemiesAverageValue ) ) && ( (move.piece.type != E_PieceType.Pawn && (!move.killedPiece || (move.killedPiece && move.piece.GetPosessionScore() >= move.killedPiece.GetPosessionScore()) ) ) || (move.piece.type == E_PieceType.Pawn && (!move.killedPiece || (move.killedPiece.type == E_PieceType.Pawn && move.piece.isProtected) ) ) ) ){
									continue;
								}
							}
							// A destination defended by the enemy king is refused unless at least
							// two of our pieces cover it.
							if( isEnnemyDefendedByKing && nbAllies < 2 && aiDifficulty >= 1 ){
								continue;
							}
						}
						//If the move is the opposite from last move, then discourage it
						if( this.lastMove != null && move.piece == this.lastMove.piece && move.endTile == this.lastMove.startTile && !move.killedPiece){
							isOppositeFromLastMove = true;
						}else{
							isOppositeFromLastMove = false;
						}
						//If there is a piece to kill with this move, should be considered directly.
						if( move.killedPiece && !move.killedPiece.aliveButEliminated ){
							this.bestMoveScore = 0;
							this.bestMove = move;
							return 0;
						}
						//If somehow the moving pieces is the higher potential ennemy score and this move save it, then save it.
						if( move.piece.endangered ){
							if( move.piece.isProtected ){
								// Starts high so the first enemy attacker lowers it; when no enemy
								// attacks the tile it stays 10000.
								int lessValuableEnnemyThreatScore = 10000;
								foreach( Piece pieceAttacking in move.piece.tile.piecesAbleToAttackHere ){
									if( pieceAttacking.army != this.armyControlled ){
										if( pieceAttacking.GetPosessionScore() < lessValuableEnnemyThreatScore ){
											lessValuableEnnemyThreatScore = pieceAttacking.GetPosessionScore();
										}
									}
								}
								if( lessValuableEnnemyThreatScore >= move.piece.GetPosessionScore() && aiDifficulty >= 1 ){
									continue;
								}else if( move.endTile.piecesAbleToAttackHere.Count <= 1 ){
									//If this piece cannot survive the next first attack wherever he goes, then does this move that will protect it.
									this.bestMoveScore = 0;
									this.bestMove = move;
									return 0;
								}
							}
						}else if( !move.piece.endangered && move.piece.protectsAHigherPiece && aiDifficulty >= 2 ){
							//If the move puts ME in danger (attacking an ennemy higher threat than me), discourage it.
							continue;
						}
						//If the move is king castling, then consider it an important move unless the moving piece is endangered.
						if( move.piece.type == E_PieceType.King || move.castledWith ){
							if( ! move.piece.endangered ){
								isKingMoveNotImportant = true;
							}else{
								isKingMoveNotImportant = false;
							}
						}else{
							isKingMoveNotImportant = false;
						}
						//If the move  is the same move as last move, but isn't necessary to save the piece, then don't encourage it.
						if( this.lastMove != null && move.piece == this.lastMove.piece && !move.piece.endangered ){
							isSamePieceMoveButNotNeeded = true;
						}else{
							isSamePieceMoveButNotNeeded = false;
						}
					}

					this.gameInfo.PerformMove( move, false );
					this.gameInfo.AIComputeValidMoves();
					// The next army is found by rotating through three armies: with armyControlled
					// 1 and currentPlayer 0 this is (1+0+1)%3 = army 2, and the MIN branch
					// continues with currentPlayer 1 and 2.
					generatedMoves = this.GetMoves( (E_Army)(((int)this.armyControlled + currentPlayer + 1)%3) );
					if( generatedMoves == null ){
						Debug.Log( $"{((E_Army)(((int)this.armyControlled + currentPlayer + 1)%3))} HAS NO VALID MOVES: if {((E_Army)(((int)this.armyControlled + currentPlayer)%3))} moves {move.piece.name} from {move.startTile.name} to {move.endTile.name}" );
					}
					alpha = Mathf.Max( alpha, this.ComputeBestMove( (currentPlayer+1)%3, generatedMoves, currentPly-1, alpha, beta, false, isOppositeFromLastMove, isKingMoveNotImportant, isSamePieceMoveButNotNeeded ) );

					// Only the top ply records the chosen move; deeper MAX plies just propagate
					// alpha.
					if( isTopPly && alpha > this.bestMoveScore ){
						this.bestMoveScore = alpha;
						this.bestMove = move;
					}

					// Every PerformMove is rolled back before the loop continues or breaks, so the
					// board is unchanged when the search returns.
					this.gameInfo.RollbackMove( move );

					// Besides the alpha-beta cutoff, the top ply stops once a move scores 60 above
					// the board before playing, e.g. reference 1200 and a move scoring 1260.
					if( beta <= alpha || ( isTopPly && this.bestMoveScore >= this.scoreReferenceBeforePlaying + bestMoveScoreThresholdForCutOff ) ){
						break;
					}
				}
				return alpha;

			//MIN PLAYER: The ennemy of my ennemy
			} else {
				foreach( Move move in moves ){
					this.gameInfo.PerformMove( move, false );
					this.gameInfo.AIComputeValidMoves();
					generatedMoves = this.GetMoves( (E_Army)(((int)this.armyControlled + currentPlayer + 1)%3) );
					if( generatedMoves == null ){
						Debug.Log( $"{((E_Army)(((int)this.armyControlled + currentPlayer + 1)%3))} HAS NO VALID MOVES: if {((E_Army)(((int)this.armyControlled + currentPlayer)%3))} moves {move.piece.name} from {move.startTile.name} to {move.endTile.name}" );
					}
					beta = Mathf.Min( beta, this.ComputeBestMove( (currentPlayer+1)%3, generatedMoves, currentPly-1, alpha, beta, false, isOppositeFromLastMove, isKingMoveNotImportant, isSamePieceMoveButNotNeeded ) );

					this.gameInfo.RollbackMove( move );

					if( beta <= alpha ){
						break;
					}
				}
			}
			return beta;
		}
	}
	/**
	*	Get all moves of army controlled by AI.
	**/
	private List<Move> GetMoves( E_Army army ){
		List<Move> moves = new List<Move>();
		foreach( Piece p in this.gameInfo.pieces ){
			if( p.army == army && p.alive){
				moves.AddRange( p.validMoves );
			}
		}
		MoveComparer comparer = new MoveComparer();
		moves.Sort( comparer );
		return moves;
	}
	/**
	*	Get all moves, separated in two lists (friends and ennemies);
	**/
	private List<Move>[] GetSplittedMoves( E_Army army ){
		List<Move>[] splittedMoves = new List<Move>[ 2 ];
		splittedMoves[ 0 ] = new List<Move>();
		splittedMoves[ 1 ] = new List<Move>();
		foreach( Piece p in this.gameInfo.pieces ){
			if( p.army == army && p.alive){
				splittedMoves[ 0 ].AddRange( p.validMoves );
			}else if( p.army != army && p.alive && !p.aliveButEliminated ){
				splittedMoves[ 1 ].AddRange( p.validMoves );
			}
		}
		return splittedMoves;
	}
	/**
	*	Get all attack moves, from every unit of the same army.
	*	Do not sort the list
	**/
	private List<Move> GetPotentialAttackMoves( E_Army army ){
		List<Move> moves = new List<Move>();
		foreach( Piece p in this.gameInfo.pieces ){
			if( p.army == army && p.alive){
				moves.AddRange( p.potentialAttackMoves );
			}
		}
		return moves;
	}
	private void ClearPiecesFlags( E_Army army ){
		foreach( Piece p in this.gameInfo.pieces ){
			if( p.army == army && p.alive){
				p.endangered = false;
				p.protectsAHigherPiece = false;
			}
		}
	}
	/**
	*	Compute the score of the current board state.
	**/
	private int ComputeBoardScore(){
		// Weighted sum, ours positive and others negative: an own piece with possession 3 adds
		// 300, the same enemy piece subtracts 300. Pieces alive but eliminated count for nothing.
		int score = 0;
		foreach( Piece p in this.gameInfo.pieces ){
			if( p.alive && !p.aliveButEliminated ){
				int teamFactor = ( p.army == this.armyControlled )? 1:-1;
				score += posessionScoreMultiplier * teamFactor * p.GetPosessionScore();
				score += pawnAdvancementScoreMultiplier * teamFactor * p.GetAdvancementScore();
				score += mobilityScoreMultiplier * teamFactor * p.GetMobilityScore();
				score += threatsScoreMultiplier * teamFactor * p.GetThreatsScore();
				score += protectionsScoreMultiplier * teamFactor * p.GetProtectionsScore();
			}
		}
		return score;
	}
}
