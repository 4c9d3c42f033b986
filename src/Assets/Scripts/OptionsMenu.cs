/*
 * Draws the options panel with the immediate-mode GUI while displayOptions is set. ResizeGUI must
 * run first to lay out the rects. On each opening it reads the current settings once: from
 * GameLogic during a game, otherwise from PlayerPrefs. In a game, a change is applied to GameLogic
 * the frame it is made. A skin change is applied at once in either scene. Back writes the values
 * to PlayerPrefs and hides the panel.
 */
using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
	public bool displayOptions = false;
	
	// Set by the menus from their loc file
	public string[] whiteArmyName;
	public string[] blackArmyName;
	public string[] greyArmyName;
	public string[] skinStrings;
	public string[] toolbarsStrings;
	
	/// <summary>
	/// Index into skinStrings; Start replaces it with the saved value when there is one.
	/// </summary>
	public int skinValue = 0;
	
	// Toolbar values: 0 is on, 1 is off (toolbarsStrings)
	private int moveConfirmationValue;
	private int timersValue;
	private int movesIndicationsValue;
	private int playablePiecesValue;
	/// <summary>
	/// Cleared every frame the panel is hidden, so each opening reloads the four values.
	/// </summary>
	private bool valuesRead = false;
	
	private GameLogic gameInfo;
	private MainMenu mainMenu;
	
	private Rect boxRect;
	private Rect moveConfirmationLabelRect;
	private Rect moveConfirmationToolbarRect;
	private Rect timersLabelRect;
	private Rect timersToolbarRect;
	private Rect movesIndicationsLabelRect;
	private Rect movesIndicationsToolbarRect;
	private Rect playablePiecesLabelRect;
	private Rect playablePiecesToolbarRect;
	private Rect skinLabelRect;
	private Rect skinToolbarRect;
	private Rect backButtonRect;
	
	void Start()
	{
		// Only one of these is found in a given scene. Every branch below tests gameInfo first, so
		// mainMenu must exist whenever gameInfo is missing.
		gameInfo = (GameLogic)FindObjectOfType(typeof(GameLogic));
		mainMenu = (MainMenu)FindObjectOfType(typeof(MainMenu));
		
		if(PlayerPrefs.HasKey("skinValue"))
			skinValue = PlayerPrefs.GetInt("skinValue");
	}
	
	/// <summary>
	/// Picks the row height and width from the screen size. Example: on 800x480 only the width is
	/// over 480, so the medium case applies (64, 460). The box is then 448 tall, with left = 400 -
	/// 230 = 170 and top = 240 - 224 = 16. Screen.width / 2 is integer division, so an odd width
	/// drops half a pixel.
	/// </summary>
	public void ResizeGUI()
	{
		float rowHeight;
		float width;
		
		if(Screen.width > 480 && Screen.height > 480)
		{
			/* HIGH RESOLUTION */
			rowHeight = 84;
			width = 600;
		}
		else if(Screen.width > 480 || Screen.height > 480)
		{
			/* MEDIUM RESOLUTION */
			rowHeight = 64;
			width = 460;
		}
		else
		{
			/* LOW RESOLUTION */
			rowHeight = 42;
			width = 300;
		}
		
		// Seven rows: the title, four toggle rows, the skin label and toolbar, and the Back
		// button.
		float height = rowHeight * 7;
		float left = Screen.width / 2 - width / 2;
		float top = Screen.height / 2 - height / 2;
		
		boxRect = new Rect(left, top, width, height);
		// Each toggle row puts its label in the left half and its toolbar in the right half, 0.8
		// of a row tall. The rows start at 0.6, 1.6, 2.6 and 3.6 rows down.
		moveConfirmationLabelRect = new Rect(left + 10, top + rowHeight * 0.6f, width / 2 - 10, rowHeight * 0.8f);
		moveConfirmationToolbarRect = new Rect(left + width / 2, top + rowHeight * 0.6f, width / 2 - 10, rowHeight * 0.8f);
		timersLabelRect = new Rect(left + 10, top + rowHeight * 1.6f, width / 2 - 10, rowHeight * 0.8f);
		timersToolbarRect = new Rect(left + width / 2, top + rowHeight * 1.6f, width / 2 - 10, rowHeight * 0.8f);
		movesIndicationsLabelRect = new Rect(left + 10, top + rowHeight * 2.6f, width / 2 - 10, rowHeight * 0.8f);
		movesIndicationsToolbarRect = new Rect(left + width / 2, top + rowHeight * 2.6f, width / 2 - 10, rowHeight * 0.8f);
		playablePiecesLabelRect = new Rect(left + 10, top + rowHeight * 3.6f, width / 2 - 10, rowHeight * 0.8f);
		playablePiecesToolbarRect = new Rect(left + width / 2, top + rowHeight * 3.6f, width / 2 - 10, rowHeight * 0.8f);
		// The skin label is 0.4 of a row at 4.6, so the full-width skin toolbar starts right below
		// it at 5.0.
		skinLabelRect = new Rect(left + 10, top + rowHeight * 4.6f, width - 20, rowHeight * 0.4f);
		skinToolbarRect = new Rect(left + 10, top + rowHeight * 5.0f, width - 20, rowHeight * 0.8f);
		backButtonRect = new Rect(left + width / 4, top + rowHeight * 6.0f, width / 2, rowHeight * 0.9f);
	}
	
	void OnGUI()
	{
		if(!displayOptions)
		{
			valuesRead = false;
			return;
		}
		
		string[] loc = gameInfo ? gameInfo.loc : mainMenu.loc;
		
		if(!valuesRead)
		{
			if(gameInfo)
			{
				moveConfirmationValue = gameInfo.needMoveConfirmation ? 0 : 1;
				timersValue = gameInfo.needTimers ? 0 : 1;
				movesIndicationsValue = gameInfo.needMovesIndications ? 0 : 1;
				playablePiecesValue = gameInfo.needPlayablePiecesIndications ? 0 : 1;
			}
			else
			{
				// A missing key counts as on (0). Only these two are read here because outside a
				// game the two indication rows are not drawn.
				moveConfirmationValue = (!PlayerPrefs.HasKey("needMoveConfirmation") || PlayerPrefs.GetInt("needMoveConfirmation") == 1) ? 0 : 1;
				timersValue = (!PlayerPrefs.HasKey("needTimers") || PlayerPrefs.GetInt("needTimers") == 1) ? 0 : 1;
			}
			valuesRead = true;
		}
		
		// Texts 43 to 49 of the loc array are used, so it must hold at least 50 entries.
		GUI.Box(boxRect, loc[43]);
		
		GUI.Label(moveConfirmationLabelRect, loc[44]);
		moveConfirmationValue = GUI.Toolbar(moveConfirmationToolbarRect, moveConfirmationValue, toolbarsStrings, "toggle");
		
		GUI.Label(timersLabelRect, loc[45]);
		timersValue = GUI.Toolbar(timersToolbarRect, timersValue, toolbarsStrings, "toggle");
		
		// The indications depend on the game's difficulty
		if(gameInfo)
		{
			GUI.Label(movesIndicationsLabelRect, loc[46]);
			movesIndicationsValue = GUI.Toolbar(movesIndicationsToolbarRect, movesIndicationsValue, toolbarsStrings, "toggle");
			
			GUI.Label(playablePiecesLabelRect, loc[47]);
			playablePiecesValue = GUI.Toolbar(playablePiecesToolbarRect, playablePiecesValue, toolbarsStrings, "toggle");
			
			// GameLogic is written only when a toggle differs from it, so SetCorrectTilesTexture
			// is not called every frame.
			if(gameInfo.needMoveConfirmation != (moveConfirmationValue == 0) || gameInfo.needTimers != (timersValue == 0)
				|| gameInfo.needMovesIndications != (movesIndicationsValue == 0) || gameInfo.needPlayablePiecesIndications != (playablePiecesValue == 0))
			{
				gameInfo.needMoveConfirmation = moveConfirmationValue == 0;
				gameInfo.needTimers = timersValue == 0;
				gameInfo.needMovesIndications = movesIndicationsValue == 0;
				gameInfo.needPlayablePiecesIndications = playablePiecesValue == 0;
				// Turning the moves indications off also clears any selected enemy piece.
				if(!gameInfo.needMovesIndications)
					gameInfo.SetCurrentlySelectedEnemyPiece(null, true);
				gameInfo.SetCorrectTilesTexture();
			}
		}
		
		GUI.Label(skinLabelRect, loc[48]);
		int newSkinValue = GUI.Toolbar(skinToolbarRect, skinValue, skinStrings, "toggle");
		// The skin is applied as soon as it is picked, not on Back.
		if(newSkinValue != skinValue)
		{
			skinValue = newSkinValue;
			if(gameInfo)
				gameInfo.ChangeSkin(skinValue);
			else
				mainMenu.ChangeSkin(skinValue);
		}
		
		// Only Back saves, and a saved 1 means on, the reverse of the toolbar index. The two
		// indication values are stored per difficulty, for example under
		// needEnemiesMovesForDifficulty followed by the difficulty value, and only during a game.
		if(GUI.Button(backButtonRect, loc[49]))
		{
			PlayerPrefs.SetInt("needMoveConfirmation", moveConfirmationValue == 0 ? 1 : 0);
			PlayerPrefs.SetInt("needTimers", timersValue == 0 ? 1 : 0);
			if(gameInfo)
			{
				PlayerPrefs.SetInt("needEnemiesMovesForDifficulty" + gameInfo.difficulty, movesIndicationsValue == 0 ? 1 : 0);
				PlayerPrefs.SetInt("needPlayablePiecesForDifficulty" + gameInfo.difficulty, playablePiecesValue == 0 ? 1 : 0);
			}
			PlayerPrefs.SetInt("skinValue", skinValue);
			
			displayOptions = false;
		}
	}
}
