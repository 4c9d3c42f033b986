// The host's part of the engine: the MainMenu and Game scenes and the prefabs, as a Unity scene
// and the project's prefabs would hold them.
using System;
using UnityEngine;

/// <summary>
/// Register gives Player the two scene builders and the prefab factories under their names. Each
/// builder makes every object of its scene in code, and each prefab factory builds a new object
/// every time it is called.
/// </summary>
public static class Scenes
{
	// hex spacing: 1 a letter, 0.577 a row
	public const float LetterSpacing = 1f;
	public const float RowSpacing = 0.577f;

	/// <summary>
	/// The order in which BuildGame makes each army's pieces.
	/// </summary>
	static readonly E_Army[] armies = { E_Army.White, E_Army.Black, E_Army.Grey };

	public static void Register()
	{
		Player.RegisterScene("MainMenu", BuildMainMenu);
		Player.RegisterScene("Game", BuildGame);
		Player.RegisterPrefab("Prefabs/AIPlayer", () => Object("AIPlayer", typeof(AIPlayer3)));
		Player.RegisterPrefab("Prefabs/LastMoveIndicator", () => Visible(Object("LastMoveIndicator", typeof(LastMoveIndicator)), "LastMove"));
		Player.RegisterPrefab("Prefabs/LoadingCubePara", () => Visible(Object("LoadingCubePara", typeof(Loading)), "Loading"));
		// Since C# 5 a foreach variable is new on each pass, so each of the four lambdas keeps its
		// own type.
		foreach (Type type in new[] { typeof(Queen), typeof(Rook), typeof(Bishop), typeof(Knight) })
			Player.RegisterPrefab("Prefabs/PromotionReferences/" + type.Name, () =>
			{
				GameObject piece = PieceObject(type.Name, type, E_Army.White);
				// These white pieces only serve as promotion references, so they are built hidden.
				piece.renderer.enabled = false;
				return piece;
			});
	}

	/// <summary>
	/// Components are added in the order given; there is one GameObject per call.
	/// </summary>
	static GameObject Object(string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		foreach (Type type in components) go.AddComponent(type);
		return go;
	}

	static GameObject Visible(GameObject go, string material)
	{
		go.AddComponent<Renderer>().material = new Material(material);
		return go;
	}

	static GameObject Sound(string name, string clip)
	{
		GameObject go = Object(name, typeof(AudioSource));
		go.audio.clip = new AudioClip(clip);
		return go;
	}

