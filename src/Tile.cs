/*
 * Represents one board tile, deriving its home army and border flags from its object name and
 * holding the piece that stands on it. setCorrectTexture picks a highlight material by priority
 * from the selection, valid moves and move history in GameLogic, then applies an overlay for the
 * selected enemy piece. A touch goes to GameLogic when the tile is lit or holds a piece not marked
 * aliveButEliminated, and to the orbit camera otherwise. Init must run first, since it sets the
 * GameLogic reference.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile : BaseEntity {
	private GameLogic gameInfo;
	public E_Army army;
	public	Material validTileMat = null;
	public	Material validTileSelectedMat = null;
	public	Material enemyValidTileMat = null;
	public	Material currentlySelectedTileMat = null;
	public	Material attackMoveTileMat = null;
	public	Material lastMoveTileMat = null;
	public	Material currentPlayerMovablePiecesTileMat = null;
	public Piece piece;
	public bool isWhiteBorder{get; private set;}
	public bool isGreyBorder{get; private set;}
	public bool isBlackBorder{get; private set;}
	/// <summary>
	/// Set when a touch begins on the selected enemy piece's tile, so that TouchEnd clears that
	/// selection.
	/// </summary>
	public bool isToBeDeselected;
	
	
	public List<Piece> piecesAbleToAttackHere = new List<Piece>();

	protected override void Start () {
		base.Start();
	}
	
	public void Init () {
		myTransform = transform;
		gameInfo = (GameLogic)FindObjectOfType(typeof(GameLogic));
		
		if (!gameInfo) {
			Debug.Log("No link to game info!");
		}
		
		// Names hold the column letter at index 4 and the row number from index 5, so "Tilek14"
		// gives column k and row 14.
		char columnLetter = name[4];
		int row = int.Parse(name.Substring(5));
		// Set initial army
		if (row <= 12 || (row == 13 && columnLetter >= 'h' && columnLetter <= 'l') || (row == 14 && columnLetter >= 'i' && columnLetter <= 'k') || (row == 15 && columnLetter == 'j')) {
			// Rows up to 12 belong to White, along with a narrowing wedge (h–l, i–k, j) on rows 13
			// to 15. Other tiles go to Black from column j onward and to Grey before it. For
			// example, Tilek14 is White, Tilek16 is Black and Tileh16 is Grey.
			army = E_Army.White;
		}
		else if (columnLetter >= 'j') {
			army = E_Army.Black;
		}
		else
		{
			army = E_Army.Grey;
		}
		
		// Black's border
		if (name == "Tilei22" || name == "Tilei20" || name == "Tilei18" || name == "Tilei16" || name == "Tilej15" || name == "Tilek14" || name == "Tilel13" || name == "Tilem12")
		isBlackBorder = true;
		
		// White's border
		if (name == "Tilef13" || name == "Tileg14" || name == "Tileh15" || name == "Tilei16" || name == "Tilej17" || name == "Tilek16" || name == "Tilel15" || name == "Tilem14")
		isWhiteBorder = true;
		
		// Grey's border
		if (name == "Tilej23" || name == "Tilej21" || name == "Tilej19" || name == "Tilej17" || name == "Tilej15" || name == "Tilei14" || name == "Tileh13" || name == "Tileg12")
		isGreyBorder = true;
	}

	protected override void Update () {
		base.Update();
	}
	
	/// <summary>
	/// An occupied tile clears isAnchoredToTouch and an empty one sets it; setCorrectTexture may
	/// change the flag again.
	/// </summary>
	public void SetPiece(Piece p) {
		piece = p;
		if (piece) {
			isAnchoredToTouch = false;	
		} else {
			isAnchoredToTouch = true;	
		}
	}
	
	public void useValidTileTexture() {
		renderer.material = validTileMat;
	}
	
	public void useValidTileSelectedTexture() {
		renderer.material = validTileSelectedMat;
	}
	
	public void useEnemyValidTileTexture() {
		renderer.material = enemyValidTileMat;
	}
	
	public void useLastMoveTileTexture() {
		renderer.material = lastMoveTileMat;
	}
	
	public void useCurrentlySelectedTileTexture() {
		renderer.material = currentlySelectedTileMat;
	}
	
	public void useAttackMoveTexture() {
		renderer.material = attackMoveTileMat;
	}
	
	public void useCurrentPlayerMovablePiecesTexture() {
		renderer.material = currentPlayerMovablePiecesTileMat;
	}
	
	/// <summary>
	/// The first matching case picks the material. The order is: selected piece's tile, hovered
	/// valid tile, valid move, potential attack, current player's movable pieces, then the start
	/// and end tiles of the last two moves. If nothing matches, the renderer is hidden.
	/// </summary>
	public void setCorrectTexture() {
		
		if (gameInfo.GetCurrentlySelectedPiece() != null && piece == gameInfo.GetCurrentlySelectedPiece()) {
			useCurrentlySelectedTileTexture();
			renderer.enabled = true;
		} else if (gameInfo.GetCurrentlySelectedPiece() != null && this == gameInfo.GetCurrentlySelectedValidTile()) {
			useValidTileSelectedTexture();
			renderer.enabled = true;
		} else if (gameInfo.GetCurrentlySelectedPiece() != null && gameInfo.GetCurrentlySelectedPiece().IsValidMove(this)) {
			useValidTileTexture();
			renderer.enabled = true;
		} else if (gameInfo.GetCurrentlySelectedPiece() != null && gameInfo.GetCurrentlySelectedPiece().IsPotentialAttackMove(this)) {
			useAttackMoveTexture();
			renderer.enabled = true;
		} else if (gameInfo.needPlayablePiecesIndications && piece != null && piece.army == gameInfo.GetCurrentPlayer() && piece.alive == true && piece.validMoves.Count > 0) {
			useCurrentPlayerMovablePiecesTexture();
			renderer.enabled = true;
		} else if (gameInfo.movesHistory.Count > 0 &&
					(gameInfo.movesHistory.Last.Value.piece.tile == this
					|| gameInfo.movesHistory.Last.Value.startTile == this)
					|| (gameInfo.movesHistory.Count > 1 &&
						(gameInfo.movesHistory.Last.Previous.Value.piece.tile == this
						|| gameInfo.movesHistory.Last.Previous.Value.startTile == this))) {
			useLastMoveTileTexture();
			renderer.enabled = true;
		} else {
			renderer.enabled = false;
		}
		
		// Check to highlight valid moves when a enemy piece is selected
		if (gameInfo.GetCurrentlySelectedEnemyPiece() != null) {
			// This enemy overlay overrides the result above. A pawn's plain moves use the enemy
			// material, and every other shown move uses the attack material.
			if (piece == gameInfo.GetCurrentlySelectedEnemyPiece()) {
				useCurrentlySelectedTileTexture();
				renderer.enabled = true;
			} else if (gameInfo.GetCurrentlySelectedEnemyPiece().IsValidMove(this) == true ||
						gameInfo.GetCurrentlySelectedEnemyPiece().IsPotentialAttackMove(this) == true) {
				
				if (gameInfo.GetCurrentlySelectedEnemyPiece().type == E_PieceType.Pawn && gameInfo.GetCurrentlySelectedEnemyPiece().IsAttackMove(this) == false) {
					useEnemyValidTileTexture();
				} else {
					useAttackMoveTexture();
				}
				renderer.enabled = true;
			} else if (gameInfo.GetCurrentlySelectedEnemyPiece().type == E_PieceType.Pawn && (gameInfo.GetCurrentlySelectedEnemyPiece() as Pawn).IsAdditionalPotentialAttackMove(this) == true) {
				useAttackMoveTexture();
				renderer.enabled = true;
			} else if (gameInfo.GetCurrentlySelectedEnemyPiece().type == E_PieceType.King && (gameInfo.GetCurrentlySelectedEnemyPiece() as King).IsMovesToShowWhenImEnemyPieceSelected(this) == true) {
				useAttackMoveTexture();
				renderer.enabled = true;
			}
		}
		
		// A valid-move tile of the selected piece is unanchored and an empty tile is anchored; an
		// occupied tile keeps its flag.
		if (gameInfo.GetCurrentlySelectedPiece() && gameInfo.GetCurrentlySelectedPiece().IsValidMove(this)) {
			isAnchoredToTouch = false;
		} else if (!piece) {
			isAnchoredToTouch = true;
		}
	}
	
	/// <summary>
	/// For Tilef10 and a piece on Tileg12 with radius 1, the columns differ by 1 and the rows by 2,
	/// which is within twice the radius, so the result is true.
	/// </summary>
	public bool IsPieceWithinRadius(Piece pieceToCheck, int radius) {
		if (pieceToCheck == null || pieceToCheck.tile == null)
			return false;
		
        char columnLetter1 = this.name[4];
		string row1String = this.name.Substring(5);
		char columnLetter2 = pieceToCheck.tile.name[4];
		string row2String = pieceToCheck.tile.name.Substring(5);
		
		if (Mathf.Abs(columnLetter1 - columnLetter2) <= radius && Mathf.Abs(int.Parse(row1String) - int.Parse(row2String)) <= 2 * radius) {
			return true;
		} else {
			return false;
		}
	}
	
	public override void TouchBegin (Vector2 touchPosition) {
		
		// Touches on unlit, empty tiles orbit the camera instead.
		if (renderer.enabled || (piece && !piece.aliveButEliminated)) {
			
			// Remember to deselect if the clicked piece is the same as the already selected piece
			if (gameInfo.GetCurrentlySelectedEnemyPiece() == piece) {
				isToBeDeselected = true;
			}
			
			gameInfo.TileClicked(this);
		} else {
			orbitCam.TouchBegin(touchPosition);
		}
	}

	public override void TouchEnd (Vector2 touchPosition) {
		if (gameInfo.GetCurrentlySelectedPiece()) {
			// The touch may end over a different tile, so the tile under the release point is
			// found by raycast and passed on only if the selected piece can move there.
			Ray ray = Camera.main.ScreenPointToRay(touchPosition);
			RaycastHit hit = new RaycastHit();
			if (Physics.Raycast(ray, out hit) && (hit.transform.gameObject)) {
				Tile hitTile = (hit.transform.gameObject).GetComponent(typeof(Tile)) as Tile;
				if (hitTile && gameInfo.GetCurrentlySelectedPiece().IsValidMove(hitTile)) {
					gameInfo.SetCurrentlySelectedValidTile(hitTile);
					gameInfo.TileReleased(hitTile);
				}
			}
		}
		
		if (isToBeDeselected) {
			gameInfo.SetCurrentlySelectedEnemyPiece(null, false);
			isToBeDeselected = false;
		}
		
		// Cleared on every release, after any move has used it.
		gameInfo.SetCurrentlySelectedValidTile(null);
	}

	public override void TouchUpdate (Vector2 touchPosition) {
		if (renderer.enabled || (piece && !piece.aliveButEliminated)) {
			// Dragging over an enemy piece previews its moves, and dragging over a valid move of
			// the selected piece clears that preview.
			if (piece && piece.army != gameInfo.GetCurrentPlayer()) {
				gameInfo.SetCurrentlySelectedEnemyPiece(piece, false);
			}
			if (gameInfo.GetCurrentlySelectedPiece() && gameInfo.GetCurrentlySelectedPiece().IsValidMove(this)) {
				gameInfo.SetCurrentlySelectedEnemyPiece(null, false);
			}
			gameInfo.SetCurrentlySelectedValidTile(this);
		} else {
			orbitCam.TouchUpdate(touchPosition);
		}
	}
	
	/// <summary>
	/// A double tap makes the camera orbit this tile.
	/// </summary>
	public override void DoubleTapBegin(Vector2 touchPosition) {
		orbitCam.SetTarget(myTransform);
	}
}
