/* This class is used to display and manage all in-game menus */

using UnityEngine;
using System;

/// <summary>
/// Draws the in-game overlay every frame with Unity's immediate-mode GUI, and runs a single-item
/// Android in-app purchase as a small state machine kept in boolean flags. Start looks up the game
/// logic, orbit camera, options menu and billing listener, then ResizeGUI computes every Rect once
/// for one of three resolution tiers. Update polls flags on the billing listener and moves the
/// purchase from the billing-supported check to the purchase and then to the receipt, raising flags
/// that OnGUI turns into panels. OnGUI checks those flags and the state on GameLogic in a fixed
/// priority chain, so only the first matching panel is drawn each frame. Its buttons write back
/// into GameLogic, for example allowGameInputs and isIngameMenu, or leave for the main menu scene.
/// </summary>
public class GameHUD : MonoBehaviour {
	
	/* *********************** ATTRIBUTES *********************** */

	/* Free version flag (saved in the player prefs once the purchase is done or cancelled) */
	public bool isFreeVersion = false;
	/// <summary>
	/// Set by Update when the listener reports that billing is unsupported, and cleared by the
	/// panel's back button; it sits first in OnGUI's chain, so it hides every other panel.
	/// </summary>
	public bool cantMakePaymentMenu = false;
	/// <summary>
	/// Nothing in this class sets this to true; while it is true OnGUI draws only the loading box.
	/// </summary>
	public bool waitingForProduct = false;
	/// <summary>
	/// Set right after purchaseProduct; Update then waits for the listener's transactionFinished,
	/// and OnGUI shows a loading box unless descriptionMenu is set.
	/// </summary>
	public bool waitingForReceipt = false;
	/// <summary>
	/// When true, OnGUI skips the receipt, error and game panels entirely.
	/// </summary>
	public bool descriptionMenu = false;
	/// <summary>
	/// Raised when a transaction finishes with neither success nor cancel; the panel's back button
	/// clears it.
	/// </summary>
	public bool purchaseError = false;
	/// <summary>
	/// Set by the buy button right after IABAndroid.init; Update checks it before
	/// waitingForReceipt.
	/// </summary>
	public bool waitingForBillingSupportedEventFired = false;
	/// <summary>
	/// Raised when a cancel arrives outside both waiting states; the panel's button puts the free
	/// version back in memory and in PlayerPrefs.
	/// </summary>
	public bool purchaseCancelled = false;
	/* Booleens for play-store test... */
	
	private IABAndroidEventListener androidIABEventListener;
	/* Link to android listening object */

	/* Custom GUI Skin */
	public GUISkin highResGuiSkin;
	/// <summary>
	/// OnGUI picks one of the three skins with the same width and height tests as ResizeGUI, so the
	/// skin always matches the Rect tier.
	/// </summary>
	public GUISkin medResGuiSkin;
	public GUISkin lowResGuiSkin; 
	
	/* Textures */
	public Texture gameOverTexture;
	/// <summary>
	/// Drawn on the four promotion buttons.
	/// </summary>
	public Texture bishopThumbTexture;
	public Texture knightThumbTexture;
	public Texture queenThumbTexture;
	public Texture rookThumbTexture;
	
	/// <summary>
	/// Source of the game state flags, the timers and the localized strings in loc that every label
	/// here uses.
	/// </summary>
	private GameLogic gameInfo;
	/// <summary>
	/// Only used by the view button, which calls ChangeView.
	/// </summary>
	private OrbitCam orbitCam;
	
	/* Other Menus */
	private bool isQuitConfirmationMenu = false;
	/// <summary>
	/// Supplies army names indexed by skinValue, and its displayOptions flag stops this class from
	/// drawing the in-game menu.
	/// </summary>
	private OptionsMenu optionsMenu;
	
	/* Rects for GUI, resizing is done at start and on GUI change */
	/* Ingame menu */
	private Rect ingameMenuBoxRect;
	/// <summary>
	/// Five buttons stacked under the menu box title; ResizeGUI sets the start offset and the step
	/// for each tier.
	/// </summary>
	private Rect ingameMenuResumeButtonRect;
	private Rect ingameMenuCancelMoveButtonRect;
	private Rect ingameMenuConcedeButtonRect;
	private Rect ingameMenuOptionsButtonRect;
	private Rect ingameMenuQuitButtonRect;
	/* Quit confirmation menu */
	private Rect quitConfirmationBoxRect;
	/// <summary>
	/// Quit confirmation: the No button ends at the screen centre and the Yes button starts there.
	/// </summary>
	private Rect quitConfirmationLabelRect;
	private Rect quitConfirmationYesButtonRect;
	private Rect quitConfirmationNoButtonRect;
	/* Move confirmation menu */
	private Rect moveConfirmationBoxRect;
	/// <summary>
	/// Anchored to the bottom-left corner, so it depends only on the screen height.
	/// </summary>
	private Rect moveConfirmationYesButtonRect;
	private Rect moveConfirmationNoButtonRect;
	/* Promotion selection menu */
	private Rect promotionBoxRect;
	/// <summary>
	/// Two-by-two grid, with each label placed under its button.
	/// </summary>
	private Rect promotionQueenButtonRect;
	private Rect promotionQueenLabelRect;
	private Rect promotionKnightButtonRect;
	private Rect promotionKnightLabelRect;
	private Rect promotionBishopButtonRect;
	private Rect promotionBishopLabelRect;
	private Rect promotionRookButtonRect;
	private Rect promotionRookLabelRect;
	/* Popup Checkmate menu */
	private Rect checkmateBoxRect;
	/// <summary>
	/// OK button inside the checkmate popup.
	/// </summary>
	private Rect checkmateOKButtonRect;
	/* In game */
	private Rect menuButtonRect;
	/// <summary>
	/// Shown only during normal play, in the two top corners.
	/// </summary>
	private Rect viewButtonRect;
	/* Update clocks */
	private Rect clockBoxRect;
	/// <summary>
	/// The black row sits between the white and grey rows (y 10, 35 and 60 in the high tier).
	/// </summary>
	private Rect clockWhiteLabelRect;
	private Rect clockGreyLabelRect;
	private Rect clockBlackLabelRect;
	private Rect clockWhiteTimeLabelRect;
	private Rect clockGreyTimeLabelRect;
	private Rect clockBlackTimeLabelRect;
	/* Game over menu */
	private Rect gameOverBoxRect;
	/// <summary>
	/// The box covers the whole screen, with the title texture and one button on top.
	/// </summary>
	private Rect gameOverTitleRect;
	private Rect gameOverButtonRect;
	
