using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for every board piece. Subclasses fill validMoves and potentialAttackMoves in
/// ComputeValidMoves and set their own type and possession score; the scoring, tile flagging and
/// touch handling here all work from those lists.
/// </summary>
public abstract class Piece : BaseEntity
{
	// The army of the piece, which decides the color of the piece, the possible attackable pieces and some other stuff
	public E_Army army;
	// The type of the piece i.e. Pawn, Knight, King...
	public E_PieceType type;
	// The tile which the piece is currently on
	public Tile tile;

	// list containing all the valid moves for the piece
	public List<Move> validMoves;
	// list containing all the attackable moves for the piece which are not currently valid 
	// (such as attacking a teammate; the piece may become valid again after the next move), this list is used to flag tiles that are potentially attackable
	public List<Move> potentialAttackMoves;

	// stores a reference to the game informations
	protected GameLogic gameInfo;

	// whether the current piece is potentially threatening one king
	public bool potentiallyDangerousForWhiteKing;
	public bool potentiallyDangerousForBlackKing;
	public bool potentiallyDangerousForGreyKing;
	// artificial intelligence call function to know whether this piece should be flagged as potentially dangerous for a king or not
	public bool justCheckingForPotentialThreatToKings;

	// true if the piece has not been taken
	public bool alive;
    // control points
	public int threatenedPieces;
	public int protectedPieces;
	public bool autoFlagAsNeedingToRecomputeMoves;
	public List<Piece> piecesToWatch;
	public bool endangered;
	public bool isProtected;
	public bool protectsAHigherPiece;

	// stores whether the piece has been considered taken to solve the endangered pieces issue i.e.
	// when you unset the board state to find evaluation value, you might want to be able for the previously 
	// taken piece to reappear as if it was only temporarily taken, the aliveButEliminated variable allows 
	// you to know that a piece was previously simulated taken and not really taken in the first place
	public bool aliveButEliminated;

	// move animation
	private Vector3 moveOffSetTrajectory;
	public Vector3 moveStartPosition { get; private set; }
	public Vector3 moveEndPosition { get; private set; }

	/// <summary>
	/// These two lists exist from construction, while validMoves is only created in Init, so it
	/// stays null until Start has run.
	/// </summary>
	protected Piece()
	{
		potentialAttackMoves = new List<Move>();
		piecesToWatch = new List<Piece>();
	}

	protected override void Start()
	{
		base.Start();
		
		// Subclasses override Init to set their own state before calling back into the base
		// version.
		Init();
	}

	public virtual void Init()
	{
		// Gets the game informations
		gameInfo = (GameLogic)FindObjectOfType(typeof(GameLogic));
		// A missing GameLogic is only logged here; every later use of gameInfo assumes it was
		// found.
		if (!gameInfo)
		{
			Debug.Log("This piece has no link to the game info!");
		}
		// Initializes some references
		myTransform = transform;
		// gameInfo and myTransform must be set first, since overrides of AssignInitialTile look
		// tiles up through gameInfo and the base version writes myTransform.position.
		AssignInitialTile();
		if (!tile)
		{
			Debug.Log("This piece has no link to a tile! -> " + name + " - " + army);
		}
		else
		{
			// This replaces the 1.5 height set in AssignInitialTile with the tile's own height.
			myTransform.position = new Vector3(tile.myTransform.position.x, tile.myTransform.position.y, tile.myTransform.position.z);
		}

		validMoves = new List<Move>();
		potentiallyDangerousForWhiteKing = potentiallyDangerousForBlackKing = potentiallyDangerousForGreyKing = false;
		alive = true;
		justCheckingForPotentialThreatToKings = false;
		threatenedPieces = protectedPieces = 0;
		autoFlagAsNeedingToRecomputeMoves = false;

		// set color
		// a piece without army gets layer 2, which means that the piece will be ignored by the tile while the game logic performs a raycast
		if (army == E_Army.None)
		{
			// Layer 2 is Unity's built-in Ignore Raycast layer.
			gameObject.layer = 2;
		}
		else if (army == E_Army.Black)
		{
			// default pieces are white so if black, create an offset
			renderer.material.mainTextureOffset = new Vector2(0, 0.5f);
		}
		else if (army == E_Army.Grey)
		{
			// Grey shifts the texture horizontally instead; White and None keep the material's
			// default offset.
			renderer.material.mainTextureOffset = new Vector2(0.5f, 0f);
		}

		// no anchor between the piece and the touch position because we don't want to "jump"
		isAnchoredToTouch = false;

		// set pieces orientations
		if (army == E_Army.White)
		{
			// The three yaw angles 90, 330 and 210 are 120 degrees apart, one facing per army.
			myTransform.localRotation = Quaternion.Euler(270, 90, 0);
		}
		else if (army == E_Army.Grey)
		{
			myTransform.localRotation = Quaternion.Euler(270, 330, 0);
		}
		// by default, the pieces are black
		else
		{ 
			// None also falls through to this branch.
			myTransform.localRotation = Quaternion.Euler(270, 210, 0);
		}
	}