	/// <summary>
	/// The MainCamera tag is what Camera.main searches for, so Loading and TouchManager find this
	/// camera through it.
	/// </summary>
	static GameObject MainCamera()
	{
		GameObject camera = Object("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		return camera;
	}

	static void BuildMainMenu()
	{
		MainCamera().transform.position = new Vector3(0, 1, -10);
		MainMenu menu = Object("MainMenu", typeof(MainMenu)).GetComponent<MainMenu>();
		menu.highResGuiSkin = new GUISkin { name = "HighRes" };
		menu.medResGuiSkin = new GUISkin { name = "MedRes" };
		menu.lowResGuiSkin = new GUISkin { name = "LowRes" };
		menu.titleTexture = new Texture("Title");
		menu.creditsButtonTexture = new Texture("CreditsButton");
		menu.frButtonTexture = new Texture("FrButton");
		menu.engButtonTexture = new Texture("EngButton");
		menu.bgMusicSound = Sound("Music", "Music");
		Object("OptionsMenu", typeof(OptionsMenu));
		Object("NewGameParameters", typeof(NewGameParameters));
		Object("ScrollViewUpdater", typeof(ScrollViewUpdater)).GetComponent<ScrollViewUpdater>().myScrollViewRect = new Rect(0, 0, Screen.width, Screen.height);
		Object("IABAndroidEventListener", typeof(IABAndroidEventListener));
		Visible(Object("MenuBGModel", typeof(MenuBGModel)), "Board").GetComponent<MenuBGModel>().yRotationSpeed = 10f;
	}

	/// <summary>
	/// The x offset is counted from 'a' and rows start at 1. Example: 'r', 28 gives (17, 0, 27 *
	/// 0.577 = 15.579). Letters before 'a' or rows below 1 give negative coordinates.
	/// </summary>
	public static Vector3 TilePosition(char letter, int row)
	{
		return new Vector3((letter - 'a') * LetterSpacing, 0, (row - 1) * RowSpacing);
	}

	static GameObject PieceObject(string name, Type type, E_Army army)
	{
		// Pawns take a material named Pion followed by the army's ToString, so each army's pawns
		// differ; all other pieces share Pieces.
		GameObject go = Visible(Object(name, type), type == typeof(Pawn) ? "Pion" + army : "Pieces");
		SphereCollider collider = go.AddComponent<SphereCollider>();
		collider.center = new Vector3(0, 0, 0.5f); // above the tile once the piece stands up (x 270)
		collider.radius = 0.55f;
		// type must be a Piece component; otherwise GetComponent finds nothing to set the army on.
		Piece piece = go.GetComponent<Piece>();
		piece.army = army;
		return go;
	}

	static void BuildGame()
	{
		GameObject center = new GameObject("Center");
		// The orbit target: 'j', 15 gives (9, 0, 14 * 0.577 = 8.078).
		center.transform.position = TilePosition('j', 15);

		GameObject camera = MainCamera();
		camera.transform.rotation = Quaternion.Euler(60, 0, 0);
		OrbitCam orbitCam = camera.AddComponent<OrbitCam>();
		orbitCam.target = center.transform;
		orbitCam.distance = 25f;

		// The order matches the seven material fields assigned below by index.
		string[] tileMaterials = { "ValidTile", "ValidTileSelected", "EnemyValidTile", "CurrentlySelectedTile", "AttackMoveTile", "LastMoveTile", "CurrentPlayerMovablePiecesTile" };
		// Only two tiles are built. The name gives the position: character 4 is the letter and the
		// rest is the row, so Tiler28 stands at 'r', 28.
		foreach (string name in new[] { "Tilea1", "Tiler28" })
		{
			GameObject go = Visible(Object(name, typeof(Tile)), "Cases");
			go.transform.position = TilePosition(name[4], int.Parse(name.Substring(5)));
			// The collider lets Physics.Raycast, and through it TouchManager, hit the tile.
			go.AddComponent<SphereCollider>().radius = 0.55f;
			Tile tile = go.GetComponent<Tile>();
			tile.validTileMat = new Material(tileMaterials[0]);
			tile.validTileSelectedMat = new Material(tileMaterials[1]);
			tile.enemyValidTileMat = new Material(tileMaterials[2]);
			tile.currentlySelectedTileMat = new Material(tileMaterials[3]);
			tile.attackMoveTileMat = new Material(tileMaterials[4]);
			tile.lastMoveTileMat = new Material(tileMaterials[5]);
			tile.currentPlayerMovablePiecesTileMat = new Material(tileMaterials[6]);
		}

		// Each army gets 24 pieces: one king, three rooks, three bishops, three knights, two
		// queens and twelve pawns.
		foreach (E_Army army in armies)
		{
			King king = PieceObject("King", typeof(King), army).GetComponent<King>();
			king.tag = army + "King";
			Rook[] rooks = new Rook[3];
			for (int i = 1; i <= 3; i++)
			{
				rooks[i - 1] = PieceObject("Rook" + i, typeof(Rook), army).GetComponent<Rook>();
				// Each rook points back to its king, and the king then receives the three rooks in
				// creation order.
				rooks[i - 1].king = king;
				PieceObject("Bishop" + i, typeof(Bishop), army);
				PieceObject("Knight" + i, typeof(Knight), army);
			}
			king.rook1 = rooks[0];
			king.rook2 = rooks[1];
			king.rook3 = rooks[2];
			for (int i = 1; i <= 2; i++) PieceObject("Queen" + i, typeof(Queen), army);
			for (int i = 1; i <= 12; i++) PieceObject("Pawn" + i, typeof(Pawn), army);
		}

		// The markers sit outside three sides of the board. White is at (9, 0, -2), below j1.
		// Black is at (19, 0, 14.271), beside r24. Grey is at (-2, 0, 14.271), beside a24.
		Visible(Object("WhiteMarker", typeof(Marker)), "Marker").transform.position = TilePosition('j', 1) + new Vector3(0, 0, -2);
		Visible(Object("BlackMarker", typeof(Marker)), "Marker").transform.position = TilePosition('r', 24) + new Vector3(2, 0, 1);
		Visible(Object("GreyMarker", typeof(Marker)), "Marker").transform.position = TilePosition('a', 24) + new Vector3(-2, 0, 1);

		Object("OptionsMenu", typeof(OptionsMenu));
		GameLogic logic = Object("GameLogic", typeof(GameLogic)).GetComponent<GameLogic>();
		logic.selectedPieceMaterial = new Material("SelectedPiece");
		logic.chessedKingMaterial = new Material("ChessedKing");
		logic.lastMovedPieceMaterial = new Material("LastMovedPiece");
		logic.startMoveSound = Sound("StartMoveSound", "startMove");
		logic.endMoveSound = Sound("EndMoveSound", "endMove");
		logic.chessSound = Sound("ChessSound", "chess");
		logic.freeVersionDuration = 600f;

		GameHUD hud = Object("GameHUD", typeof(GameHUD)).GetComponent<GameHUD>();
		hud.highResGuiSkin = new GUISkin { name = "HighRes" };
		hud.medResGuiSkin = new GUISkin { name = "MedRes" };
		hud.lowResGuiSkin = new GUISkin { name = "LowRes" };
		hud.queenThumbTexture = new Texture("QueenThumb");
		hud.rookThumbTexture = new Texture("RookThumb");
		hud.bishopThumbTexture = new Texture("BishopThumb");
		hud.knightThumbTexture = new Texture("KnightThumb");
		hud.gameOverTexture = new Texture("GameOver");

		Object("TouchManager", typeof(TouchManager));
		Object("IABAndroidEventListener", typeof(IABAndroidEventListener));
		Object("FPS", typeof(FPS));
	}
}