	/* In app purchase - make sure the free version messagebox gets scaled with screen res */
	private Rect freeVersionBoxRect;
	/// <summary>
	/// Side-by-side main menu and buy buttons for the trial-over panel.
	/// </summary>
	private Rect freeVersionMainMenuButtonRect;
	private Rect freeVersionBuyButtonRect;

	/// <summary>
	/// Shared by the cannot-pay, purchase-cancelled and purchase-error panels.
	/// </summary>
	private Rect cantMakePaymentMenuBoxRect;
	private Rect cantMakePaymentMenuBackButtonRect;
	
	/// <summary>
	/// Shared by the waitingForProduct and waitingForReceipt loading boxes.
	/// </summary>
	private Rect waitingForProductMenuBoxRect;
	
	/// <summary>
	/// Computed per tier by ResizeGUI like the other panels.
	/// </summary>
	private Rect descriptionMenuBoxRect;
	private Rect descriptionMenuDescriptionLabelRect;
	private Rect descriptionMenuPriceLabelRect;
	private Rect descriptionMenuCancelButtonRect;
	private Rect descriptionMenuAcceptButtonRect;

	/* This refers to the ID of the purchase as registered on the android market in-app purchase console */
	/* This is a constant string so only one microtransaction is possible (only one item can be bought) */
	private string purchaseID = "fullversion";
	
	/* Public key of the application for android market in-app billing */
	private string publicKey = "YOUR_MARKET_PUBLIC_KEY";
	
	/* ********************** /ATTRIBUTES *********************** */
	
	/* ******************** INSTANTIATION *********************** */
	
	void Start()
	{
		// FindObjectOfType returns one active object of that type or null, and the as cast leaves
		// null if none is found.
		gameInfo = GameObject.FindObjectOfType(typeof(GameLogic)) as GameLogic;	/* Link to game info */
		orbitCam = GameObject.FindObjectOfType(typeof(OrbitCam)) as OrbitCam;	/* Link to orbit cam with view button */
		optionsMenu = GameObject.FindObjectOfType(typeof(OptionsMenu)) as OptionsMenu;	/* Link to options menu */

		// Its billing flags are read by Update every frame.
		androidIABEventListener = GameObject.FindObjectOfType(typeof(IABAndroidEventListener)) as IABAndroidEventListener;
		
		// Only the game logic link is checked, and the check only logs.
		if(!gameInfo)
			Debug.Log("No link to game info!");
		
		// Must run after the lookups above, because ResizeGUI calls into optionsMenu and gameInfo.
		ResizeGUI();
	}

	/* ********************** /INSTANTIATION *********************** */
	
	/* *********************** UPDATE *********************** */
	
	void Update()
	{
		/* Building my own android market interface : */
		
		if(waitingForBillingSupportedEventFired)
		{
			// Polls the listener each frame instead of receiving the event directly.
			if(androidIABEventListener.billingSupportedEventFired)
			{
				// Picks between starting the purchase and showing the cannot-pay panel.
				if(androidIABEventListener.billingSupported)
				{
					/* Billing is supported, buy product ! */
					IABAndroid.purchaseProduct(purchaseID);
					// Next frame Update takes the receipt branch and OnGUI shows the receipt
					// loading box.
					waitingForReceipt = true;
				}
				else
				{
					/* Can't make purchases */
					cantMakePaymentMenu = true;
				}
				
				// Both flags are reset: the listener's so that a later attempt waits for a fresh
				// event, and this class's so that this branch is not entered again.
				androidIABEventListener.billingSupportedEventFired = false;
				// With this flag cleared, Update falls through to the receipt check on later
				// frames.
				waitingForBillingSupportedEventFired = false;
			}
		}
		else if(waitingForReceipt)
		{
			// Nothing happens until the listener marks the transaction finished.
			if(androidIABEventListener.transactionFinished)
			{
				// Outcome order is success first, then cancel, then anything else treated as an
				// error.
				if(androidIABEventListener.isPurchaseSuccessful)
				{
					/* The transaction went well ! */
					gameInfo.isFreeVersion = false;
					// Unlocks board input that the trial-over state had blocked.
					gameInfo.allowGameInputs = true;
					// PlayerPrefs value 0 stores the full version; the cancelled panel writes 1 to
					// go back to the free version.
					PlayerPrefs.SetInt("isFreeVersion", 0);
					// Reset so the next transaction does not read a stale success.
					androidIABEventListener.isPurchaseSuccessful = false;
					/* Will be triggered by Update */
				}
				else if(androidIABEventListener.purchaseCancelled)
				{
					/* Purchase was cancelled */
					androidIABEventListener.purchaseCancelled = false;
		            /* Will be triggered by Update */
				}
				else
				{
					/* No success yet no cancel, must be a server side error */
					purchaseError = true;
				}
				
				// After every outcome the waiting state ends, the listener flag resets and the
				// billing service stops, so a new purchase starts again from IABAndroid.init.
				waitingForReceipt = false;
				androidIABEventListener.transactionFinished = false;
				
				// Stopped here on every finished transaction, whatever its result.
				IABAndroid.stopBillingService();
			}
		}
		else if(androidIABEventListener.purchaseCancelled)
		{
			/* Receive cancel message */
			Debug.Log("Received the cancel message");
			// Reached only when neither waiting flag is set; a cancel that arrives during the
			// receipt wait is cleared above without raising this panel.
			purchaseCancelled = true;
			// Cleared so that the panel is raised once per cancel message.
			androidIABEventListener.purchaseCancelled = false;
		}
	}
	