	/* Initialization */

	protected virtual void AssignInitialTile()
	{
		// Without a tile nothing is registered and the position is left as it is.
		if (tile)
		{
			tile.SetPiece(this);
			myTransform.position = new Vector3(tile.myTransform.position.x, 1.5f, tile.myTransform.position.z);
		}
	}

	/* Destroy the GameObject attached to this script */

	public void Destroy()
	{
		// DestroyImmediate removes the object at once rather than at the end of the frame.
		Object.DestroyImmediate(myTransform.gameObject);
	}

	/* Move animation */

	protected override void Update()
	{
		// animation of the moves
		if (moveStartPosition != moveEndPosition)
		{
			// All pieces read the same start time from GameLogic, so the pieces moved by one move
			// stay in step.
			float timeSinceStarted = Time.time - gameInfo.animationStartTime;
			
			// For example, 0.25 seconds into a 0.5 second animation gives 0.5.
			float amountCovered = (timeSinceStarted) / gameInfo.animationDuration;

			// Past 1 the position is no longer updated; the piece stays where the last frame put
			// it until ReachDestination snaps it.
			if (amountCovered <= 1)
			{	
				// the x and z coordinates of the move are a linear interpolation between the start and end position
				myTransform.position = Vector3.Lerp(moveStartPosition, moveEndPosition, amountCovered);
			
				// height of the jump: knights and castling kings hop over the board, other pieces slide
				float amountInAir;
				if (alive)
				{
					// A live king reads the latest entry of movesHistory, so the history must hold
					// at least one move whenever a king animates.
					if (type == E_PieceType.Knight || (type == E_PieceType.King && gameInfo.movesHistory.Last.Value.castledWith))
					{
						amountInAir = 3;
					}
					else
					{
						amountInAir = 0;
					}
				}
				// if the piece got eaten, it should do a big jump
				else
				{
					amountInAir = 6;
				}

				// we add a trajectory to the move so that it is not a straight line and the piece looks like it is moving over the board
				myTransform.position = myTransform.position + new Vector3(0f, Mathf.Sin(amountCovered * Mathf.PI) * amountInAir, 0f);
			}
		}
	}

	// Sets the target of the start of the move animation
	public void SetAnimationPath(Vector3 StartPosition, Vector3 EndPosition)
	{
		moveStartPosition = StartPosition;
		moveEndPosition = EndPosition;
	}

	// Makes the piece walk to the target straight away for the animation in the following call 
	public void ReachDestination()
	{
		// With start equal to end, Update stops animating this piece.
		moveStartPosition = moveEndPosition;
		myTransform.position = moveEndPosition;
	}

	/* Computing valid moves */

	// Resets all the move related variables before recomputing all the moves later on
	public void ResetMovesRelatedVariables()
	{
		// Fresh lists leave any reference to the previous ones untouched, whereas piecesToWatch is
		// cleared in place. This must run before ComputeValidMoves, which only appends.
		validMoves = new List<Move>();
		potentialAttackMoves = new List<Move>();
		ResetPotentiallyDangerousForKingFlags();
		threatenedPieces = protectedPieces = 0;
		piecesToWatch.Clear();
		autoFlagAsNeedingToRecomputeMoves = false;
	}

