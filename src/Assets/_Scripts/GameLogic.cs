/*
 * Runs a three-army chess match on a custom board: it builds the tile grid, tracks whose turn it
 * is, applies and undoes moves, and decides check, mate and the end of the game. Update
 * instantiates a LoadingCubePara prefab on the first frame, after a deferred end of turn, after an
 * undo or on the E key, and the EndTurn coroutine destroys every Loading object when it finishes.
 * EndTurn animates the last move, picks the next army, awaits ComputeValidMoves and then either
 * starts the army's AIPlayer3 or shows indicators to the human. PerformMove and RollbackMove work
 * as a pair: each move snapshots every piece's move state into the Move and appends it to
 * movesHistory, and RollbackMove restores that snapshot and removes the last history entry, so
 * undos must run in reverse order. ComputeValidMoves reuses the same pair with isRealMove false to
 * simulate moves and drop those that let an opponent check the mover's king.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLogic : MonoBehaviour
{
	/// <summary>
	/// Once Time.time minus freeVersionStartTime exceeds freeVersionDuration, Update sets
	/// isFreeVersionFinished and clears allowGameInputs again on every frame after that.
	/// </summary>
	public bool isFreeVersion;
	public bool isFreeVersionFinished;
	/// <summary>
	/// Set in Awake and set again when the first EndTurn completes, so the trial clock starts from
	/// the first playable position.
	/// </summary>
	private float freeVersionStartTime;
	public float freeVersionDuration;
	
	public string[] loc;
	
	/// <summary>
	/// When this is not None at EndTurn, the turn jumps to this army instead of following the
	/// normal rotation, and the field goes back to None; an elimination also resets it.
	/// </summary>
	public E_Army chessingPlayer = E_Army.None;
	
	/// <summary>
	/// The integer value of currentPlayer indexes both timers and aiPlayers. lastPlayer is the army
	/// that moved before the turn changed; it decides which kings ComputeValidMoves tests first and
	/// who wins on a mate.
	/// </summary>
	private E_Army currentPlayer;
	private E_Army lastPlayer;
	
	private Piece currentlySelectedPiece;
	private Piece currentlySelectedEnemyPiece;  // used in TND
	private Tile currentlySelectedValidTile;
	
	/// <summary>
	/// Keyed by the tile name without its "Tile" prefix, for example "g2"; filled once by
	/// SetupTiles from Awake.
	/// </summary>
	public Dictionary<string, Tile> tiles{get;private set;}
	
	/// <summary>
	/// Filled by EliminatePlayer. RollbackMove revives every entry when it undoes a move flagged
	/// eliminatedAnArmy.
	/// </summary>
	public List<Piece> eliminatedArmyPiecesBackup = new List<Piece>();
	
	/// <summary>
	/// Set by ComputeValidMoves when a king is found in check after the last move; EndTurn clears
	/// it first and later uses it to pick Chessmate over Pat.
	/// </summary>
	private bool chessedKing;
	
	public King whiteKing;
	public King blackKing;
	public King greyKing;
	
	/// <summary>
	/// Each counter is the number of pieces already parked beside the board for that army, which
	/// sets the next off-board slot; PlaceKilledPieceOffBoard raises it and RollbackMove lowers it
	/// for real moves.
	/// </summary>
	private int nbPiecesKilledByWhite;
	private int nbPiecesKilledByBlack;
	private int nbPiecesKilledByGrey;
	/// <summary>
	/// Set by EliminatePlayer and read by EndTurn: in the same EndTurn it stops the AI and the
	/// indicators, and on the next EndTurn it picks the special turn hand-off.
	/// </summary>
	private bool justEliminatedAnArmy;
	public bool allowGameInputs = true;
	/// <summary>
	/// firstUpdate makes the first allowed Update start the first turn; firstMovesComputing makes
	/// the first EndTurn skip the move animation and zero the timers.
	/// </summary>
	private bool firstUpdate;
	private bool firstMovesComputing;
	public float animationDuration = 0.8f;
	
	public GameObject endMoveSound;
	public GameObject startMoveSound;
	public GameObject chessSound;
	
	/// <summary>
	/// Real moves keep at most 12 entries, because PerformMove drops the oldest one beyond that.
	/// Simulated moves are appended here too, but only for as long as they are being tested.
	/// </summary>
	public LinkedList<Move> movesHistory = new LinkedList<Move>();
	
	public bool isLoading;
	public bool isPromoting;
	public bool isPopupCheckmate;
	public bool isIngameMenu;
	public bool isMoveConfirmationMenu;//for the standard version
	
	/// <summary>
	/// These flags defer work to the next Update that has inputs allowed: pendingEndTurn starts a
	/// new turn, and pendingCancelLastTurn undoes one more move.
	/// </summary>
	private bool pendingEndTurn;
	private bool pendingCancelLastTurn;
	private bool cancellingLastTurn;
	public bool playerGaveUp;
	
	public bool soloGame;
	
	public int difficulty = 2;
	/// <summary>
	/// One slot per army, indexed by the army's integer value; a null slot means a human plays that
	/// army.
	/// </summary>
	private AIPlayer3[] aiPlayers = new AIPlayer3[3];
	
	public bool resizeMenus;
	
	private int previousScreenHeight;
	
	// Timers
	public float[]	timers = new float[3];
	
	
	// Human player gameplay settings	
	public bool needMoveConfirmation = true;
	public bool needTimers = true;
	public bool needMovesIndications = true;
	public bool needPlayablePiecesIndications = true;
	
	public float animationStartTime;
	public List<Move> tmpMoves = new List<Move>();
	public List<Move> currentPlayerValidMoves = new List<Move>();
	
	/// <summary>
	/// Stored by PendingPerformMove and played as a real move by the next Update that has inputs
	/// allowed.
	/// </summary>
	private Move pendingMove;
	private bool isPendingMove;
	
	public int nbAIPlayers;
	/// <summary>
	/// Two arrows: one for the last move and one for the move before it.
	/// </summary>
	private LastMoveIndicator lastMoveIndicator;
	private LastMoveIndicator previousToLastMoveIndicator;
	
	public Material selectedPieceMaterial;
	public Material chessedKingMaterial;
	public Material lastMovedPieceMaterial;
	
	public E_GameMode gameMode{get;private set;}
	public E_Army eliminatedArmy{get;private set;}
	public E_Army winner{get;private set;}
	
	public Piece[] pieces;
	public Rook[] rooks;
	public Pawn[] pawns;
	public King[] kings;
	
	/// <summary>
	/// Each flag is true when at least one live, non-eliminated piece of the first army stands on a
	/// tile owned by the second army; CheckForIntruders recomputes them on every turn.
	/// </summary>
	public bool blackInvaderInWhiteTerritory {get;private set;}
	public bool greyInvaderInWhiteTerritory {get;private set;}
	public bool blackInvaderInGreyTerritory {get;private set;}
	public bool whiteInvaderInGreyTerritory {get;private set;}
	public bool greyInvaderInBlackTerritory {get;private set;}
	public bool whiteInvaderInBlackTerritory {get;private set;}
	/// <summary>
	/// Values of the invader flags before the latest CheckForIntruders; ComputeValidMoves compares
	/// both sets to decide which pawns need new moves.
	/// </summary>
	public bool blackInvaderInWhiteTerritoryBackup {get;private set;}
	public bool greyInvaderInWhiteTerritoryBackup {get;private set;}
	public bool blackInvaderInGreyTerritoryBackup {get;private set;}
	public bool whiteInvaderInGreyTerritoryBackup {get;private set;}
	public bool greyInvaderInBlackTerritoryBackup {get;private set;}
	public bool whiteInvaderInBlackTerritoryBackup {get;private set;}
	
	public bool gameOver {get;private set;}
	
	/// <summary>
	/// Set when FixedUpdate asks for a new screen orientation, and cleared once the screen height
	/// has really changed and the HUD was resized.
	/// </summary>
	private bool isChangingOrientation;
	
	public bool loadingCubeNeedsToReposition;
	
	private OptionsMenu optionsMenu;
	
	/// <summary>
	/// The order matters here: optionsMenu is found before InitLoc writes into it, difficulty is
	/// fixed before the preference keys that depend on it are read, and SetupTiles runs last.
	/// </summary>
	void Awake()
	{
		// A stored 1 means true and any other value means false; when the key is missing, the
		// field keeps its default.
		if(PlayerPrefs.HasKey("needMoveConfirmation"))
			if(PlayerPrefs.GetInt("needMoveConfirmation") == 1)
				needMoveConfirmation = true;
			else
				needMoveConfirmation = false;
		
		if(PlayerPrefs.HasKey("needTimers"))
			if(PlayerPrefs.GetInt("needTimers") == 1)
				needTimers = true;
			else
				needTimers = false;
		
		NewGameParameters newGameParameters = (NewGameParameters)FindObjectOfType(typeof(NewGameParameters));
		optionsMenu = (OptionsMenu)FindObjectOfType(typeof(OptionsMenu));

		nbAIPlayers = 0;
		
		if(newGameParameters)
		{		
			gameMode = newGameParameters.gameMode;
			// Uses the White slot's difficulty whether or not White is played by the AI; this
			// value only selects which preference keys are read below.
			difficulty = newGameParameters.aiDifficulties[0];
			
			// AI players init	
			aiPlayers = new AIPlayer3[3];
			// Every enabled slot gets its own AIPlayer prefab instance, and the slot index matches
			// the army it controls, as IsCurrentPlayerAI and EndTurn expect.
			if(newGameParameters.aiPlayers[0] == true)
			{
				aiPlayers[0] = (Instantiate(Resources.Load("Prefabs/AIPlayer")) as GameObject).GetComponent("AIPlayer3") as AIPlayer3;
				aiPlayers[0].armyControlled = E_Army.White;
				aiPlayers[0].aiDifficulty = newGameParameters.aiDifficulties[0];
				nbAIPlayers++;
			}
			if(newGameParameters.aiPlayers[1] == true)
			{
				aiPlayers[1] = (Instantiate(Resources.Load("Prefabs/AIPlayer")) as GameObject).GetComponent("AIPlayer3") as AIPlayer3;
				aiPlayers[1].armyControlled = E_Army.Black;
				aiPlayers[1].aiDifficulty = newGameParameters.aiDifficulties[1];
				nbAIPlayers++;
			}
			if(newGameParameters.aiPlayers[2] == true)
			{
				aiPlayers[2] = (Instantiate(Resources.Load("Prefabs/AIPlayer")) as GameObject).GetComponent("AIPlayer3") as AIPlayer3;
				aiPlayers[2].armyControlled = E_Army.Grey;
				aiPlayers[2].aiDifficulty = newGameParameters.aiDifficulties[2];
				nbAIPlayers++;
			}
			
			isFreeVersion = newGameParameters.isFreeVersion;
		}
		else // Editor test without start screen
		{
			// Without NewGameParameters no AI player is created, so every army is human, and
			// difficulty -1 selects its own preference keys.
			gameMode = E_GameMode.LastManStanding;
			difficulty = -1;
			isFreeVersion = false;
		}
		
		InitLoc();
		
		// True only when exactly two of the three armies are AI, that is, one human against two
		// computer players.
		if(nbAIPlayers == 2) soloGame = true;
		
		
		
		// The key carries the difficulty: difficulty 2 reads "needEnemiesMovesForDifficulty2", and
		// the editor fallback -1 reads "needEnemiesMovesForDifficulty-1".
		if(PlayerPrefs.HasKey("needEnemiesMovesForDifficulty"+difficulty))
			if(PlayerPrefs.GetInt("needEnemiesMovesForDifficulty"+difficulty) == 1)
				needMovesIndications = true;
			else
				needMovesIndications = false;
				
		if(PlayerPrefs.HasKey("needPlayablePiecesForDifficulty"+difficulty))
			if(PlayerPrefs.GetInt("needPlayablePiecesForDifficulty"+difficulty) == 1)
				needPlayablePiecesIndications = true;
			else
				needPlayablePiecesIndications = false;
		
		freeVersionStartTime = Time.time;
		isFreeVersionFinished = false;
		
		gameOver = false;
		winner = E_Army.None;
		
		currentPlayerValidMoves = new List<Move>();
		
		SetupTiles();
	}
	
	// Use this for initialization
	void Start ()
	{
		// Both arrows come from the same prefab: one follows the last move and the other follows
		// the move before it.
		lastMoveIndicator           = (Instantiate(Resources.Load("Prefabs/LastMoveIndicator")) as GameObject).GetComponent("LastMoveIndicator") as LastMoveIndicator;
		previousToLastMoveIndicator = (Instantiate(Resources.Load("Prefabs/LastMoveIndicator")) as GameObject).GetComponent("LastMoveIndicator") as LastMoveIndicator;
		
		isPendingMove = false;
		
		// which player to start (for now)
		currentPlayer = E_Army.Grey;
		// EndTurn advances the rotation before it computes the first position, so the first army
		// to move is the one after Grey; the check order in ComputeValidMoves shows that this is
		// White.
		lastPlayer = E_Army.Grey;
		
		// Selected piece management
		currentlySelectedPiece = null;
		
		// Chess management
		greyInvaderInBlackTerritory = blackInvaderInGreyTerritory = blackInvaderInWhiteTerritory = whiteInvaderInGreyTerritory = greyInvaderInWhiteTerritory = whiteInvaderInBlackTerritory = false;
		greyInvaderInBlackTerritoryBackup = blackInvaderInGreyTerritoryBackup = blackInvaderInWhiteTerritoryBackup = whiteInvaderInGreyTerritoryBackup = greyInvaderInWhiteTerritoryBackup = whiteInvaderInBlackTerritoryBackup = false;
		
		eliminatedArmy = E_Army.None;
		
		firstUpdate = true;
		firstMovesComputing = true;
		
		justEliminatedAnArmy = false;
		
		isLoading = false;
		
		pendingEndTurn = false;
		
		// Each tag must exist in the scene; otherwise FindWithTag returns null and the
		// GetComponent call throws.
		whiteKing = (King)GameObject.FindWithTag("WhiteKing").GetComponent("King");
		blackKing = (King)GameObject.FindWithTag("BlackKing").GetComponent("King");
		greyKing = (King)GameObject.FindWithTag("GreyKing").GetComponent("King");
		
		// These arrays are cached once. Only pieces is refreshed later, by RollbackMove after it
		// undoes a promotion.
		pieces = (Piece[])FindObjectsOfType(typeof(Piece));
		pawns = (Pawn[])FindObjectsOfType(typeof(Pawn));
		rooks = (Rook[])FindObjectsOfType(typeof(Rook));
		kings = (King[])FindObjectsOfType(typeof(King));
	}
	
	/// <summary>
	/// Clones the two reference tiles into every board cell, placing each on a regular grid between
	/// them, and records each clone in the tiles dictionary.
	/// </summary>
	public void SetupTiles()
	{
		// Tiles dictionnary
		tiles = new Dictionary<string, Tile>();
		
		GameObject tileInstance;
		
		// Tiles a1 and r28 are the grid's opposite corners; their positions give the spacing, and
		// both are destroyed once the clones exist.
		GameObject refTile = GameObject.Find("Tilea1"); // Tile a1
		Transform refTileTransform = refTile.transform;
		GameObject refTileFar = GameObject.Find("Tiler28"); // Tile r28
		Transform refTileFarTransform = refTileFar.transform;
		// The x step is the corner gap split over 17 intervals, giving 18 letters, and the z step
		// is split over 27, giving 28 rows; clone (i, j) sits at a1 plus i x-steps and j z-steps.
		float refTileXFar = (refTileFarTransform.position.x - refTileTransform.position.x) / 17; // 17 = nb of tiles per row at its max - 1
		float refTileZFar = (refTileFarTransform.position.z - refTileTransform.position.z) / 27; // 27 = nb of tile columns - 1
		
		string tileName;
		// i runs over the 18 letters and j over the 28 rows. A cell is kept only when it is inside
		// the row window rowBegining..18-rowEnd and outside the gap stopBegining..stopEnd.
		int maxRowLength = 18;
		int maxColumns = 28;
		int rowBegining = 0;
		int rowEnd = 0;
		int stopBegining = 0;
		int stopEnd = 0;
		
		for(int j = 0; j < maxColumns; j++) {
			
			// In rows 1 to 12, even j starts at 7 and odd j at 6. Row 1 (j=0) allows i from 7 to
			// 12, and the parity test keeps 7, 9 and 11, giving h1, j1 and l1; row 2 gives g2, i2,
			// k2 and m2.
			if(j <= 11)
			{
				if(j % 2 == 0) rowBegining = 7;
				else rowBegining = 6;
				rowEnd = rowBegining - 1; 
			}
			else if (j >= 12 && j < 18)
			{
				// The window widens by one letter per row: j=12 allows 5..12 and j=17 allows
				// 0..17. Rows j=18 and 19 match no branch and keep 0 and rowEnd 1.
				rowBegining--;
				rowEnd = rowBegining + 1;
			}
			else if (j >= 20 && j < 27)
			{
				// Rows j=20 to 26 narrow in steps: rowBegining becomes 1 at j=20 and 2 at j=24,
				// and rowEnd becomes 2 at j=21 and 3 at j=25.
				if(j % 4 == 0) rowBegining++;
				if(j % 4 == 1) rowEnd = rowBegining + 1;
			}
			else if (j == 27)
			{
				// Last row: the window is 14..15, and since j is odd only even i passes, so o28 is
				// the single cell produced by this window.
				rowBegining = 14;
				rowEnd = 3;
			}
			
			// Tiles stop
			if(j == 23)
			{
				// A gap opens from row 24: at j=23 only i=8 is excluded, because the test keeps
				// i<=7 or i>=9. The gap then grows by one letter per side for each row, up to
				// 4..12 at j=26, and stays there for j=27. Before row 24 both values are 0, so
				// every i passes the gap test.
				stopBegining = 7;
				stopEnd = 9;
			}
			if(j >= 24 && j < 27)
			{
				stopBegining--;
				stopEnd++;
			}
			
			// rowBegining cannot be less than 0 nor greater than 27
			if(rowBegining < 0) rowBegining = 0;
			else if(rowBegining > maxColumns) rowBegining = maxColumns;
			// rowEnd cannot be less than 0 nor greater than 27
			if(rowEnd < 0) rowEnd = 0;
			else if(rowEnd > maxColumns) rowEnd = maxColumns;
			
			// stopBegining cannot be less than 0 nor greater than 27
			if(stopBegining < 0) stopBegining = 0;
			else if(stopBegining > maxColumns) stopBegining = maxColumns;
			// stopEnd cannot be less than 0 nor greater than 27
			if(stopEnd < 0) stopEnd = 0;
			else if(stopEnd > maxColumns) stopEnd = maxColumns;
			
			// Keeps the gap from inverting after clamping, so the test never becomes "i <= a or i
			// >= b" with a greater than b.
			if(stopBegining > stopEnd) stopBegining = stopEnd;
			
			for (int i = 0; i < maxRowLength; i++) {
				
				// I want only tiles that have horizontally and/or vertically neighbours
				if( (j%2 == 0 && i%2 == 1) || (j%2 == 1 && i%2 == 0) ) if(i >= rowBegining && i <= (maxRowLength - rowEnd)) if(i <= stopBegining || i >= stopEnd)
				{
					// Casting i+97 to char maps 0 to 'a' up to 17 to 'r', and the row number is
					// j+1, so i=6, j=1 gives "Tileg2".
					tileName = "Tile"+((char) (i+97))+(j+1);
					
					if(tileName != "Tilea1" && tileName != "Tiler28")
					{
						// Each clone copies the reference tile's rotation and is offset along x
						// and z only, so all tiles share the reference height.
						tileInstance = (GameObject)Instantiate(refTile, refTileTransform.position + new Vector3(refTileXFar * i, 0, refTileZFar * j), refTileTransform.rotation);
						tileInstance.name = tileName;
						// Clones start hidden; HideTiles and SetCorrectTilesTexture handle their
						// display later.
						tileInstance.renderer.enabled = false;
						((Tile)tileInstance.GetComponent("Tile")).Init();
						// Init runs before the tile is registered. Substring(4) removes "Tile", so
						// the key is "g2" and not "Tileg2".
						tiles.Add(tileName.Substring(4), (Tile)tileInstance.GetComponent("Tile"));
						
					}
				}
			}
		}
		// The reference tiles are never added to the dictionary, so GetTile("a1") and
		// GetTile("r28") return null.
		Destroy(GameObject.Find("Tilea1"));
		Destroy(GameObject.Find("Tiler28"));
	}
	
	// Update is called once per frame 
	void Update ()
	{
		// End of the free version's trial
		if(isFreeVersion && Time.time - freeVersionStartTime > freeVersionDuration)
		{
			isFreeVersionFinished = true;
			allowGameInputs = false;
		}
		
		// Everything in this block runs only while inputs are allowed, and the current army's
		// clock advances by the frame time.
		if(allowGameInputs)
		{
			timers[(int)currentPlayer] += Time.deltaTime;
			
			// Only one of these branches runs per frame, in this priority: the first turn, a
			// deferred end of turn, then the E, U, P and O keys.
			if(firstUpdate)
			{
				Instantiate(Resources.Load("Prefabs/LoadingCubePara"));
				firstUpdate = false;
			}
			else if(pendingEndTurn)
			{
				pendingEndTurn = false;
				Instantiate(Resources.Load("Prefabs/LoadingCubePara"));
			}
			else if(Input.GetKeyDown(KeyCode.E))
			{
				Instantiate(Resources.Load("Prefabs/LoadingCubePara"));
			}
			else if(Input.GetKeyDown(KeyCode.U))
			{
				CancelLastMove();
			}
			else if(Input.GetKeyDown(KeyCode.P))
			{
				// P gives the current army to a human by dropping its AI slot. O always creates a
				// new Grey AI at difficulty 2, replaces whatever sat in slot 2 and adds one to
				// nbAIPlayers.
				if(aiPlayers[(int)currentPlayer] != null)
					aiPlayers[(int)currentPlayer] = null;
			}
			else if(Input.GetKeyDown(KeyCode.O))
			{
				aiPlayers[2] = (Instantiate(Resources.Load("Prefabs/AIPlayer")) as GameObject).GetComponent("AIPlayer3") as AIPlayer3;
				aiPlayers[2].armyControlled = E_Army.Grey;
				aiPlayers[2].aiDifficulty = 2;
				nbAIPlayers++;
			}
			
			
			// These checks sit outside the branch chain, so a deferred undo or move still runs on
			// a frame where a key branch fired.
			if(pendingCancelLastTurn)
			{
				pendingCancelLastTurn = false;
				CancelLastMove();
			}
			
			// The move stored by PendingPerformMove is played as a real move, which records it,
			// starts its animation and starts the next turn.
			if(isPendingMove)
			{
				isPendingMove = false;
				PerformMove(pendingMove, true);
			}
		}
		else if(isPromoting)
		{
			// During a promotion inputs are off, yet the tiles stay hidden and the current army's
			// clock keeps running.
			HideTiles();
			timers[(int)currentPlayer] += Time.deltaTime;
		}
		
		
	}
	
	void FixedUpdate()
	{
		// After a rotation request the HUD is resized only once Screen.height differs from the
		// height saved at request time, so this check repeats on every physics step until the
		// change has happened.
		if(isChangingOrientation)
			if(previousScreenHeight != Screen.height)
			{
				((GameHUD)FindObjectOfType(typeof(GameHUD))).ResizeGUI();
				isChangingOrientation = false;
			}
		
		// Each branch fires only when the device orientation differs from the screen's; it saves
		// the current height before asking for the new orientation.
		if(Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.LandscapeLeft)
		{
			previousScreenHeight = Screen.height;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			isChangingOrientation = true;
		}
		else if(Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
		{
			previousScreenHeight = Screen.height;
			Screen.orientation = ScreenOrientation.LandscapeRight;
			isChangingOrientation = true;
		}
		else if(Input.deviceOrientation == DeviceOrientation.Portrait && Screen.orientation != ScreenOrientation.Portrait)
		{
			previousScreenHeight = Screen.height;
			Screen.orientation = ScreenOrientation.Portrait;
			isChangingOrientation = true;
		}
		else if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown && Screen.orientation != ScreenOrientation.PortraitUpsideDown)
		{
			previousScreenHeight = Screen.height;
			Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			isChangingOrientation = true;
		}
	}
	
	//getters
	public E_Army GetCurrentPlayer()
	{
		return currentPlayer;
	}
	public Piece GetCurrentlySelectedPiece()
	{
		return currentlySelectedPiece;
	}
	public Piece GetCurrentlySelectedEnemyPiece()
	{
		return currentlySelectedEnemyPiece;
	}
	public Tile GetCurrentlySelectedValidTile()
	{
		return currentlySelectedValidTile;
	}
	
	//setters
	public void SetCurrentlySelectedPiece(Piece piece)
	{
		// Works only while inputs are allowed. null is accepted and means deselect; otherwise the
		// piece must be alive and belong to a real army.
		if(allowGameInputs)
			if(piece == null || (piece.army != E_Army.None && piece.alive))
			{
				if(piece != null)
				{
					// The selection highlight is added as a second material after the piece's own
					// material.
					piece.renderer.materials = new Material[] { piece.renderer.material, selectedPieceMaterial };
				}
				
				if(currentlySelectedPiece != null)
				{
					// The previous selection's second material is reset to the check material for
					// a king in check, or to the last-moved material if it moved in one of the
					// last two moves, or removed. Since && binds tighter than ||, the condition
					// reads (count > 0 and last) or (count > 1 and previous).
					if(currentlySelectedPiece.type == E_PieceType.King && ((King)currentlySelectedPiece).isChess)
						currentlySelectedPiece.renderer.materials = new Material[] { currentlySelectedPiece.renderer.material, chessedKingMaterial };
					else if(movesHistory.Count > 0 && currentlySelectedPiece == movesHistory.Last.Value.piece || movesHistory.Count > 1 && currentlySelectedPiece == movesHistory.Last.Previous.Value.piece)
						currentlySelectedPiece.renderer.materials = new Material[] { currentlySelectedPiece.renderer.material, lastMovedPieceMaterial };
					else
						currentlySelectedPiece.renderer.materials = new Material[] { currentlySelectedPiece.renderer.material };
				}
				
				currentlySelectedPiece = piece;
				
				// ResetShowAttackablePieces runs before ShowAttackablePieces, so pieces shown for
				// the old selection return to tile height before the new selection shows its own.
				SetCorrectTilesTexture();
				ResetShowAttackablePieces();
				ShowAttackablePieces();
			}
	}
	public void SetCurrentlySelectedEnemyPiece(Piece piece, bool overrideAllowGameInputs)
	{
		// && binds first, so the condition reads (inputs allowed and move indications on) or
		// override. PerformMove passes false, so its clearing call has effect only when
		// indications are enabled.
		if(allowGameInputs && needMovesIndications || overrideAllowGameInputs)
			if(piece == null || (piece.army != E_Army.None && piece.alive))
			{
				currentlySelectedEnemyPiece = piece;
				
				SetCorrectTilesTexture();
				ResetShowAttackablePieces();
				ShowAttackablePieces();
			}
	}
	public void SetCurrentlySelectedValidTile(Tile tile)
	{
		if(allowGameInputs)
			if(tile == null || (currentlySelectedPiece != null && currentlySelectedPiece.IsValidMove(tile) && tile != currentlySelectedValidTile))
			{
				currentlySelectedValidTile = tile;
				
				SetCorrectTilesTexture();
			}
	}
	
	public bool IsChess(E_Army army)
	{
		// Returns true if any king of that army has its isChess flag set; an army with no entry in
		// kings gives false.
		foreach(King king in kings)
			if(king.army == army)
				if(king.isChess)
					return true;
		
		return false;
	}
	
	/// <summary>
	/// Builds the list of pieces whose moves must be recomputed after a move. Each piece is tested
	/// against cheaper rules first, and the loop moves on to the next piece as soon as one rule
	/// adds it.
	/// </summary>
	private List<Piece> FlagPieceNeedingToRecomputeMoves(Move move)
	{
		List<Piece> piecesNeedingToRecomputeMoves = new List<Piece>();
		
		
		if(move == null)
		{
			// With no move, as on the first turn, every piece is listed, including dead ones;
			// ComputeValidMoves skips dead ones later.
			foreach(Piece p in pieces) piecesNeedingToRecomputeMoves.Add(p);
		}
		else
		{
			foreach(Piece p in pieces)
			{
				if(!p.alive) continue;
				
				// Every king is always listed, and when a king has moved every live piece is
				// listed.
				if(p.autoFlagAsNeedingToRecomputeMoves || p.type == E_PieceType.King || move.piece.type == E_PieceType.King) // piece has a special condition
				{
					piecesNeedingToRecomputeMoves.Add(p);
					continue;
				}
				
				if(p.type == E_PieceType.Rook && ((Rook)p).initialPos) // when not in initial pos, it cannot move horizontally nor vertically
				{
					piecesNeedingToRecomputeMoves.Add(p);
					continue;
				}
				
				// Hope this pawn specfic condition will work
				if(p.type == E_PieceType.Pawn && p.army != move.piece.army && p.tile.IsPieceWithinRadius(move.piece, 2))
				{
					piecesNeedingToRecomputeMoves.Add(p);
					continue;
				}
				
				// default and possibly heaviest way to check if the current piece has to recompute its moves
				foreach(Piece watchedPiece in p.piecesToWatch)
				{
					// A watched piece matches when it is gone, when it is the piece that moved, or
					// when it is the castling partner or that army's "Rook2".
					if(watchedPiece == null || !watchedPiece.alive || move.piece == watchedPiece || (move.castledWith && (move.castledWith == watchedPiece || (watchedPiece.name == "Rook2" && watchedPiece.army == move.castledWith.army))))
					{
						piecesNeedingToRecomputeMoves.Add(p);
						break;
					}
				}
				
				// The watch loop appends p as the last element when it matches, so this test skips
				// the costlier scan of its valid moves.
				if(piecesNeedingToRecomputeMoves.Count > 0 && piecesNeedingToRecomputeMoves[piecesNeedingToRecomputeMoves.Count -1] == p) continue;
				
				foreach(Move m in p.validMoves)
				{
					// Otherwise the piece is listed if any of its moves ends on the tile just
					// vacated or the tile just occupied.
					if(move.endTile == m.endTile || move.startTile == m.endTile)
					{
						piecesNeedingToRecomputeMoves.Add(p);
						break;
					}
				}
			}
		}
		
		return piecesNeedingToRecomputeMoves;
	}
	
	/// <summary>
	/// Coroutine that rebuilds legal moves for the new current player. It pauses a frame after each
	/// piece, king and rook step, and after the moves of the player to move are tested. It also
	/// decides check, may redirect the turn and rebuilds every tile's attacker list.
	/// </summary>
	private IEnumerator ComputeValidMoves()
	{
		
		List<Piece> piecesNeedingToRecomputeMoves;
		// The first computation lists every piece; later ones reuse the list that PerformMove
		// stored on the last move.
		if(movesHistory.Count == 0)
		{
			piecesNeedingToRecomputeMoves = FlagPieceNeedingToRecomputeMoves(null);
		}
		else
		{
			piecesNeedingToRecomputeMoves = movesHistory.Last.Value.piecesNeedingToRecomputeMoves;
		}
		
		
		// enemy pawns can move differently if one or two pieces passed on their territory
		if(blackInvaderInWhiteTerritory != blackInvaderInWhiteTerritoryBackup || greyInvaderInWhiteTerritory != greyInvaderInWhiteTerritoryBackup)
			foreach(Pawn p in pawns)
				if(p.alive)
					if(p.army == E_Army.White)
						if(!piecesNeedingToRecomputeMoves.Contains(p))
							piecesNeedingToRecomputeMoves.Add(p);
		
		// As with White just above, this block and the Grey block add that territory's pawns when
		// either of its invader flags changed since CheckForIntruders saved the backups.
		if(whiteInvaderInBlackTerritory != whiteInvaderInBlackTerritoryBackup || greyInvaderInBlackTerritory != greyInvaderInBlackTerritoryBackup)
			foreach(Pawn p in pawns)
					if(p.type == E_PieceType.Pawn)
						if(p.army == E_Army.Black)
							if(!piecesNeedingToRecomputeMoves.Contains(p))
								piecesNeedingToRecomputeMoves.Add(p);
		
		if(blackInvaderInGreyTerritory != blackInvaderInGreyTerritoryBackup || whiteInvaderInGreyTerritory != whiteInvaderInGreyTerritoryBackup)
			foreach(Pawn p in pawns)
				if(p.alive)
					if(p.type == E_PieceType.Pawn)
						if(p.army == E_Army.Grey)
							if(!piecesNeedingToRecomputeMoves.Contains(p))
								piecesNeedingToRecomputeMoves.Add(p);
		
		
		// Each recomputed piece is followed by yield return null, so the work is spread over one
		// frame per piece.
		foreach(Piece piece in piecesNeedingToRecomputeMoves)
		{
			if(piece.army != E_Army.None && piece.alive && !piece.aliveButEliminated)
			{
				piece.ResetMovesRelatedVariables();
				piece.ComputeValidMoves();
				piece.CheckIfProtected();
				
				yield return null;
			}
		}
		
		
		// Pawns get their extra attack moves only after every piece's basic moves are in place.
		foreach(Pawn pawn in pawns)
		{
			if(pawn.alive)
			{
				pawn.ComputePotentialAdditionalAttackMoves();
			}
		}
		
		// The king of the army that normally moves next is tested first, then the other king. For
		// example, after White moves, Black's king is tested; if only Grey's king is in check, the
		// turn jumps to Grey.
		if(lastPlayer == E_Army.White)
		{
			if(blackKing.alive && blackKing.CheckForChess())
				chessedKing = true;
			else if(greyKing.alive && greyKing.CheckForChess())
			{
				currentPlayer = E_Army.Grey;
				chessedKing = true;
			}
		}
		else if(lastPlayer == E_Army.Grey)
		{
			if(whiteKing.alive && whiteKing.CheckForChess())
				chessedKing = true;
			else if(blackKing.alive && blackKing.CheckForChess())
			{
				currentPlayer = E_Army.Black;
				chessedKing = true;
			}
		}
		else if(lastPlayer == E_Army.Black)
		{
			if(greyKing.alive && greyKing.CheckForChess())
				chessedKing = true;
			else if(whiteKing.alive && whiteKing.CheckForChess())
			{
				currentPlayer = E_Army.White;
				chessedKing = true;
			}
		}
		
		if(chessedKing) chessSound.audio.Play();
		
		//Déplacements impossibles en raison d'un roi en échec
		foreach(King king in kings)
		{
			// Kings are pruned in two passes: the first fills invalidMoves for every king, and
			// only then does the second loop remove those moves from validMoves.
			king.FlagChessInvalidMoves();
			king.RemoveCastlingInvalidMoves();
			yield return null;
		}
		foreach(King king in kings)
			// I have to split those two foreach, because invalidMoves is used in the previous foreach
			if(king.alive)
				foreach (Move move in king.invalidMoves)
					king.validMoves.Remove(move);
		
		// Castling moves are added after the kings are pruned, and only for rooks that were on
		// this turn's recompute list.
		foreach(Rook rook in rooks)
			if(rook.army != E_Army.None && rook.alive && piecesNeedingToRecomputeMoves.Contains(rook) && !rook.aliveButEliminated)
		{
			rook.AddCastlingMove();
			yield return null;
		}
		
		// The player's moves are collected into a new list, so removing a move from a piece's own
		// list during the loop does not upset this iteration.
		List<Move> validMoves = new List<Move>();
		List<Piece> piecesToAutoFlag = new List<Piece>();
		
		foreach(Piece p in pieces)
			if(p.army == currentPlayer && p.alive && !p.aliveButEliminated)
				validMoves.AddRange(p.validMoves);
		
		// On prevoit les coups pour voir si ils mettent l'adversaire en echec, et eliminer ceux qui le font
		for(int i=0; i<validMoves.Count; ++i)
		{
			Move tmpMove = validMoves[i];
			
			// Each candidate is played as a simulation and undone below; RollbackMove removes the
			// last history entry, which is this move.
			PerformMove(tmpMove, false);
			
			// On prévoit les coups de l'adversaire. Gourmand, mais c'est
			foreach(Piece p in pieces)
				if(p.army != E_Army.None && p.army != tmpMove.piece.army)
					if(p.IsPotentiallyDangerousForKing(currentPlayer) || p.type == E_PieceType.King)
						if(p.alive && !p.aliveButEliminated)
					{
						// In the simulated position, enemy pieces marked dangerous to the current
						// king, and every enemy king, get new moves. As soon as one
						// WillBeAbleToChess, the candidate is removed and the break ends the scan
						// of pieces.
						p.ResetMovesRelatedVariables();
						p.ComputeValidMoves();
						if(p.WillBeAbleToChess())
						{
							piecesToAutoFlag.Add(tmpMove.piece);
							
							// For a simulated move, PerformMove's snapshot holds this same list
							// object, not a copy, so the removal is still there after RollbackMove
							// puts the list back.
							tmpMove.piece.validMoves.Remove(tmpMove);
							
							break;
						}
					}
			RollbackMove(tmpMove);
		}
		
		// Every live piece is written back onto its tile, restoring the tile-to-piece links after
		// all the simulations.
		foreach(Piece p in pieces)
			if(p.alive)
				if(p.tile != null)
					p.tile.SetPiece(p);
		
		
		// Pieces that lost a move here get autoFlagAsNeedingToRecomputeMoves, which makes
		// FlagPieceNeedingToRecomputeMoves list them after the next move.
		foreach(Piece p in piecesToAutoFlag)
		{
			p.autoFlagAsNeedingToRecomputeMoves = true;
		}
		
		// The attacker map is rebuilt from nothing: every tile's list is cleared, then each active
		// piece marks the tiles it attacks.
		Tile[] allTiles = (Tile[])FindObjectsOfType(typeof(Tile));
		foreach(Tile tile in allTiles) tile.piecesAbleToAttackHere.Clear();
		
		foreach(Piece p in pieces)
		{
			if(p.alive && !p.aliveButEliminated)
			{
				p.FlagAttackableTiles();
			}
		}
		
		foreach(Piece p in pieces)
		{
			if(p.alive)
			{
				p.CheckIfProtected();
			}
		}
		
		yield break;
	}
	
	/// <summary>
	/// Does the same recomputation as ComputeValidMoves in a single call without yielding. It does
	/// not detect check, does not simulate moves for pruning and does not rebuild the attacker map,
	/// and it adds castling moves only for the current player's rooks.
	/// </summary>
	public void AIComputeValidMoves()
	{
		List<Piece> piecesNeedingToRecomputeMoves;
		if(movesHistory.Count == 0)
		{
			piecesNeedingToRecomputeMoves = FlagPieceNeedingToRecomputeMoves(null);
		}
		else
		{
			piecesNeedingToRecomputeMoves = movesHistory.Last.Value.piecesNeedingToRecomputeMoves;
		}

		// enemy pawns can move differently if one or two pieces passed on their territory
		if(blackInvaderInWhiteTerritory != blackInvaderInWhiteTerritoryBackup || greyInvaderInWhiteTerritory != greyInvaderInWhiteTerritoryBackup)
			foreach(Pawn p in pawns)
				if(p.alive)
					if(p.army == E_Army.White)
						if(!piecesNeedingToRecomputeMoves.Contains(p))
							piecesNeedingToRecomputeMoves.Add(p);
		
		if(whiteInvaderInBlackTerritory != whiteInvaderInBlackTerritoryBackup || greyInvaderInBlackTerritory != greyInvaderInBlackTerritoryBackup)
			foreach(Pawn p in pawns)
					if(p.type == E_PieceType.Pawn)
						if(p.army == E_Army.Black)
							if(!piecesNeedingToRecomputeMoves.Contains(p))
								piecesNeedingToRecomputeMoves.Add(p);
		
		if(blackInvaderInGreyTerritory != blackInvaderInGreyTerritoryBackup || whiteInvaderInGreyTerritory != whiteInvaderInGreyTerritoryBackup)
			foreach(Pawn p in pawns)
				if(p.alive)
					if(p.type == E_PieceType.Pawn)
						if(p.army == E_Army.Grey)
							if(!piecesNeedingToRecomputeMoves.Contains(p))
								piecesNeedingToRecomputeMoves.Add(p);
		
		foreach(Piece piece in piecesNeedingToRecomputeMoves)
		{
			if(piece.army != E_Army.None && piece.alive && !piece.aliveButEliminated)
			{
				piece.ResetMovesRelatedVariables();
				piece.ComputeValidMoves();
				piece.CheckIfProtected();
			}
		}
		
		foreach(Pawn pawn in pawns)
		{
			if(pawn.alive)
			{
				pawn.ComputePotentialAdditionalAttackMoves();
			}
		}
		
		//Déplacements impossibles en raison d'un roi en échec
		foreach(King king in kings)
		{
			king.FlagChessInvalidMoves();
			king.RemoveCastlingInvalidMoves();
		}
		
		foreach(King king in kings)
			// I have to split those two foreach, because invalidMoves is used in the previous foreach
			foreach (Move move in king.invalidMoves)
				king.validMoves.Remove(move);
		
		foreach(Rook rook in rooks)
			if(rook.army == currentPlayer && rook.alive && piecesNeedingToRecomputeMoves.Contains(rook) && !rook.aliveButEliminated)
		{
			rook.AddCastlingMove();
		}
	}
	
	private void CheckForIntruders()
	{
		// The old values are saved before the flags are cleared and rebuilt, so ComputeValidMoves
		// can tell which territories changed.
		blackInvaderInWhiteTerritoryBackup = blackInvaderInWhiteTerritory;
		greyInvaderInWhiteTerritoryBackup = greyInvaderInWhiteTerritory;
		blackInvaderInGreyTerritoryBackup = blackInvaderInGreyTerritory;
		whiteInvaderInGreyTerritoryBackup = whiteInvaderInGreyTerritory;
		greyInvaderInBlackTerritoryBackup = greyInvaderInBlackTerritory;
		whiteInvaderInBlackTerritoryBackup = whiteInvaderInBlackTerritory;
		
		greyInvaderInBlackTerritory = blackInvaderInGreyTerritory = blackInvaderInWhiteTerritory = whiteInvaderInGreyTerritory = greyInvaderInWhiteTerritory = whiteInvaderInBlackTerritory = false;
		
		
		foreach(Piece piece in pieces)
		{
			if(piece.army != E_Army.None && piece.alive && !piece.aliveButEliminated)
			{
				// A piece is an invader when its army differs from its tile's army.
				if(piece.army != piece.tile.army)
				{
					if(piece.tile.army == E_Army.White)
					{
						if(piece.army == E_Army.Black)
							blackInvaderInWhiteTerritory = true;
						else
							greyInvaderInWhiteTerritory = true;
					}
					else if(piece.tile.army == E_Army.Black)
					{
						if(piece.army == E_Army.White)
							whiteInvaderInBlackTerritory = true;
						else
							greyInvaderInBlackTerritory = true;
					}
					else
					{
						// This branch covers any tile army other than White or Black: a White
						// piece there sets whiteInvaderInGreyTerritory, and any other army sets
						// blackInvaderInGreyTerritory.
						if(piece.army == E_Army.White)
							whiteInvaderInGreyTerritory = true;
						else
							blackInvaderInGreyTerritory = true;
					}
				}
			}
		}
	}
	
	public void TileClicked(Tile tile)
	{
		// The first click picks one of the current player's pieces. Later clicks deselect when the
		// selected piece is clicked, or switch to another own piece. Every change goes through
		// SetCurrentlySelectedPiece, which does nothing while inputs are off.
		if(allowGameInputs && !currentlySelectedPiece && tile.piece && tile.piece.army == currentPlayer)
		{
			SetCurrentlySelectedPiece(tile.piece);
		}
		else if(currentlySelectedPiece)
		{
			if(tile.piece == currentlySelectedPiece)
				SetCurrentlySelectedPiece(null);
			else if(tile.piece && tile.piece.army == currentPlayer)
			{
				// An own piece that the selected piece can legally move onto keeps the selection,
				// so TileReleased can play that move.
				if(!currentlySelectedPiece.IsValidMove(tile))
					SetCurrentlySelectedPiece(tile.piece);
			}
		}
	}
	
	public void TileReleased(Tile tile)
	{
		// With confirmation on, releasing only opens the confirmation menu and freezes inputs; the
		// move is not played here.
		if(allowGameInputs)
			if(currentlySelectedPiece && currentlySelectedPiece.IsValidMove(tile))
				if(needMoveConfirmation)
				{
					isMoveConfirmationMenu = true;
					allowGameInputs = false;
				}
				else
					PerformMove(currentlySelectedPiece.GetMove(tile), true);
	}
	
	private bool CheckForValidMoves()
	{
		// True as soon as any live piece of the current player reports a valid move.
		foreach(Piece p in pieces)
			if(p.army == currentPlayer && p.alive)
				if(p.HasSomeValidMoves())
					return true;
		
		return false;
	}
	
	/// <summary>
	/// Applies a move to tiles and pieces, records which pieces must recompute, snapshots every
	/// piece's move state into the Move and appends the Move to movesHistory. With isRealMove true
	/// it also clears the selection, starts the animations, parks any captured piece and starts the
	/// next turn.
	/// </summary>
	public void PerformMove(Move move, bool isRealMove)
	{
		move.piece.tile = move.endTile; // al thought i could use move.startTile.piece instead of move.piece
		move.startTile.SetPiece(null);
		move.endTile.SetPiece(move.piece);
		
		if(move.killedPiece)
		{
			// En passant captures a piece that is not on endTile, so that piece's tile is cleared
			// and kept for RollbackMove.
			if(move.isEnPassant)
			{
				move.killedPiece.tile.SetPiece(null);
				move.enPassantKilledPieceTile = move.killedPiece.tile;
			}
			
			move.killedPiece.tile = null;
			move.killedPiece.alive = false;
			
			// Capturing a king marks the move with didCheckMate.
			if(move.killedPiece.type == E_PieceType.King)
				move.didCheckMate = true;
		}
		if(move.castledWith)
		{
			// for weird reasons, there can be a weird case I cannot fix otherwise
			if(move.otherPieceStartTile.piece == move.castledWith)
				move.otherPieceStartTile.SetPiece(null);
			
			move.castledWith.tile = move.otherPieceEndTile;
			move.castledWith.tile.SetPiece(move.castledWith);
			
			move.castledWith.AdditionalMoveActions(move, isRealMove);
			
			// When a king castles with a rook other than its rook2, rook2 moves onto the king's
			// start tile, and its previous tile is kept in rook2StartTile so the move can be
			// undone; the next branch covers the case where a rook moves with a king as its
			// partner.
			if(move.piece.type == E_PieceType.King && move.castledWith != (move.piece as King).rook2)
			{
				move.rook2StartTile = (move.piece as King).rook2.tile;
				(move.piece as King).rook2.tile.SetPiece(null);
				(move.piece as King).rook2.tile = move.startTile;
				(move.piece as King).rook2.tile.SetPiece((move.piece as King).rook2);
			}
			else if(move.castledWith.type == E_PieceType.King && move.piece != (move.castledWith as King).rook2)
			{
				move.rook2StartTile = (move.castledWith as King).rook2.tile;
				(move.castledWith as King).rook2.tile.SetPiece(null);
				(move.castledWith as King).rook2.tile = move.otherPieceStartTile;
				(move.castledWith as King).rook2.tile.SetPiece((move.castledWith as King).rook2);
			}
		}
		
		// The mover's own extra actions run after all tiles are updated.
		move.piece.AdditionalMoveActions(move, isRealMove);
		
		// The next ComputeValidMoves uses this list to limit its work.
		move.piecesNeedingToRecomputeMoves = FlagPieceNeedingToRecomputeMoves(move);
			
		// Backup for backward-compability
		move.piecesStateBackup = new List<PieceStateBackup>();
		foreach(Piece p in pieces)
		{
			PieceStateBackup temp = new PieceStateBackup();
			
			temp.piece = p;
			// Real moves copy these lists, so later recomputation cannot change the snapshot.
			// Simulated moves keep the live lists, which lets pruning in ComputeValidMoves survive
			// the rollback.
			temp.moves = isRealMove ? new List<Move>(temp.piece.validMoves) : temp.piece.validMoves;
			temp.potentialAttackMoves = isRealMove ? new List<Move>(temp.piece.potentialAttackMoves) : temp.piece.potentialAttackMoves;
			temp.piecesToWatch = new List<Piece>();
			foreach(Piece watchedPiece in temp.piece.piecesToWatch)
				temp.piecesToWatch.Add(watchedPiece);
			// protectedPieces and threatenedPieces are stored by reference in both cases.
			temp.protectedPieces = temp.piece.protectedPieces;
			temp.threatenedPieces = temp.piece.threatenedPieces;
			temp.autoFlagAsNeedingToRecomputeMoves = temp.piece.autoFlagAsNeedingToRecomputeMoves;
			temp.potentiallyDangerousForWhiteKing = temp.piece.potentiallyDangerousForWhiteKing;
			temp.potentiallyDangerousForBlackKing = temp.piece.potentiallyDangerousForBlackKing;
			temp.potentiallyDangerousForGreyKing = temp.piece.potentiallyDangerousForGreyKing;
			temp.aliveButEliminated = temp.piece.aliveButEliminated;
			
			if(p.type == E_PieceType.Pawn)
			{
				temp.enPassantMoves = new List<Move>();
				foreach(Move m in (p as Pawn).enPassantMoves) temp.enPassantMoves.Add(m);
			}

			move.piecesStateBackup.Add(temp);
		}
		
		movesHistory.AddLast(move);
		
		if(isRealMove)
		{
			Debug.Log(string.Format("Performing move {0}-{1} from {2} to {3} and eventually kill {4}.", movesHistory.Last.Value.piece.name, movesHistory.Last.Value.piece.army, movesHistory.Last.Value.startTile.name, movesHistory.Last.Value.endTile.name, movesHistory.Last.Value.killedPiece));
			// Boolean, that at first defines that the turn comes to its end, has to be set on all visual effect causing actions
			SetCurrentlySelectedPiece(null);
			SetCurrentlySelectedEnemyPiece(null, false);
			move.isRealMove = true;
			// The animation runs between tile positions; EndTurn later calls ReachDestination on
			// the same pieces.
			move.piece.SetAnimationPath(move.startTile.myTransform.position, move.endTile.myTransform.position);
			
			if(move.castledWith)
			{
				move.castledWith.SetAnimationPath(move.otherPieceStartTile.myTransform.position, move.otherPieceEndTile.myTransform.position);
				
				if(move.piece.type == E_PieceType.King && move.castledWith != (move.piece as King).rook2)
				{
					(move.piece as King).rook2.SetAnimationPath(move.rook2StartTile.myTransform.position, move.startTile.myTransform.position);
				}
				else if(move.castledWith.type == E_PieceType.King && move.piece != (move.castledWith as King).rook2)
				{
					(move.castledWith as King).rook2.SetAnimationPath(move.rook2StartTile.myTransform.position, move.otherPieceStartTile.myTransform.position);
				}
			}
			
			if(move.killedPiece)
			{
				// The capture is credited to currentPlayer, the army making the move, and the
				// piece moves to layer 2, which RollbackMove sets back to 0.
				PlaceKilledPieceOffBoard(move.killedPiece, currentPlayer); //la c'est de TND
				move.killedPiece.gameObject.layer = 2;
			}
			
			// Pawns of the army that just moved lose their pending en passant moves.
			foreach(Piece p in pieces)
				if(p.army == move.piece.army && p.type == E_PieceType.Pawn)
					(p as Pawn).enPassantMoves.Clear();
			
			// A promoting move skips this turn trigger.
			if(!move.didPromoteAPawn)
				Instantiate(Resources.Load("Prefabs/LoadingCubePara"));
			
			// Make movesHistory list smaller
			if(movesHistory.Count > 12)
				movesHistory.RemoveFirst();
		}
	}
	
	public void PendingPerformMove(Move move)
	{
		// Defers the move to the next Update that has inputs allowed.
		pendingMove = move;
		isPendingMove = true;
	}
	
	/// <summary>
	/// Reverses a move applied by PerformMove and removes the last history entry, so the move
	/// passed in must be the most recent one. Pieces are put back in this order: promotion, mover,
	/// captured piece, castling pieces, eliminated army, then the saved move state.
	/// </summary>
	public void RollbackMove(Move move)
	{
		// For an undone promotion, the stored pawn is revived and shown, the promoted piece is
		// destroyed, and pieces is searched again so the array lists the pawn instead.
		if(move.didPromoteAPawn)
		{
			move.PromotedPawnBackup.alive = true;
			move.PromotedPawnBackup.renderer.enabled = true;
			move.PromotedPawnBackup.gameObject.layer = 0;
			move.endTile.piece.alive = false;
			move.endTile.piece.Destroy();
			move.piece = move.PromotedPawnBackup;
			move.endTile.SetPiece(move.piece);
			
			pieces = (Piece[])FindObjectsOfType(typeof(Piece));
		}
		
		// Extra actions are reversed before the mover returns to its start tile.
		move.piece.CancelAdditionalMoveActions(move);
		
		move.piece.tile = move.startTile;
		move.piece.tile.SetPiece(move.piece);
		
		if(move.isEnPassant)
		{
			// For en passant, the captured pawn returns to its own tile and endTile is emptied;
			// the mover is flagged to recompute its moves.
			move.enPassantKilledPieceTile.SetPiece(move.killedPiece);
			move.endTile.SetPiece(null);
			move.piece.autoFlagAsNeedingToRecomputeMoves = true;
		}
		else
		{
			// Without en passant, endTile gets back the captured piece, or null when nothing was
			// captured.
			move.endTile.SetPiece(move.killedPiece);
		}
			
		
		if(move.isRealMove)
		{
			// Real moves snap the piece to its tile and give it a zero-length animation path.
			move.piece.myTransform.position = move.piece.tile.myTransform.position;
			move.piece.SetAnimationPath(move.piece.myTransform.position, move.piece.myTransform.position);
		}
		
		if(move.killedPiece)
		{
			
			if(move.isEnPassant)
			{
				move.killedPiece.tile = move.enPassantKilledPieceTile;
			}
			else
			{
				move.killedPiece.tile = move.endTile;
			}
			
			// A captured piece that belongs to an eliminated army stays dead.
			if(!move.killedPiece.aliveButEliminated)
				move.killedPiece.alive = true;
			
			if(move.isRealMove)
			{
				// decrementing nbPiecesKilled (only used for graphical purposes)
				if(move.piece.army == E_Army.White)
					nbPiecesKilledByWhite--;
				else if(move.piece.army == E_Army.Grey)
					nbPiecesKilledByGrey--;
				else
					nbPiecesKilledByBlack--;
				
				move.killedPiece.gameObject.layer = 0;
				move.killedPiece.myTransform.position = move.killedPiece.tile.myTransform.position;
				move.killedPiece.SetAnimationPath(move.killedPiece.myTransform.position, move.killedPiece.myTransform.position);
			}
		}
		
		if(move.castledWith)
		{
			// rook2 goes back before the castling partner does, mirroring the order in
			// PerformMove.
			if(move.piece.type == E_PieceType.King && move.castledWith != (move.piece as King).rook2)
			{
				(move.piece as King).rook2.tile = move.rook2StartTile;
				(move.piece as King).rook2.tile.SetPiece((move.piece as King).rook2);
			}
			else if(move.castledWith.type == E_PieceType.King && move.piece != (move.castledWith as King).rook2)
			{
				(move.castledWith as King).rook2.tile = move.rook2StartTile;
				(move.castledWith as King).rook2.tile.SetPiece((move.castledWith as King).rook2);
			}
			
			move.castledWith.CancelAdditionalMoveActions(move);
			// The partner's current tile is cleared only when it is not the start tile, which the
			// mover has just taken back.
			if(move.castledWith.tile != move.startTile)
				move.castledWith.tile.SetPiece(null);
			move.castledWith.tile = move.otherPieceStartTile;
			move.castledWith.tile.SetPiece(move.castledWith);
			
			if(move.isRealMove)
			{
				move.castledWith.myTransform.position = move.castledWith.tile.myTransform.position;
				move.castledWith.SetAnimationPath(move.castledWith.myTransform.position, move.castledWith.myTransform.position);
			
				if(move.piece.type == E_PieceType.King && move.castledWith != (move.piece as King).rook2)
				{
					(move.piece as King).rook2.myTransform.position = (move.piece as King).rook2.tile.myTransform.position;
					(move.piece as King).rook2.SetAnimationPath((move.piece as King).rook2.myTransform.position, (move.piece as King).rook2.myTransform.position);
				}
				else if(move.castledWith.type == E_PieceType.King && move.piece != (move.castledWith as King).rook2)
				{
					(move.castledWith as King).rook2.myTransform.position = (move.castledWith as King).rook2.tile.myTransform.position;
					(move.castledWith as King).rook2.SetAnimationPath((move.castledWith as King).rook2.myTransform.position, (move.castledWith as King).rook2.myTransform.position);
				}
			}
		}
		
		if(move.eliminatedAnArmy)
		{
			// Every piece in the backup list is revived: kings return to their saved tile, and the
			// other pieces lose aliveButEliminated.
			foreach(Piece p in eliminatedArmyPiecesBackup)
			{
				p.alive = true;
				p.gameObject.layer = 0;
				
				if(p.type == E_PieceType.King)
				{
					p.tile.SetPiece(p);
					
					if(move.isRealMove)
					{
						p.myTransform.position = p.tile.myTransform.position;
						p.SetAnimationPath(p.myTransform.position, p.myTransform.position);
					}
				}
				else
				{
					p.aliveButEliminated = false;
				}
			}
			
			eliminatedArmy = E_Army.None;
		}
		
		// Restore to older move state
		foreach(PieceStateBackup pieceStateBackup in move.piecesStateBackup)
		{
			// Saved state is restored only for pieces that still exist and are alive.
			if(pieceStateBackup.piece && pieceStateBackup.piece.alive)
			{
				pieceStateBackup.piece.validMoves = pieceStateBackup.moves;
				pieceStateBackup.piece.potentialAttackMoves = pieceStateBackup.potentialAttackMoves;
				pieceStateBackup.piece.threatenedPieces = pieceStateBackup.threatenedPieces;
				pieceStateBackup.piece.protectedPieces = pieceStateBackup.protectedPieces;
				pieceStateBackup.piece.piecesToWatch = pieceStateBackup.piecesToWatch;
				pieceStateBackup.piece.autoFlagAsNeedingToRecomputeMoves = pieceStateBackup.autoFlagAsNeedingToRecomputeMoves;
				pieceStateBackup.piece.potentiallyDangerousForWhiteKing = pieceStateBackup.potentiallyDangerousForWhiteKing;
				pieceStateBackup.piece.potentiallyDangerousForBlackKing = pieceStateBackup.potentiallyDangerousForBlackKing;
				pieceStateBackup.piece.potentiallyDangerousForGreyKing = pieceStateBackup.potentiallyDangerousForGreyKing;
				pieceStateBackup.piece.aliveButEliminated = pieceStateBackup.aliveButEliminated;
				
				if(pieceStateBackup.piece.type == E_PieceType.Pawn)
				{
					(pieceStateBackup.piece as Pawn).enPassantMoves = pieceStateBackup.enPassantMoves;
				}
			}
		}
		
		// The backup references are cleared after use, and the move is marked as no longer real
		// before it leaves the history.
		for(int i=0; i<move.piecesStateBackup.Count; i++)
		{
			PieceStateBackup t = move.piecesStateBackup[i];
			t.moves = null;
			t.potentialAttackMoves = null;
			t.piecesToWatch = null;
			t.enPassantMoves = null;
		}
		move.piecesStateBackup = null;
		
		move.isRealMove = false;
		
		movesHistory.RemoveLast();
	}
	
	/// <summary>
	/// Changes the textures of shared material assets, so every object using them changes too. For
	/// example, skin 3 loads "Textures/Skins/SkinP3" for the pieces and "Textures/Skins/Skin3" for
	/// the floor.
	/// </summary>
	public void ChangeSkin(int skin)
	{
		Material materialJaune = Resources.Load("Materials/PionJaune") as Material;
		Material materialNoir = Resources.Load("Materials/PionNoir") as Material;
		Material materialRouge = Resources.Load("Materials/PionRouge") as Material;
		Material materialPieces = Resources.Load("Materials/Pieces") as Material;
		
		Texture textureP = Resources.Load("Textures/Skins/SkinP"+skin) as Texture;
		materialJaune.mainTexture = textureP;
		materialNoir.mainTexture = textureP;
		materialRouge.mainTexture = textureP;
		materialPieces.mainTexture = textureP;
		
		// Each piece's own material instance is also given the new texture.
		foreach(Piece p in pieces)
			p.renderer.material.mainTexture = textureP;

		Material materialSol = Resources.Load("Materials/Cases") as Material;
		Texture textureSol = Resources.Load("Textures/Skins/Skin"+skin) as Texture;
		materialSol.mainTexture = textureSol;
	}
	
	private void HideTiles()
	{
		foreach(KeyValuePair<string, Tile> dicTile in tiles)
		{
			dicTile.Value.renderer.enabled = false;
		}
	}
	
	public void SetCorrectTilesTexture()
	{
		foreach(KeyValuePair<string, Tile> dicTile in tiles)
		{
			dicTile.Value.setCorrectTexture();
		}
	}
	
	private void HidePiecesSecondMaterial()
	{
		// Keeps only the first material, dropping any selection, check or last-move highlight.
		foreach(Piece p in pieces)
			if(p.renderer.materials.Length > 1)
				p.renderer.materials = new Material[] { p.renderer.materials[0] };
	}
	
	private void ShowAttackablePieces()
	{	
		if(currentlySelectedPiece)
		{
			currentlySelectedPiece.ShowAttackablePieces();
		}
		if(currentlySelectedEnemyPiece)
		{
			currentlySelectedEnemyPiece.ShowAttackablePieces();
		}
	}
	
	private void ResetShowAttackablePieces()
	{
		// Puts each live piece back at its tile's height and keeps its x and z, undoing any
		// vertical offset.
		foreach(Piece p in pieces)
		{
			if(p.army != E_Army.None && p.alive)
			{
				p.myTransform.position = new Vector3(p.myTransform.position.x, p.tile.myTransform.position.y, p.myTransform.position.z);
			}
		}
	}
	
	/// <summary>
	/// Called when the current player has no legal move while a king is in check. In FirstBlood the
	/// game ends at once with lastPlayer as winner. In LastManStanding the first such army is
	/// eliminated and the game goes on, and the second one ends the game.
	/// </summary>
	public void Chessmate()
	{
		Debug.Log(currentPlayer +" has been PWNED!!!");
		
		// Mode classique
		if(gameMode == E_GameMode.FirstBlood)
		{
			Debug.Log(lastPlayer+" won the game");
			
			gameOver = true;
			winner = lastPlayer;
			
			EliminatePlayer(currentPlayer);
		}
		// Mode dernier vivant
		else if(gameMode == E_GameMode.LastManStanding)
		{	
			// any more player to eliminate ?
			if(eliminatedArmy != E_Army.None)
			{
				if(playerGaveUp)
				{
					// When the player gave up, the winner is the army that is neither the current
					// nor the already eliminated one: White current with Black eliminated gives
					// Grey.
					if((currentPlayer == E_Army.White && eliminatedArmy == E_Army.Black) || (currentPlayer == E_Army.Black && eliminatedArmy == E_Army.White))
						winner = E_Army.Grey;
					else if((currentPlayer == E_Army.White && eliminatedArmy == E_Army.Grey) || (currentPlayer == E_Army.Grey && eliminatedArmy == E_Army.White))
						winner = E_Army.Black;
					else
						winner = E_Army.White;
				}
				else
					winner = lastPlayer;
				
				Debug.Log(winner+" won the game");
				
				gameOver = true;
				
				EliminatePlayer(currentPlayer);
			}
			// still two opponents in the game
			else
			{
				Debug.Log(currentPlayer+" is eliminated");
			
				// The first elimination shows the checkmate popup and blocks inputs; EndTurn
				// enables them again at its end unless the game is over.
				isPopupCheckmate = true;
				allowGameInputs = false;
				
				EliminatePlayer(currentPlayer);
			}
		}
	}
	
	private void Pat()
	{
		// Ends the game with no legal move and no check; winner stays None.
		Debug.Log("PAT, there is no winner, only a bunch of losers!!");

		gameOver = true;
		
		allowGameInputs = false;
	}
	
	/// <summary>
	/// Takes a whole army out of play and asks Update for a new turn through pendingEndTurn.
	/// </summary>
	private void EliminatePlayer(E_Army player)
	{
		eliminatedArmy = player;
		justEliminatedAnArmy = true;
		pendingEndTurn = true;
		
		foreach(Piece p in pieces)
		{
			if(p.army == eliminatedArmy && p.alive)
			{
				if(p.type == E_PieceType.King)
				{
					//pb si le roi gris ne peut pas bouger du tout
					p.tile.SetPiece(null);
					// The king leaves the board and is parked off the board as lastPlayer's
					// capture. The other pieces stay on their tiles, flagged aliveButEliminated.
					PlaceKilledPieceOffBoard(p, lastPlayer);
				}
				else
				{
					p.aliveButEliminated = true;
				}
				
				// Every piece is marked dead, moved to layer 2, cleared of moves and stored so
				// RollbackMove can revive it.
				p.alive = false;
				p.gameObject.layer = 2;
				
				p.validMoves.Clear();
				p.potentialAttackMoves.Clear();
				
				eliminatedArmyPiecesBackup.Add(p);
			}
		}
		
		// Hackiiii
		if(movesHistory.Count > 0)
			movesHistory.Last.Value.eliminatedAnArmy = true;
	}
	
	public void InitLoc()
	{
		string language;
		
		// French system language loads "loc/locFr"; any other language loads "loc/locEng".
		if(Application.systemLanguage == SystemLanguage.French)
			language = "Fr";
		else
			language = "Eng";
		
		TextAsset locFile = Resources.Load("loc/loc"+language) as TextAsset;
		// Splits the file on '\n' into one string per line; entries 25 to 42 go to the options
		// menu, so the file needs at least 43 lines.
		loc = locFile.text.Split('\n');
		
		optionsMenu.whiteArmyName = new string[]{loc[25], loc[26], loc[27], loc[28]};
		optionsMenu.blackArmyName = new string[]{loc[29], loc[30], loc[31], loc[32]};
		optionsMenu.greyArmyName = new string[]{loc[33], loc[34], loc[35], loc[36]};
		optionsMenu.skinStrings = new string[]{loc[37], loc[38], loc[39], loc[40]};
		optionsMenu.toolbarsStrings = new string[]{loc[41], loc[42]};
		
		// The check sound is chosen with the same language suffix.
		chessSound.audio.clip = Resources.Load("Sounds/echec"+language) as AudioClip;
	}
	
	/// <summary>
	/// Parks a captured piece in the killer's area beside the board, on a grid seven slots wide,
	/// and removes its highlight.
	/// </summary>
	public void PlaceKilledPieceOffBoard(Piece killedPiece, E_Army killerArmy)
	{
		Vector3 toTransform;
		
		if(killerArmy == E_Army.White)
		{
			nbPiecesKilledByWhite++;
			
			Vector3 columnWidth = (GetTile("g2").myTransform.position - GetTile("g4").myTransform.position);
			Vector3 firstTile = GetTile("g2").myTransform.position + columnWidth*3;
			Vector3 rowWidth = (GetTile("i2").myTransform.position - GetTile("g2").myTransform.position)/2;
			
			// The slot comes from the updated count: the first capture (count 1, index 0) lands on
			// firstTile, and the eighth (index 7) lands one columnWidth further at the start of
			// the next row.
			toTransform = firstTile + ((nbPiecesKilledByWhite-1) % 7) * rowWidth + ((nbPiecesKilledByWhite-1) / 7) * columnWidth;
			
			killedPiece.myTransform.eulerAngles = new Vector3(killedPiece.myTransform.eulerAngles.x, 90, killedPiece.myTransform.eulerAngles.z);
		}
		else if(killerArmy == E_Army.Black)
		{
			nbPiecesKilledByBlack++;
			
			Vector3 columnWidth = (GetTile("r19").myTransform.position - GetTile("q18").myTransform.position);
			Vector3 firstTile = GetTile("r19").myTransform.position + columnWidth*3;
			Vector3 rowWidth = (GetTile("q22").myTransform.position - GetTile("r19").myTransform.position)/2;
			
			toTransform = firstTile + ((nbPiecesKilledByBlack-1) % 7) * rowWidth + ((nbPiecesKilledByBlack-1) / 7) * columnWidth;
			
			killedPiece.myTransform.eulerAngles = new Vector3(killedPiece.myTransform.eulerAngles.x, 330, killedPiece.myTransform.eulerAngles.z);
		}
		else
		{
			nbPiecesKilledByGrey++;
			
			Vector3 columnWidth = (GetTile("d27").myTransform.position - GetTile("e26").myTransform.position);
			Vector3 firstTile = GetTile("d27").myTransform.position + columnWidth*3;
			Vector3 rowWidth = (GetTile("c24").myTransform.position - GetTile("d27").myTransform.position)/2;
			
			toTransform = firstTile + ((nbPiecesKilledByGrey-1) % 7) * rowWidth + ((nbPiecesKilledByGrey-1) / 7) * columnWidth;
			
			killedPiece.myTransform.eulerAngles = new Vector3(killedPiece.myTransform.eulerAngles.x, 210, killedPiece.myTransform.eulerAngles.z);
		}
		// useless, but safer than rendering properly the second material and then having shadows
		toTransform.y -= 1.3f;
		// The piece is animated from its current position, and EndTurn calls ReachDestination on
		// it.
		killedPiece.SetAnimationPath(killedPiece.myTransform.position, toTransform);
		
		killedPiece.renderer.materials = new Material[] { killedPiece.renderer.material };
		
	}
	
	// Dictionnary is the safest method
	public Tile GetTile(string tileName)
	{
		// A name that is not in the dictionary, such as "a1", returns null.
		Tile currTile;
		
		if (tiles.TryGetValue(tileName, out currTile))
		{
			return currTile;
		}
		else
		{
			return null;
		}
	}
	
	public bool IsCurrentPlayerAI()
	{
		// True when the current army's slot holds an AI player.
		if(aiPlayers[(int)currentPlayer] != null)
			return true;
		else
			return false;
	}
	
	public void CancelLastMove()
	{
		// Does nothing with an empty history. Otherwise it undoes the last move, puts the
		// highlights and arrows on the moves that are now last and starts a new turn.
		if(movesHistory.Count > 0)
		{
			((Marker)GameObject.Find(currentPlayer+"Marker").GetComponent("Marker")).StopBlinking();
			movesHistory.Last.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Value.piece.renderer.material };
			
			RollbackMove(movesHistory.Last.Value);
			
			if(movesHistory.Count > 0)
			{
				movesHistory.Last.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Value.piece.renderer.material, lastMovedPieceMaterial };
				// currentPlayer becomes the army that made the move now on top, so EndTurn's
				// rotation gives the turn to the army that comes next.
				currentPlayer = movesHistory.Last.Value.piece.army;
				lastMoveIndicator.SetNewPath(movesHistory.Last.Value.startTile.myTransform.position+new Vector3(0, 0.5f, 0), movesHistory.Last.Value.endTile.myTransform.position+new Vector3(0, 0.5f, 0));
				if(movesHistory.Count > 1)
				{
					movesHistory.Last.Previous.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Previous.Value.piece.renderer.material, lastMovedPieceMaterial };
					previousToLastMoveIndicator.SetNewPath(movesHistory.Last.Previous.Value.startTile.myTransform.position+new Vector3(0, 0.5f, 0), movesHistory.Last.Previous.Value.endTile.myTransform.position+new Vector3(0, 0.5f, 0));
				}
				else
					previousToLastMoveIndicator.Disable();
			}
			else
			{
				// With no history left, currentPlayer goes back to Grey, as in Start, so the next
				// EndTurn starts over from White.
				currentPlayer = E_Army.Grey;
				lastMoveIndicator.Disable();
			}
			
			// This makes EndTurn undo again instead of letting an AI army play, so one undo in an
			// AI game goes back to a human turn.
			cancellingLastTurn = true;
			
			Instantiate(Resources.Load("Prefabs/LoadingCubePara"));
		}
	}
	
	public IEnumerator EndTurn()
	{
		// On the first turn all three timers are zeroed, and the animation below is skipped.
		if(firstMovesComputing)
		{
			for(int i = 0 ; i < 3 ; i++)
				timers[i] = 0;
		}
		
		chessedKing = false;
		
		// Every king's check flag is cleared; ComputeValidMoves sets it again.
		whiteKing.SetIsChess(false);
		greyKing.SetIsChess(false);
		blackKing.SetIsChess(false);
		
		((Marker)GameObject.Find(currentPlayer+"Marker").GetComponent("Marker")).StopBlinking();
		
		HideTiles();
		lastMoveIndicator.Display(false);
		previousToLastMoveIndicator.Display(false);
		
		HidePiecesSecondMaterial();
		
		ResetShowAttackablePieces();
		
		currentlySelectedPiece = null;
		
		// Move animation for the last played piece
		if(!firstMovesComputing)
		{
			// For the length of animationDuration, animationStartTime holds the start of the move
			// animation, and it goes back to 0 when the wait is over.
			animationStartTime = Time.time;
			startMoveSound.audio.Play();
			
			yield return new WaitForSeconds(animationDuration);

			endMoveSound.audio.Play();
			animationStartTime = 0;
			
			if(movesHistory.Count > 0)
			{
				// Each animated piece of the last move is finished: the mover, the captured piece,
				// and the castling partner with rook2.
				movesHistory.Last.Value.piece.ReachDestination();
				
				if(movesHistory.Last.Value.killedPiece)
				{
					movesHistory.Last.Value.killedPiece.ReachDestination();
				}
				
				if(movesHistory.Last.Value.castledWith)
				{
					movesHistory.Last.Value.castledWith.ReachDestination();
					
					if(movesHistory.Last.Value.piece.type == E_PieceType.King && movesHistory.Last.Value.castledWith != (movesHistory.Last.Value.piece as King).rook2)
					{
						(movesHistory.Last.Value.piece as King).rook2.ReachDestination();
					}
					else if(movesHistory.Last.Value.castledWith.type == E_PieceType.King && movesHistory.Last.Value.piece != (movesHistory.Last.Value.castledWith as King).rook2)
					{
						(movesHistory.Last.Value.castledWith as King).rook2.ReachDestination();
					}
				}
			}
		}
		
		
		if(justEliminatedAnArmy)
		{
			// After an elimination the turn goes back to lastPlayer. If the player gave up, it
			// moves to the next army, skipping the eliminated one: with Black eliminated, giving
			// up from White skips Black and goes to Grey.
			if(!playerGaveUp)
				currentPlayer = lastPlayer;
			else
			{
				currentPlayer = (E_Army)(((int)currentPlayer + 1) % 3);
					
				if( currentPlayer == eliminatedArmy )
					currentPlayer = (E_Army)(((int)currentPlayer + 1) % 3);
				
				playerGaveUp = false;
			}
			
			justEliminatedAnArmy = false;
			
			// The eliminated army's king finishes its move off the board.
			if(eliminatedArmy == E_Army.White)
				whiteKing.ReachDestination();
			else if(eliminatedArmy == E_Army.Black)
				blackKing.ReachDestination();
			else if(eliminatedArmy == E_Army.Grey)
				greyKing.ReachDestination();
			
			chessingPlayer = E_Army.None;
			
		}
		else if(chessingPlayer != E_Army.None)
		{
			lastPlayer = currentPlayer;
			currentPlayer = chessingPlayer;
			chessingPlayer = E_Army.None;
		}
		else
		{
			lastPlayer = currentPlayer;
			// Normal rotation; the eliminated army is skipped by moving one step further.
			currentPlayer = (E_Army)(((int)currentPlayer + 1) % 3);
			
			// never was used, was used for the start (for white player in an unusual situation), but solved now
			if( currentPlayer == eliminatedArmy )
				currentPlayer = (E_Army)(((int)currentPlayer + 1) % 3);
		}
		
		
		// Invader flags must be refreshed before ComputeValidMoves compares them with their
		// backups.
		CheckForIntruders();
		
		
		// Checking for Chess/Checkmate
		yield return StartCoroutine(ComputeValidMoves());
		
		// No legal move left: with a king in check this calls Chessmate, otherwise Pat.
		if(!CheckForValidMoves())
		{
			if(chessedKing)
			{
				Chessmate();
			}
			else
			{
				Pat();
			}
		}
		
		// After an elimination in this turn, the AI and the indicators are skipped, and
		// pendingEndTurn starts another turn.
		if(!justEliminatedAnArmy)
		{
			if(aiPlayers[(int)currentPlayer])
			{
				// Allow to cancel last played move in AI Mode before AI starts thinking
				if(!cancellingLastTurn)
				{
					HideTiles();//tiles on which the killer can't move
					yield return null;
					
					aiPlayers[(int)currentPlayer].Play();
				}
				else
					pendingCancelLastTurn = true;
			}
			else
			{
				// Indicators
				SetCorrectTilesTexture();
				
				// For a human turn, arrows are drawn for the last two moves. Both moved pieces get
				// the last-moved material unless they are kings in check, and the piece from three
				// moves back loses its highlight.
				lastMoveIndicator.Display(true);
				previousToLastMoveIndicator.Display(true);
				
				if(movesHistory.Count > 0)
				{
					lastMoveIndicator.SetNewPath(movesHistory.Last.Value.startTile.myTransform.position+new Vector3(0, 0.5f, 0), movesHistory.Last.Value.endTile.myTransform.position+new Vector3(0, 0.5f, 0));
					if(movesHistory.Last.Value.piece.type != E_PieceType.King || !(movesHistory.Last.Value.piece as King).isChess)
						movesHistory.Last.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Value.piece.renderer.material, lastMovedPieceMaterial };
					
					if(movesHistory.Count > 1)
					{
						previousToLastMoveIndicator.SetNewPath(movesHistory.Last.Previous.Value.startTile.myTransform.position+new Vector3(0, 0.5f, 0), movesHistory.Last.Previous.Value.endTile.myTransform.position+new Vector3(0, 0.5f, 0));
						if(movesHistory.Last.Previous.Value.piece.type != E_PieceType.King || !(movesHistory.Last.Previous.Value.piece as King).isChess)
							movesHistory.Last.Previous.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Previous.Value.piece.renderer.material, lastMovedPieceMaterial };
						
						if(movesHistory.Count > 2)
						{
							if(movesHistory.Last.Previous.Previous.Value.piece.type != E_PieceType.King || !(movesHistory.Last.Previous.Previous.Value.piece as King).isChess)
								movesHistory.Last.Previous.Previous.Value.piece.renderer.materials = new Material[] { movesHistory.Last.Previous.Previous.Value.piece.renderer.material };
						}
					}
				}
				
				((Marker)GameObject.Find(currentPlayer+"Marker").GetComponent("Marker")).StartBlinking();
			}
		}
		
		// Every Loading object is destroyed once the turn is fully computed.
		Loading[] loadings = (Loading[])FindObjectsOfType(typeof(Loading));
		foreach(Loading loading in loadings)
			Destroy(loading.gameObject);
		
		// Change camera point of view
		((OrbitCam)FindObjectOfType(typeof(OrbitCam))).currentView = currentPlayer;
		
		// Inputs come back on only when the game is not over.
		cancellingLastTurn = false;
		isLoading = false;
		if(!gameOver)
			allowGameInputs = true;
		
		if(firstMovesComputing)
		{
			// When the free version runs, its trial clock restarts when the first turn is ready.
			firstMovesComputing = false;
			if(isFreeVersion)
				freeVersionStartTime = Time.time;
		}
		
		yield break;
	}
}