	/* ********************** /UPDATE *********************** */
	
	/* ********************* ONGUI FUNCTIONS ********************/
	
	/* A nice and clean way to deal with all the coordinates of GUI's elements on the screen */
	/* This function computes all the screen coordinates according to the actual screen resolution */
	/* This computation is done only once, so that OnGUI() doesn't have to compute thousands times these coords */
	/* This function is called in Start() and may be called again when the screen resolution changed after */
	/* user changed preferences */
	public void ResizeGUI()
	{
		// High tier when both sides are over 480, medium when exactly one is, low otherwise; for
		// example 1280x720 is high, 800x480 is medium because 480 is not over 480, and 480x320 is
		// low. The method ends by resizing the options menu and flagging GameLogic to reposition
		// its loading cube.
		if(Screen.width > 480 && Screen.height > 480)
		{
			/* See the Google android Resolution document */
			
			/* HIGH RESOLUTION */
			ingameMenuBoxRect							= new Rect(Screen.width/2-160, Screen.height/2-310, 320, 620);
			// The first button sits 80 below the box top, and each next one is 108 lower (an 84
			// button plus a 24 gap); at height 800 the box top is 90, Resume is at 170 and Quit at
			// 602, so Quit ends at 686, inside the box bottom at 710.
			ingameMenuResumeButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-310+80, 280, 84);
			ingameMenuCancelMoveButtonRect				= new Rect(Screen.width/2-140, Screen.height/2-310+80+108, 280, 84);
			ingameMenuConcedeButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-310+80+108*2, 280, 84);
			ingameMenuOptionsButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-310+80+108*3, 280, 84);
			ingameMenuQuitButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-310+80+108*4, 280, 84);
			
			// The 450-wide box is centred on screen; the No button spans centre-210 to the centre
			// and Yes spans the centre to centre+210.
			quitConfirmationBoxRect						= new Rect(Screen.width/2-225, Screen.height/2-90, 450, 200);
			quitConfirmationLabelRect					= new Rect(Screen.width/2-130, Screen.height/2-40, 260, 400);
			quitConfirmationNoButtonRect				= new Rect(Screen.width/2-210, Screen.height/2+10, 210, 84);
			quitConfirmationYesButtonRect				= new Rect(Screen.width/2, Screen.height/2+10, 210, 84);
			
			// The box is 10 px from the left and bottom edges: y = height-160 with a height of
			// 150.
			moveConfirmationBoxRect						= new Rect(10, Screen.height-150-10, 450, 150);
			moveConfirmationYesButtonRect				= new Rect(235, Screen.height-110, 210, 84);
			moveConfirmationNoButtonRect				= new Rect(25, Screen.height-110, 210, 84);
			
			// Queen is top-left, Bishop top-right, Rook bottom-left, Knight bottom-right; each
			// label sits 140 below its button's top, just under the 140-high button.
			promotionBoxRect							= new Rect(10, Screen.height-400-10, 330, 400);
			promotionQueenButtonRect					= new Rect(30, Screen.height-360, 140, 140);
			promotionQueenLabelRect						= new Rect(40, Screen.height-220, 120, 20);
			promotionKnightButtonRect					= new Rect(180, Screen.height-190, 140, 140);
			promotionKnightLabelRect					= new Rect(190, Screen.height-50, 120, 20);
			promotionBishopButtonRect					= new Rect(180, Screen.height-360, 140, 140);
			promotionBishopLabelRect					= new Rect(190, Screen.height-220, 120, 20);
			promotionRookButtonRect						= new Rect(30, Screen.height-190, 140, 140);
			promotionRookLabelRect						= new Rect(40, Screen.height-50, 120, 20);
			
			// The OK button sits in the lower part of the centred 240x150 box.
			checkmateBoxRect							= new Rect(Screen.width/2-120, Screen.height/2-65, 240, 150);
			checkmateOKButtonRect						= new Rect(Screen.width/2-105, Screen.height/2-14, 210, 84);
			
			// Fixed top-left; the view button mirrors it at width-190, so both keep a 10 px
			// margin.
			menuButtonRect								= new Rect(10, 10, 180, 64);
			viewButtonRect								= new Rect(Screen.width-190, 10, 180, 64);
			
			// Clock names start 80 left of centre and the times 10 left of centre inside the
			// 180-wide box.
			clockBoxRect								= new Rect(Screen.width/2-90, 0, 180, 100);
			clockWhiteLabelRect							= new Rect(Screen.width/2-80, 10, 100, 30);
			clockGreyLabelRect							= new Rect(Screen.width/2-80, 60, 100, 30);
			clockBlackLabelRect							= new Rect(Screen.width/2-80, 35, 100, 30);
			clockWhiteTimeLabelRect						= new Rect(Screen.width/2-10, 10, 100, 30);
			clockGreyTimeLabelRect						= new Rect(Screen.width/2-10, 60, 100, 30);
			clockBlackTimeLabelRect						= new Rect(Screen.width/2-10, 35, 100, 30);
			
			// Full-screen backdrop for the game-over text.
			gameOverBoxRect								= new Rect(0, 0, Screen.width, Screen.height);
			gameOverTitleRect							= new Rect(Screen.width/2-256, 20, 512, 200);
			gameOverButtonRect							= new Rect(Screen.width/2-150, Screen.height-110, 300, 84);

			// Same geometry as the quit confirmation.
			freeVersionBoxRect							= new Rect(Screen.width/2-225, Screen.height/2-90, 450, 200);
			freeVersionBuyButtonRect					= new Rect(Screen.width/2, Screen.height/2+10, 210, 84);
			freeVersionMainMenuButtonRect				= new Rect(Screen.width/2-210, Screen.height/2+10, 210, 84);
			
			// The back button is shared by three panels that use this box.
			cantMakePaymentMenuBoxRect					= new Rect(Screen.width/2-145, Screen.height/2-100, 300, 200);
			cantMakePaymentMenuBackButtonRect			= new Rect(Screen.width/2-115, Screen.height/2, 240, 84);

			// Same box as the cannot-pay panel.
			waitingForProductMenuBoxRect				= new Rect(Screen.width/2-145, Screen.height/2-100, 300, 200);
			
			// Centre-based layout like the other popups.
			descriptionMenuBoxRect						= new Rect(Screen.width/2-145, Screen.height/2-160, 360, 320);
			descriptionMenuDescriptionLabelRect			= new Rect(Screen.width/2-125, Screen.height/2-70, 320, 200);
			descriptionMenuPriceLabelRect				= new Rect(Screen.width/2-125, Screen.height/2+20, 320, 40);
			descriptionMenuCancelButtonRect				= new Rect(Screen.width/2-130, Screen.height/2+60, 160, 84);
			descriptionMenuAcceptButtonRect				= new Rect(Screen.width/2+40, Screen.height/2+60, 160, 84);
		}
		else if(Screen.width > 480 || Screen.height > 480)
		{
			/* MEDIUM RESOLUTION */
			ingameMenuBoxRect							= new Rect(Screen.width/2-160, Screen.height/2-240, 320, 480);
			// The step equals the 84 button height, so the buttons touch; at height 480 the box
			// spans 0 to 480, Resume is at 45 and Quit at 381, ending at 465.
			ingameMenuResumeButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-240+45, 280, 84);
			ingameMenuCancelMoveButtonRect				= new Rect(Screen.width/2-140, Screen.height/2-240+45+84, 280, 84);
			ingameMenuConcedeButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-240+45+84*2, 280, 84);
			ingameMenuOptionsButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-240+45+84*3, 280, 84);
			ingameMenuQuitButtonRect					= new Rect(Screen.width/2-140, Screen.height/2-240+45+84*4, 280, 84);
			
			quitConfirmationBoxRect						= new Rect(Screen.width/2-225, Screen.height/2-90, 450, 200);
			quitConfirmationLabelRect					= new Rect(Screen.width/2-130, Screen.height/2-40, 260, 400);
			quitConfirmationNoButtonRect				= new Rect(Screen.width/2-210, Screen.height/2+10, 210, 84);
			quitConfirmationYesButtonRect				= new Rect(Screen.width/2, Screen.height/2+10, 210, 84);
			
			moveConfirmationBoxRect						= new Rect(10, Screen.height-150-10, 450, 150);
			moveConfirmationYesButtonRect				= new Rect(235, Screen.height-110, 210, 84);
			moveConfirmationNoButtonRect				= new Rect(25, Screen.height-110, 210, 84);
			
			promotionBoxRect							= new Rect(10, Screen.height-400-10, 330, 400);
			promotionQueenButtonRect					= new Rect(30, Screen.height-360, 140, 140);
			promotionQueenLabelRect						= new Rect(40, Screen.height-220, 120, 20);
			promotionKnightButtonRect					= new Rect(180, Screen.height-190, 140, 140);
			promotionKnightLabelRect					= new Rect(190, Screen.height-50, 120, 20);
			promotionBishopButtonRect					= new Rect(180, Screen.height-360, 140, 140);
			promotionBishopLabelRect					= new Rect(190, Screen.height-220, 120, 20);
			promotionRookButtonRect						= new Rect(30, Screen.height-190, 140, 140);
			promotionRookLabelRect						= new Rect(40, Screen.height-50, 120, 20);
			
			checkmateBoxRect							= new Rect(Screen.width/2-120, Screen.height/2-65, 240, 150);
			checkmateOKButtonRect						= new Rect(Screen.width/2-105, Screen.height/2-14, 210, 84);
			
			// Smaller corner buttons with a 5 px margin.
			menuButtonRect								= new Rect(5, 5, 140, 64);
			viewButtonRect								= new Rect(Screen.width-145, 5, 140, 64);
			
			// A narrower clock box with 20 px between rows.
			clockBoxRect								= new Rect(Screen.width/2-70, 0, 140, 90);
			clockWhiteLabelRect							= new Rect(Screen.width/2-70, 10, 100, 30);
			clockGreyLabelRect							= new Rect(Screen.width/2-70, 50, 100, 30);
			clockBlackLabelRect							= new Rect(Screen.width/2-70, 30, 100, 30);
			clockWhiteTimeLabelRect						= new Rect(Screen.width/2-10, 10, 100, 30);
			clockGreyTimeLabelRect						= new Rect(Screen.width/2-10, 50, 100, 30);
			clockBlackTimeLabelRect						= new Rect(Screen.width/2-10, 30, 100, 30);
			
			gameOverBoxRect								= new Rect(0, 0, Screen.width, Screen.height);
			// The title is flush with the top edge in this tier.
			gameOverTitleRect							= new Rect(Screen.width/2-220, 0, 440, 200);
			gameOverButtonRect							= new Rect(Screen.width/2-150, Screen.height-110, 300, 84);

			freeVersionBoxRect							= new Rect(Screen.width/2-225, Screen.height/2-90, 450, 200);
			freeVersionBuyButtonRect					= new Rect(Screen.width/2, Screen.height/2+10, 210, 84);
			freeVersionMainMenuButtonRect				= new Rect(Screen.width/2-210, Screen.height/2+10, 210, 84);
			
			cantMakePaymentMenuBoxRect					= new Rect(Screen.width/2-145, Screen.height/2-100, 300, 200);
			cantMakePaymentMenuBackButtonRect			= new Rect(Screen.width/2-115, Screen.height/2, 240, 84);

			waitingForProductMenuBoxRect				= new Rect(Screen.width/2-145, Screen.height/2-100, 300, 200);
			
			descriptionMenuBoxRect						= new Rect(Screen.width/2-145, Screen.height/2-160, 360, 320);
			descriptionMenuDescriptionLabelRect			= new Rect(Screen.width/2-125, Screen.height/2-70, 320, 200);
			descriptionMenuPriceLabelRect				= new Rect(Screen.width/2-125, Screen.height/2+20, 320, 40);
			descriptionMenuCancelButtonRect				= new Rect(Screen.width/2-130, Screen.height/2+60, 160, 84);
			descriptionMenuAcceptButtonRect				= new Rect(Screen.width/2+40, Screen.height/2+60, 160, 84);
		}
		else
		{
			/* LOW RESOLUTION */
			ingameMenuBoxRect							= new Rect(Screen.width/2-120, Screen.height/2-165, 240, 330);
			// Buttons are 52 high on a 57 step, leaving 5 px gaps; at height 320 the box top is
			// -5, Resume is at 30 and Quit at 258, ending at 310, inside the box bottom at 325.
			ingameMenuResumeButtonRect					= new Rect(Screen.width/2-90, Screen.height/2-165+35, 180, 52);
			ingameMenuCancelMoveButtonRect				= new Rect(Screen.width/2-90, Screen.height/2-165+35+57, 180, 52);
			ingameMenuConcedeButtonRect					= new Rect(Screen.width/2-90, Screen.height/2-165+35+57*2, 180, 52);
			ingameMenuOptionsButtonRect					= new Rect(Screen.width/2-90, Screen.height/2-165+35+57*3, 180, 52);
			ingameMenuQuitButtonRect					= new Rect(Screen.width/2-90, Screen.height/2-165+35+57*4, 180, 52);
			
			// Centre-based like the other tiers, with 120x52 buttons meeting near the centre.
			quitConfirmationBoxRect						= new Rect(Screen.width/2-130, Screen.height/2-65, 260, 130);
			quitConfirmationLabelRect					= new Rect(Screen.width/2-100, Screen.height/2-30, 200, 400);
			quitConfirmationNoButtonRect				= new Rect(Screen.width/2-118, Screen.height/2, 120, 52);
			quitConfirmationYesButtonRect				= new Rect(Screen.width/2-2, Screen.height/2, 120, 52);
			
			// The box starts 5 px left of the screen and runs 5 px past the bottom edge (height-90
			// plus 95).
			moveConfirmationBoxRect						= new Rect(-5, Screen.height-90, 230, 95);
			moveConfirmationYesButtonRect				= new Rect(110, Screen.height-60, 100, 52);
			moveConfirmationNoButtonRect				= new Rect(10, Screen.height-60, 100, 52);
			
			// Same grid order as the other tiers, with 70 px buttons and labels 65 below each
			// button top.
			promotionBoxRect							= new Rect(-5, Screen.height-205, 180, 210);
			promotionQueenButtonRect					= new Rect(10, Screen.height-175, 70, 70);
			promotionQueenLabelRect						= new Rect(10, Screen.height-110, 70, 20);
			promotionKnightButtonRect					= new Rect(90, Screen.height-90, 70, 70);
			promotionKnightLabelRect					= new Rect(90, Screen.height-25, 70, 20);
			promotionBishopButtonRect					= new Rect(90, Screen.height-175, 70, 70);
			promotionBishopLabelRect					= new Rect(90, Screen.height-110, 70, 20);
			promotionRookButtonRect						= new Rect(10, Screen.height-90, 70, 70);
			promotionRookLabelRect						= new Rect(10, Screen.height-25, 70, 20);
			
			// Smaller checkmate popup.
			checkmateBoxRect							= new Rect(Screen.width/2-70, Screen.height/2-50, 130, 100);
			checkmateOKButtonRect						= new Rect(Screen.width/2-55, Screen.height/2-14, 100, 52);
			
			// Corner buttons sit flush against the screen edges.
			menuButtonRect								= new Rect(0, 0, 80, 42);
			viewButtonRect								= new Rect(Screen.width-80, 0, 80, 42);
			
			// The clock box starts 5 px above the top edge, and the rows are 15 px apart.
			clockBoxRect								= new Rect(Screen.width/2-60, -5, 120, 70);
			clockWhiteLabelRect							= new Rect(Screen.width/2-60, 0, 100, 30);
			clockGreyLabelRect							= new Rect(Screen.width/2-60, 30, 100, 30);
			clockBlackLabelRect							= new Rect(Screen.width/2-60, 15, 100, 30);
			clockWhiteTimeLabelRect						= new Rect(Screen.width/2-10, 0, 100, 30);
			clockGreyTimeLabelRect						= new Rect(Screen.width/2-10, 30, 100, 30);
			clockBlackTimeLabelRect						= new Rect(Screen.width/2-10, 15, 100, 30);
			
			// The backdrop runs 5 px past every screen edge.
			gameOverBoxRect								= new Rect(-5, -5, Screen.width+10, Screen.height+10);
			gameOverTitleRect							= new Rect(Screen.width/2-150, 10, 300, 100);
			gameOverButtonRect							= new Rect(Screen.width/2-140, Screen.height-90, 280, 64);

			// Same geometry as the low-tier quit confirmation.
			freeVersionBoxRect							= new Rect(Screen.width/2-130, Screen.height/2-65, 260, 130);
			freeVersionBuyButtonRect					= new Rect(Screen.width/2-2, Screen.height/2, 120, 52);
			freeVersionMainMenuButtonRect				= new Rect(Screen.width/2-118, Screen.height/2, 120, 52);
			
			// Low-tier shared back-button panel.
			cantMakePaymentMenuBoxRect					= new Rect(Screen.width/2-115, Screen.height/2-70, 240, 140);
			cantMakePaymentMenuBackButtonRect			= new Rect(Screen.width/2-85, Screen.height/2, 180, 58);
			
			// Low-tier loading box.
			waitingForProductMenuBoxRect				= new Rect(Screen.width/2-85, Screen.height/2-50, 180, 100);
			
			// Low-tier layout of the same elements.
			descriptionMenuBoxRect						= new Rect(Screen.width/2-145, Screen.height/2-120, 280, 240);
			descriptionMenuDescriptionLabelRect			= new Rect(Screen.width/2-125, Screen.height/2-70, 240, 200);
			descriptionMenuPriceLabelRect				= new Rect(Screen.width/2-125, Screen.height/2+15, 240, 40);
			descriptionMenuCancelButtonRect				= new Rect(Screen.width/2-130, Screen.height/2+50, 120, 58);
			descriptionMenuAcceptButtonRect				= new Rect(Screen.width/2, Screen.height/2+50, 120, 58);
			
		}

		/* Option menu has resolution-dependent elements as well */
		optionsMenu.ResizeGUI();
		
		/* Repositioning of the preview cube */
		gameInfo.loadingCubeNeedsToReposition = true;
	}
	
	/* The GUI part, this function is called each frame and picks the skin matching the current resolution */
	void OnGUI()
	{	
		/* Adaptative GUI for any kind of resolution (new Android Market Resolution...) */
		if(Screen.width > 480 && Screen.height > 480)
			GUI.skin = highResGuiSkin;
		else if(Screen.width > 480 || Screen.height > 480)
			GUI.skin = medResGuiSkin;
		else
			GUI.skin = lowResGuiSkin;
		
		// Every panel below hangs off one if/else chain in a fixed priority order, so at most one
		// panel's controls are drawn per frame.
		if(cantMakePaymentMenu)
		{
			// The loc indices select localized strings held by GameLogic.
			GUI.Box(cantMakePaymentMenuBoxRect, gameInfo.loc[74]);
			if(GUI.Button(cantMakePaymentMenuBackButtonRect, gameInfo.loc[19]))
			{
				cantMakePaymentMenu = false;
			}
		}
		else if(purchaseCancelled)
		{
			// Reuses the cannot-pay rects with other strings.
			GUI.Box(cantMakePaymentMenuBoxRect, gameInfo.loc[85]);
			if(GUI.Button(cantMakePaymentMenuBackButtonRect, gameInfo.loc[69]))
			{
				Debug.Log("Free version reset to 1");
				purchaseCancelled = false;
				// Puts the free version back both in GameLogic and in PlayerPrefs.
				gameInfo.isFreeVersion = true;
				PlayerPrefs.SetInt("isFreeVersion", 1);
			}
		}
		else if(waitingForProduct)
		{
			// The style name LoadingBox is looked up in the current skin.
			GUI.Box(waitingForProductMenuBoxRect, gameInfo.loc[83], "LoadingBox");
		}
		else if(!descriptionMenu)
		{
			// Reached only when descriptionMenu is false.
			if(waitingForReceipt)
			{
				GUI.Box(waitingForProductMenuBoxRect, gameInfo.loc[77], "LoadingBox");
			}
			else if(purchaseError)
			{
				GUI.Box(cantMakePaymentMenuBoxRect, gameInfo.loc[84]);
				if(GUI.Button(cantMakePaymentMenuBackButtonRect, gameInfo.loc[19]))
				{
					purchaseError = false;
				}
			}
			else
			{
				// Once a free game is marked finished, this panel blocks game over, the menus and
				// normal play.
				if(gameInfo.isFreeVersion && gameInfo.isFreeVersionFinished)
				{
					GUI.Box (freeVersionBoxRect, gameInfo.loc[50]);
					
					if(GUI.Button(freeVersionMainMenuButtonRect, gameInfo.loc[51]))
					{
						/* To be able to quit, but this time is complimentary trial period is over. */
						Destroy(GameObject.Find("NewGameParameters"));
						// Every exit to the main menu in this class first destroys the object
						// named NewGameParameters.
						Application.LoadLevel("MainMenu");
					}

					// Only starts the billing setup here; Update drives the rest once the listener
					// fires.
					if(GUI.Button(freeVersionBuyButtonRect, gameInfo.loc[52]))
					{
						/* target android platform: */
						Debug.Log("Android");
						
						Debug.Log("**************Running GOOGLE Marketplace Test Purchase******************");
						
						/* Initialize the (one and only) IAB instance. */
						IABAndroid.init(publicKey);

						/* Create a listener which will wait for billing supported event (see Update) */
						waitingForBillingSupportedEventFired = true;
					}
				}
				else if(gameInfo.gameOver)
				{
					// A winner's name comes from the options menu array for the current skinValue
					// and is wrapped between loc[53] and loc[54]; E_Army.None uses loc[55] alone.
					String gameOverText;
					if(gameInfo.winner != E_Army.None)
					{
						// Any winner that is neither White nor Black gets the grey army name.
						if(gameInfo.winner == E_Army.White)
							gameOverText = optionsMenu.whiteArmyName[optionsMenu.skinValue];
						else if(gameInfo.winner == E_Army.Black)
							gameOverText = optionsMenu.blackArmyName[optionsMenu.skinValue];
						else
							gameOverText = optionsMenu.greyArmyName[optionsMenu.skinValue];
						
						gameOverText = gameInfo.loc[53] + gameOverText + gameInfo.loc[54];
					}
					else
						gameOverText = gameInfo.loc[55];
					
					// The whole-screen box carries the result text.
					GUI.Box (gameOverBoxRect, gameOverText, "LoadingBox");
					
					// Draws the game-over texture through a label.
					GUI.Label(gameOverTitleRect, gameOverTexture);
					
					// Same exit path as the trial-over and quit buttons.
					if(GUI.Button(gameOverButtonRect, gameInfo.loc[51]))
					{
						Destroy(GameObject.Find("NewGameParameters"));
						Application.LoadLevel("MainMenu");
					}
				}
				else if(gameInfo.isIngameMenu)
				{
					// While options are open this branch draws nothing, leaving the screen to the
					// options menu.
					if(optionsMenu.displayOptions)
					{
						/* The GUI for the option menu is in the option menu class */
						/* This function does nothing more than just not displaying the next statements */
					}
					else
					{
						// The quit confirmation replaces the in-game menu until No or Yes is
						// pressed.
						if(isQuitConfirmationMenu)
						{
							GUI.Box (quitConfirmationBoxRect, gameInfo.loc[56]);
							
							GUI.Label(quitConfirmationLabelRect, gameInfo.loc[57]);
							
							if(GUI.Button(quitConfirmationNoButtonRect, gameInfo.loc[6]))
							{
								// No returns to the in-game menu on the next frame.
								isQuitConfirmationMenu = false;
							}
							
							// Yes leaves the match for the main menu.
							if(GUI.Button(quitConfirmationYesButtonRect, gameInfo.loc[5]))
							{
								Destroy(GameObject.Find("NewGameParameters"));
								Application.LoadLevel("MainMenu");
							}
						}
						else
						{
							// The in-game menu is opened by the Menu button in the normal-play
							// branch.
							GUI.Box (ingameMenuBoxRect, gameInfo.loc[58]);
							
							// Undoes what the Menu button set: closes the menu and re-enables
							// input.
							if(GUI.Button(ingameMenuResumeButtonRect, gameInfo.loc[59]))
							{
								gameInfo.isIngameMenu = false;
								gameInfo.allowGameInputs = true;
							}
							/* Allow cancelling last move if not in online mode and if there is at least one move to cancel */
							if(gameInfo.soloGame && gameInfo.difficulty < 2 && gameInfo.movesHistory.Count > 2)
							{
								// Enabled only for a solo game with difficulty below 2 and more
								// than two moves in history; with exactly two moves the button is
								// greyed.
								GUI.color = Color.white;
								if(GUI.Button(ingameMenuCancelMoveButtonRect, gameInfo.loc[60]))
								{
									gameInfo.isIngameMenu = false;
									gameInfo.allowGameInputs = true;
									
									// Called after the menu is closed and input is re-enabled.
									gameInfo.CancelLastMove();
								}
							}
							else
							{
								// The greyed button is still drawn, but a click does nothing.
								GUI.color = Color.grey;
								if(GUI.Button(ingameMenuCancelMoveButtonRect, gameInfo.loc[60]))
								{
								}
							}
							
							// Conceding is disabled in solo and hot-seat games, so it works only
							// in other modes.
							if(gameInfo.soloGame || gameInfo.gameMode == E_GameMode.HotSeat)
							{
								GUI.color = Color.grey;
								if(GUI.Button(ingameMenuConcedeButtonRect, gameInfo.loc[61]))
								{
								}
							}
							else
							{
								GUI.color = Color.white;
								if(GUI.Button(ingameMenuConcedeButtonRect, gameInfo.loc[61]))
								{
									gameInfo.isIngameMenu = false;
									gameInfo.allowGameInputs = true;
									
									// The give-up flag is set before Chessmate is called.
									gameInfo.playerGaveUp = true;
									gameInfo.Chessmate();
								}
							}
							
							// GUI.color carries over to later controls, so it is reset to white
							// after the greyed buttons.
							GUI.color = Color.white;
							if(GUI.Button(ingameMenuOptionsButtonRect, gameInfo.loc[1]))
							{
								// From the next frame the displayOptions branch above hides this
								// menu.
								optionsMenu.displayOptions = true;
							}
							
							// Only switches to the confirmation; nothing is left yet.
							if(GUI.Button(ingameMenuQuitButtonRect, gameInfo.loc[3]))
							{
								isQuitConfirmationMenu = true;
							}
						}
					}
				}
				else if(gameInfo.isMoveConfirmationMenu)
				{
					// Shown when GameLogic asks to confirm a chosen move.
					GUI.Box (moveConfirmationBoxRect, gameInfo.loc[62]);
					
					if(GUI.Button(moveConfirmationYesButtonRect, gameInfo.loc[5]))
					{
						gameInfo.allowGameInputs = true;
						gameInfo.isMoveConfirmationMenu = false;
						
						// Builds the move from the selected piece toward the selected valid tile
						// and performs it; input is re-enabled first.
						gameInfo.PerformMove(gameInfo.GetCurrentlySelectedPiece().GetMove(gameInfo.GetCurrentlySelectedValidTile()), true);
					}
					
					if(GUI.Button(moveConfirmationNoButtonRect, gameInfo.loc[6]))
					{
						gameInfo.allowGameInputs = true;
						gameInfo.isMoveConfirmationMenu = false;
						
						// No clears only the target tile and keeps the piece selected.
						gameInfo.SetCurrentlySelectedValidTile(null);
					}
				}
				else if(gameInfo.isPromoting)
				{
					// Shown while GameLogic has a pawn to promote.
					GUI.Box (promotionBoxRect, gameInfo.loc[63]);
					
					GUI.Label(promotionQueenLabelRect, gameInfo.loc[64]);
					GUI.Label(promotionRookLabelRect, gameInfo.loc[65]);
					GUI.Label(promotionBishopLabelRect, gameInfo.loc[66]);
					GUI.Label(promotionKnightLabelRect, gameInfo.loc[67]);
					
					// Each button casts the selected piece to Pawn and promotes it to the named
					// type.
					if(GUI.Button(promotionQueenButtonRect, queenThumbTexture))
					{
						(gameInfo.GetCurrentlySelectedPiece() as Pawn).Promote(true, "Queen");
					}
					
					if(GUI.Button(promotionRookButtonRect, rookThumbTexture))
					{
						(gameInfo.GetCurrentlySelectedPiece() as Pawn).Promote(true, "Rook");
					}
					
					if(GUI.Button(promotionBishopButtonRect, bishopThumbTexture))
					{
						(gameInfo.GetCurrentlySelectedPiece() as Pawn).Promote(true, "Bishop");
					}
					
					if(GUI.Button(promotionKnightButtonRect, knightThumbTexture))
					{
						(gameInfo.GetCurrentlySelectedPiece() as Pawn).Promote(true, "Knight");
					}
					
					
				}
				else if(gameInfo.isPopupCheckmate)
				{
					// Popup that blocks the board until it is dismissed.
					GUI.Box (checkmateBoxRect, gameInfo.loc[68]);
					
					if(GUI.Button(checkmateOKButtonRect, gameInfo.loc[69]))
					{
						gameInfo.allowGameInputs = true;
						// OK both dismisses the popup and re-enables input.
						gameInfo.isPopupCheckmate = false;
					}
				}
				else
				{
					// Normal-play overlay: the Menu button opens the in-game menu and blocks board
					// input.
					if(GUI.Button(menuButtonRect, gameInfo.loc[70]))
					{
						gameInfo.isIngameMenu = true;
						gameInfo.allowGameInputs = false;
					}
					
					if(GUI.Button(viewButtonRect, gameInfo.loc[71]))
					{
						// Switches the orbit camera's view.
						orbitCam.ChangeView();
					}
					
					
					// The clocks appear only when the game uses timers and has no AI players.
					if(gameInfo.needTimers && gameInfo.nbAIPlayers == 0)
					{
						GUI.Box(clockBoxRect, string.Empty);
						
						// Each name row is the army name for the current skin followed by loc[72].
						GUI.Label(clockWhiteLabelRect, optionsMenu.whiteArmyName[optionsMenu.skinValue]+gameInfo.loc[72], "ClockLabel");
						
						GUI.Label(clockGreyLabelRect, optionsMenu.greyArmyName[optionsMenu.skinValue]+gameInfo.loc[72], "ClockLabel");
						
						GUI.Label(clockBlackLabelRect, optionsMenu.blackArmyName[optionsMenu.skinValue]+gameInfo.loc[72], "ClockLabel");
						
						// Index 0 is drawn on the white row, 1 on the black row and 2 on the grey
						// row; rounding to one decimal turns 59.96 into 60, which prints as "60"
						// with no decimal.
						GUI.Label(clockWhiteTimeLabelRect, Math.Round(gameInfo.timers[0], 1).ToString(), "ClockLabel");
						
						GUI.Label(clockBlackTimeLabelRect, Math.Round(gameInfo.timers[1], 1).ToString(), "ClockLabel");
						
						GUI.Label(clockGreyTimeLabelRect, Math.Round(gameInfo.timers[2], 1).ToString(), "ClockLabel");
					}
				}
			}
		}
	}

	/* ******************* \ONGUI FUNCTIONS ********************/
}