	// Last step before executing the final move attach the additional information to the move
	public virtual void AdditionalMoveActions(Move currentMove, bool isRealMove)
	{
		// to be defined in the sub functions
		return;
	}

	public virtual void CancelAdditionalMoveActions(Move currentMove)
	{
		// to be defined by sub functions
		return;
	}

	// Boolean function that returns whether a given tile can be accessed by the current piece
	public bool IsValidMove(Tile givenTile)
	{
		foreach(Move m in validMoves)
		{
			// if some exceptions are possible, check whether the piece can reach that exception (for example, for a castle move, 
			// the piece will be able to go to the king position but this king position has already been taken by the king)
			if (m.tileToClickOverride == givenTile || (!m.tileToClickOverride && m.endTile == givenTile))
			{
				return true;
			}
		}
		return false;
	}

	public virtual bool IsAttackMove(Tile givenTile)
	{
		// Tiles guarded through a teammate count as well as tiles actually reachable.
		if (IsValidMove(givenTile) || IsPotentialAttackMove(givenTile))
		{
			return true;
		}
		return false;
	}

	public virtual bool IsPotentialAttackMove(Tile givenTile)
	{
		foreach(Move m in potentialAttackMoves)
		{
			// Only endTile is compared here; tileToClickOverride plays no part.
			if (m.endTile == givenTile)
			{
				return true;
			}
		}
		return false;
	}

	// returns whether the current piece has any valid move currently
	public bool HasSomeValidMoves()
	{
		return validMoves.Count > 0;
	}
    
	// make the attackable pieces higher to show that they can be taken
	public void ShowAttackablePieces()
	{
		foreach(Move m in validMoves)
		{
			// makes the piece go up if it can be taken this turn
			if (m.endTile.piece && m.endTile.piece.army != army)
			{
				// Sets an absolute height of 0.5 rather than adding to the current one.
				m.endTile.piece.myTransform.position = new Vector3(m.endTile.piece.myTransform.position.x, 0.5f, m.endTile.piece.myTransform.position.z);
			}
		}
	}

	// computes all the valid moves that can be played by the piece
	public virtual void ComputeValidMoves()
	{
		return;
	}

	#region Utility functions

	// take the tile give it to a move and add it to the list
	protected void AddValidMove(Tile endTile)
	{
		// The captured piece is set only for an enemy occupant.
		Move newMove = new Move(tile, endTile, this, (endTile.piece && endTile.piece.army != army ? endTile.piece : null));
		
		validMoves.Add(newMove);

		if (endTile.piece)
		{
			// The occupant is watched whichever army it belongs to.
			piecesToWatch.Add(endTile.piece);

			// Pieces already simulated as taken add nothing to the threat score.
			if (endTile.piece.army != army && !endTile.piece.aliveButEliminated)
			{
				threatenedPieces += endTile.piece.GetPosessionScore();
			}
		}
    }

	protected void AddPotentialAttackMove(Tile endTile)
	{
		Move newMove = new Move(tile, endTile, this, (endTile.piece && endTile.piece.army != army ? endTile.piece : null));
		potentialAttackMoves.Add(newMove);
	}

	protected void AddValidCastlingMove(Tile endTile, Piece castledWith, Tile otherPieceStartTile, Tile otherPieceEndTile)
	{
		// Castling moves skip the capture, watch and threat bookkeeping of AddValidMove.
		Move newMove = new Move(tile, endTile, this, null, castledWith, otherPieceStartTile, otherPieceEndTile);
		validMoves.Add(newMove);
	}

	protected void AddValidCastlingMove(Tile endTile, Piece castledWith, Tile otherPieceStartTile, Tile otherPieceEndTile, Tile tileToClickOverride)
	{
		Move newMove = new Move(tile, endTile, this, null, castledWith, otherPieceStartTile, otherPieceEndTile, tileToClickOverride);
		validMoves.Add(newMove);
	}

	public void CheckIfProtected()
	{
		// Reads piecesAbleToAttackHere, so FlagAttackableTiles must have run for the other pieces
		// first; a teammate's potential attack counts as protection.
		foreach(Piece p in tile.piecesAbleToAttackHere)
		{
			if (p.army == army)
			{
				isProtected = true;
				return;
			}
		}
		isProtected = false;
	}

	// returns whether the piece can attack the king of the current player
	public virtual bool WillBeAbleToChess()
	{
		// Checks the current player's king, so it is meant for pieces of other armies; potential
		// attacks count too.
		if (gameInfo.GetCurrentPlayer() == E_Army.White && IsAttackMove(gameInfo.whiteKing.tile))
		{
			return true;
		}
		if (gameInfo.GetCurrentPlayer() == E_Army.Black && IsAttackMove(gameInfo.blackKing.tile))
		{
			return true;
		}
		if (gameInfo.GetCurrentPlayer() == E_Army.Grey && IsAttackMove(gameInfo.greyKing.tile))
		{
			return true;
		}
		return false;
	}

	// flag the current pieces as being potentially dangerous for the given kings during the calls to 
	// generateValidMoves for the first time
	protected void FlagAsPotentiallyDangerousForKing(E_Army a)
	{
		// Any army other than White or Black, None included, sets the grey flag.
		if (a == E_Army.White)
		{
			potentiallyDangerousForWhiteKing = true;
		}
		else if (a == E_Army.Black)
		{
			potentiallyDangerousForBlackKing = true;
		}
		else
		{
			potentiallyDangerousForGreyKing = true;
		}
	}

	// returns whether the piece is already flagged as potentially dangerous for both enemy kings (which means that there is really no need 
	// to recall generateValidMoves for the other kings)
	protected bool IsAlreadyPotentiallyDangerousForKings()
	{
		// Only the two armies other than the piece's own are checked; Grey and None both check
		// White and Black.
		if (army == E_Army.White) 
		{
			if ((potentiallyDangerousForBlackKing && potentiallyDangerousForGreyKing))
			{
				return true;
			}
		}
		else if (army == E_Army.Black)
		{
			if (potentiallyDangerousForWhiteKing && potentiallyDangerousForGreyKing)
			{
				return true;
			}
		}
		else if (potentiallyDangerousForBlackKing && potentiallyDangerousForWhiteKing)
		{
			return true;
		}
		return false;
	}

	public bool IsPotentiallyDangerousForKing(E_Army a)
	{
		switch(a)
		{
		case E_Army.White:
			return potentiallyDangerousForWhiteKing;
		case E_Army.Black:
			return potentiallyDangerousForBlackKing;
		case E_Army.Grey:
			return potentiallyDangerousForGreyKing;
		default:
			return false;
		}
	}

	protected void ResetPotentiallyDangerousForKingFlags()
	{
		potentiallyDangerousForWhiteKing = potentiallyDangerousForBlackKing = potentiallyDangerousForGreyKing = false;
	}

	// gets a move once you know its final position
	public Move GetMove(string tileName)
	{
		Tile t = gameInfo.GetTile(tileName);
		foreach(Move m in validMoves)
		{
			// Unlike IsValidMove, endTile also matches when an override is set; the first match in
			// list order wins, and null means no move reaches the tile.
			if (m.tileToClickOverride == t || m.endTile == t)
			{
				return m;
			}
		}
		return null;
	}

	public Move GetMove(Tile t)
	{
		foreach(Move m in validMoves)
		{
			if (m.tileToClickOverride == t || m.endTile == t)
			{
				return m;
			}
		}
		return null;
	}

	// Makes sure that all the potentially attackable tiles are indeed attackable
	public virtual void FlagAttackableTiles()
	{
		foreach(Move m in validMoves)
		{
			// The Contains check keeps each piece at most once per tile even when several moves
			// reach it.
			if (!m.endTile.piecesAbleToAttackHere.Contains(this))
			{
				m.endTile.piecesAbleToAttackHere.Add(this);
			}
		}
		foreach(Move m in potentialAttackMoves)
		{
			if (!m.endTile.piecesAbleToAttackHere.Contains(this))
			{
				m.endTile.piecesAbleToAttackHere.Add(this);
			}
		}
		if (type == E_PieceType.Pawn)
		{
			// The cast relies on every piece of type Pawn being a Pawn instance.
			foreach(Move m in (this as Pawn).potentialAdditionalAttackMoves)
			{
				if (!m.endTile.piecesAbleToAttackHere.Contains(this))
				{
					m.endTile.piecesAbleToAttackHere.Add(this);
				}
			}
		}
	}

	#endregion

	#region Artificial Intelligence

	public virtual int GetPosessionScore()
	{
		return 0;
	}

	public virtual int GetAdvancementScore()
	{
		return 0;
	}

	public virtual int GetMobilityScore()
	{
		// Castling moves count towards mobility as well.
		return validMoves.Count;
	}

	public virtual int GetThreatsScore()
	{
		return threatenedPieces;
	}

	public virtual int GetProtectionsScore()
	{
		return protectedPieces;
	}

	#endregion

	#region BaseEntity inheritance

	public override void TouchBegin(Vector2 touchPosition)
	{
		// A touch on a piece is handled as a click on the tile beneath it.
		gameInfo.TileClicked(tile);
		// If the player drops a non previously selected enemy piece, the selected tiles need to be removed and the enemy piece also deselected
		if (gameInfo.GetCurrentlySelectedEnemyPiece() == this)
		{
			// The deselection is carried out in TouchEnd.
			tile.isToBeDeselected = true;
		}
	}

	public override void TouchEnd(Vector2 touchPosition)
	{
		if (gameInfo.GetCurrentlySelectedPiece())
		{
			// The ray is cast from the release point; pieces on layer 2 are skipped by
			// Physics.Raycast, so it can hit the tile behind them.
			Ray myRay = Camera.main.ScreenPointToRay(touchPosition);
			RaycastHit myRayHit;
			if (Physics.Raycast(myRay, out myRayHit))
			{ 
				if (myRayHit.transform.gameObject)
				{
					Piece myHitPiece = myRayHit.transform.gameObject.GetComponent(typeof(Piece)) as Piece;
					if (myHitPiece)
					{
						// Dropping onto a piece targets that piece's tile.
						if (gameInfo.GetCurrentlySelectedPiece().IsValidMove(myHitPiece.tile))
						{
							gameInfo.SetCurrentlySelectedValidTile(myHitPiece.tile);
							gameInfo.TileReleased(myHitPiece.tile);
						}
					}
					else
					{
						Tile myHitTile = myRayHit.transform.gameObject.GetComponent(typeof(Tile)) as Tile;
						if (myHitTile && gameInfo.GetCurrentlySelectedPiece().IsValidMove(myHitTile))
						{
							gameInfo.SetCurrentlySelectedValidTile(myHitTile);
							gameInfo.TileReleased(myHitTile);
						}
					}
				}
			}
		}

		if (tile)
		{
			if (tile.isToBeDeselected)
			{
				gameInfo.SetCurrentlySelectedEnemyPiece(null, false);
				tile.isToBeDeselected = false;
			}
		}
		
		// The valid tile is cleared after every release, whether or not a move was made.
		gameInfo.SetCurrentlySelectedValidTile(null);
	}

	public override void TouchUpdate(Vector2 touchPosition)
	{
		if (army != gameInfo.GetCurrentPlayer())
		{
			// Dragging over a piece that is not the current player's selects it as the enemy
			// piece.
			gameInfo.SetCurrentlySelectedEnemyPiece(this, false);
		}

		if (gameInfo.GetCurrentlySelectedPiece() && !gameInfo.GetCurrentlySelectedPiece().IsValidMove(tile))
		{
			gameInfo.SetCurrentlySelectedValidTile(null);
		}
		gameInfo.SetCurrentlySelectedValidTile(tile);
	}

	public override void DoubleTapBegin(Vector2 touchPosition)
	{
		orbitCam.SetTarget(myTransform);
	}

	#endregion
}
