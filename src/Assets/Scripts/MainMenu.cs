/*
 * Runs the title screen as a Unity immediate-mode GUI, where a set of boolean flags picks the one
 * panel that OnGUI draws on each GUI pass and earlier tests in its if/else chain win over later
 * ones. Start caches the scene objects it depends on, seeds PlayerPrefs defaults, loads localised
 * text through ChangeLanguage and lays out every Rect through ResizeGUI. FixedUpdate follows the
 * device orientation and calls ResizeGUI again once the screen height has actually changed. Buying
 * or restoring the full version is a polled handshake: a button calls IABAndroid.init and raises
 * waiting flags, then Update reads and clears the flags that IABAndroidEventListener raises and
 * stores the outcome in the PlayerPrefs key "isFreeVersion". The new game panel writes the chosen
 * mode, AI seats and difficulty into the shared NewGameParameters object, then raises startGame so
 * that Update loads the "Game" scene.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Needs a NewGameParameters, an OptionsMenu, a ScrollViewUpdater and an IABAndroidEventListener in
/// the scene. Start caches them with FindObjectOfType, and Update, OnGUI, ResizeGUI and
/// ChangeLanguage dereference those cached fields directly.
/// </summary>
public class MainMenu : MonoBehaviour
{
    // GUISkins
    public GUISkin highResGuiSkin;
    public GUISkin medResGuiSkin;
    public GUISkin lowResGuiSkin;

    // Game logic
    public bool isFreeVersion = false;

    /// <summary>
    /// Holds the Time.time value taken when the restore button is pressed. Update measures the
    /// restoration timeout from it.
    /// </summary>
    private float waitingForTransactionRestorationStartTime;
    /// <summary>
    /// Timeout in seconds for a restoration attempt. If the start time was 3.0, Update gives up
    /// once Time.time reaches 13.0.
    /// </summary>
    private float waitingForTransactionRestorationDuration = 10f;

    /// <summary>
    /// Each public flag below selects one panel in OnGUI. When several are true at once, the first
    /// one tested in OnGUI's chain is drawn and the rest wait until it is cleared.
    /// </summary>
    public bool cantMakePaymentMenu = false;
    public bool waitingForProduct = false;
    public bool waitingForReceipt = false;	
    public bool descriptionMenu = false;	
    public bool purchaseError = false;
    public bool waitingForTransactionRestoration = false;
    public bool purchasesRestorationSuccessful = false;
    public bool purchasesRestorationFailed = false;
    public bool firstTime = false;
    /// <summary>
    /// Set right after IABAndroid.init. Update then waits for the listener's
    /// billingSupportedEventFired before it either restores transactions or purchases the product,
    /// and clears this flag once that decision has been made.
    /// </summary>
    public bool waitingForBillingSupportedEventFired;
    /// <summary>
    /// Raised by Update when the listener reports a cancel while no receipt is being awaited.
    /// Dismissing the resulting panel writes the free version back to PlayerPrefs.
    /// </summary>
    public bool purchaseCancelled = false;

    /// <summary>
    /// Its public flags are set outside this class. Update only reads them and resets them to false
    /// after acting, so that every attempt starts from cleared flags.
    /// </summary>
    private IABAndroidEventListener androidIABEventListener;
    /// <summary>
    /// The Play button fills this object in just before startGame is raised.
    /// </summary>
    private NewGameParameters newGameParameters;

    /// <summary>
    /// Product identifier passed to IABAndroid.purchaseProduct.
    /// </summary>
    string purchaseID = "fullversion";
    /// <summary>
    /// Passed to IABAndroid.init by both the buy button and the restore button.
    /// </summary>
    string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
    
    // - New game menu variables
    int gameModeValue = 0;
    /// <summary>
    /// Index into playersStrings for each seat, where 1 marks the seat as AI in
    /// NewGameParameters.aiPlayers and 0 marks it as human.
    /// </summary>
    int whitePlayerValue = 0;
    int greyPlayerValue = 0;
    int blackPlayerValue = 0;
    string[] gameModesStrings;
    string[] playersStrings;
    /// <summary>
    /// Once true, OnGUI draws only the loading box, and Update calls Application.LoadLevel("Game")
    /// on each of its calls while the flag stays set.
    /// </summary>
    bool startGame = false;
    bool newGameMenu = false;
    /// <summary>
    /// Slider value between 0 and 2 that OnGUI rounds to a whole number. The Play button casts it
    /// to int to get difficulty 0, 1 or 2.
    /// </summary>
    float aiDifficultyValue = 1;

    // - Other menus
    private OptionsMenu optionsMenu;
    /// <summary>
    /// Readable from outside but only set here. Start clears both flags, the main menu buttons set
    /// them, and each panel's own buttons clear them.
    /// </summary>
    public bool rulesMenu {private set; get;}
    public bool creditsMenu {private set; get;}

    // Textures
    public Texture titleTexture;
    public Texture creditsButtonTexture;
    public Texture frButtonTexture;
    public Texture engButtonTexture;

    // Sounds
    public GameObject bgMusicSound;

    // Text files
    public TextAsset locFile;
    public TextAsset creditsStartFile;
    public TextAsset creditsEndFile;

    // Dynamic GUI
    bool isChangingOrientation = false;
    /// <summary>
    /// Screen height recorded just before the orientation request. A different height on a later
    /// FixedUpdate is the sign that the rotation has taken effect.
    /// </summary>
    int previousScreenHeight;

    #region RECTS
    // Rects
    private Rect mainMenuTitleRect;
    private Rect mainMenuBoxRect;
    private Rect mainMenuBuyButtonRect;
    private Rect mainMenuStartGameButtonRect;
    private Rect mainMenuOptionsButtonRect;
    private Rect mainMenuQuitButtonRect;
    private Rect mainMenuRulesButtonRect;
    private Rect mainMenuCreditsButtonRect;
    private Rect mainMenuLanguageFRButtonRect;
    private Rect mainMenuLanguageENGButtonRect;

    private Rect newGameBoxRect;
    private Rect newGameModeBoxRect;
    private Rect newGamePlayersBoxRect;
    
    private Rect newGameModeToolbarRect;
    private Rect newGameModeFBLabelRect;
    private Rect newGameModeLMSLabelRect;
    
    private Rect newGamePlayersWhiteLabelRect;
    private Rect newGamePlayersWhiteToolbarRect;
    private Rect newGamePlayersBlackLabelRect;
    private Rect newGamePlayersBlackToolbarRect;
    private Rect newGamePlayersGreyLabelRect;
    private Rect newGamePlayersGreyToolbarRect;
    
    private Rect newGamePlayersAIDifficultyLabelRect;
    private Rect newGamePlayersAIEasyLabelRect;
    private Rect newGamePlayersAIMediumLabelRect;
    private Rect newGamePlayersAIHardLabelRect;
    private Rect newGamePlayersAIDifficultySliderRect;

    private Rect newGamePlayButtonRect;
    private Rect newGameReturnButtonRect;

    private Rect rulesMenuBoxRect;
    private Rect rulesMenuYesButtonRect;
    private Rect rulesMenuNoButtonRect;

    private Rect creditsMenuBoxRect;
    private Rect creditsMenuReturnButtonRect;
    private Rect creditsMenuScrollViewRect;
    /// <summary>
    /// Vertical offset, inside the credits scroll view, where the second credits text begins. It is
    /// 130, 110 or 80 for the high, medium and low layout tiers.
    /// </summary>
    private int creditsMenuSecondPartLabelYPos;

    private Rect cantMakePaymentMenuBoxRect;
    private Rect cantMakePaymentMenuBackButtonRect;

    private Rect waitingForProductMenuBoxRect;

    private Rect descriptionMenuBoxRect;
    private Rect descriptionMenuDescriptionLabelRect;
    private Rect descriptionMenuPriceLabelRect;
    private Rect descriptionMenuCancelButtonRect;
    private Rect descriptionMenuAcceptButtonRect;

    private Rect firstTimeMenuBoxRect;
    private Rect firstTimeMenuRestoreButtonRect;
    private Rect firstTimeMenuMenuButtonRect;
    
    /// <summary>
    /// Supplies the credits scroll position through yPos. ResizeGUI hands it the scroll view Rect
    /// after each layout.
    /// </summary>
    private ScrollViewUpdater scrollViewUpdater;
    /// <summary>
    /// Content height of the credits scroll view: 800, 700 or 550 by layout tier.
    /// </summary>
    private int scrollViewLength;
    #endregion

    /// <summary>
    /// Lines of the localisation file, split on '\n'. OnGUI and ChangeLanguage read fixed indices
    /// up to 85, so the file must hold at least 86 lines, or those reads throw.
    /// </summary>
    public string[] loc {private set; get;}

    /// <summary>
    /// The order of steps matters here. ChangeLanguage writes into optionsMenu, and ResizeGUI
    /// writes into scrollViewUpdater and calls optionsMenu.ResizeGUI, so both run only after the
    /// FindObjectOfType lookups have filled these fields.
    /// </summary>
    void Start ()
    {
        newGameParameters = (NewGameParameters)FindObjectOfType(typeof(NewGameParameters));
        optionsMenu = (OptionsMenu)FindObjectOfType(typeof(OptionsMenu));
        scrollViewUpdater = (ScrollViewUpdater)FindObjectOfType(typeof(ScrollViewUpdater));
        androidIABEventListener = (IABAndroidEventListener)FindObjectOfType(typeof(IABAndroidEventListener));

        // Only the presence of the key is tested. Writing 0 on the first launch means that later
        // launches skip the restore prompt that firstTime opens.
        if(!PlayerPrefs.HasKey("firstTime"))
        {
            PlayerPrefs.SetInt("firstTime", 0);
            firstTime = true;
        }

        // Defaults to free (1). Only a successful purchase or restoration in Update writes 0.
        if(!PlayerPrefs.HasKey("isFreeVersion"))
        {
            PlayerPrefs.SetInt("isFreeVersion", 1); //Meaning true
        }
        if(PlayerPrefs.GetInt("isFreeVersion") == 1)
        {
            isFreeVersion = true;
        }
        else
        {
            isFreeVersion = false;
        }
        Debug.Log("isFreeVersion: " + isFreeVersion);

        rulesMenu = false;
        creditsMenu = false;

        // Seeds eight flags, for difficulties -1 to 2, only when each key is missing, so values
        // stored earlier are kept. The defaults turn on only the difficulty 0 keys, for both the
        // enemies-moves and the playable-pieces settings.
        if(!PlayerPrefs.HasKey("needEnemiesMovesForDifficulty-1"))
        {
            PlayerPrefs.SetInt("needEnemiesMovesForDifficulty-1", 0); //meaning false
        }
        if(!PlayerPrefs.HasKey("needEnemiesMovesForDifficulty0"))
        {
            PlayerPrefs.SetInt("needEnemiesMovesForDifficulty0", 1); //meaning true
        }
        if(!PlayerPrefs.HasKey("needEnemiesMovesForDifficulty1"))
        {
            PlayerPrefs.SetInt("needEnemiesMovesForDifficulty1", 0);
        }
        if(!PlayerPrefs.HasKey("needEnemiesMovesForDifficulty2"))
        {
            PlayerPrefs.SetInt("needEnemiesMovesForDifficulty2", 0);
        }

        if(!PlayerPrefs.HasKey("needPlayablePiecesForDifficulty-1"))
        {
            PlayerPrefs.SetInt("needPlayablePiecesForDifficulty-1", 0); //meaning false
        }
        if(!PlayerPrefs.HasKey("needPlayablePiecesForDifficulty0"))
        {
            PlayerPrefs.SetInt("needPlayablePiecesForDifficulty0", 1); //meaning true
        }
        if(!PlayerPrefs.HasKey("needPlayablePiecesForDifficulty1"))
        {
            PlayerPrefs.SetInt("needPlayablePiecesForDifficulty1", 0);
        }
        if(!PlayerPrefs.HasKey("needPlayablePiecesForDifficulty2"))
        {
            PlayerPrefs.SetInt("needPlayablePiecesForDifficulty2", 0);
        }

        Debug.Log(Application.systemLanguage.ToString());
        // A French system language selects the "Fr" suffix, and every other language selects
        // "Eng". ChangeLanguage appends the suffix to resource paths, so "Fr" loads "loc/locFr".
        if(Application.systemLanguage == SystemLanguage.French)
        {
            ChangeLanguage("Fr");
        }
        else
        {
            ChangeLanguage("Eng");
        }

        // Builds the first layout for the current screen size. Later layouts come from FixedUpdate
        // after rotations.
        ResizeGUI();
    }

    /// <summary>
    /// Polls the billing handshake through an else-if chain, so only one stage runs per call. The
    /// stages in order are: waiting for billing support, waiting for a restoration, waiting for a
    /// purchase receipt, and catching a stray cancel.
    /// </summary>
    void Update ()
    {
        if(startGame)
        {
            Application.LoadLevel ("Game");
        }

        // Runs once per IABAndroid.init. When the listener reports billing support, the restore
        // path calls restoreTransactions and the buy path calls purchaseProduct and moves on to
        // waiting for a receipt. Both trigger flags are cleared afterwards.
        if(waitingForBillingSupportedEventFired)
        {
            if(androidIABEventListener.billingSupportedEventFired)
            {
                if(androidIABEventListener.billingSupported)
                {
                    if(waitingForTransactionRestoration)
                    {
                        Debug.Log("****now restoring transactions****");
                        IABAndroid.restoreTransactions();
                    }
                    else
                    {
                        IABAndroid.purchaseProduct(purchaseID);
                        waitingForReceipt = true;
                    }   
                }
                else
                {
                    // If restoration was requested, waitingForTransactionRestoration stays true
                    // here, so the next call enters the restoration branch and times out after 10
                    // seconds. OnGUI then shows the restoration-failed panel first and this panel
                    // after it.
                    cantMakePaymentMenu = true;
                }
                androidIABEventListener.billingSupportedEventFired = false;
                waitingForBillingSupportedEventFired = false;
            }
        }
        else if(waitingForTransactionRestoration)
        {
            // Restoration counts as finished only when the listener has set both
            // transactionFinished and purchasesRestorationFinished. It counts as a success only if
            // both isPurchaseSuccessful and purchasesRestorationSuccessful are also true.
            if(androidIABEventListener.transactionFinished && androidIABEventListener.purchasesRestorationFinished)
            {
                Debug.Log("****transactions restoration finished****");
                if(androidIABEventListener.isPurchaseSuccessful && androidIABEventListener.purchasesRestorationSuccessful)
                {
                    Debug.Log("purchasesRestorationSuccessful");
                    // Unlocks the full version for this session and stores 0 so that the next
                    // Start reads it back as not free.
                    isFreeVersion = false;
                    PlayerPrefs.SetInt("isFreeVersion", 0);
                    androidIABEventListener.isPurchaseSuccessful = false;
                    androidIABEventListener.purchasesRestorationSuccessful = false;
                    purchasesRestorationSuccessful = true;
                }
                else
                {
                    purchasesRestorationFailed = true;
                    Debug.Log("purchasesRestorationFailed");
                }

                // Clears every listener flag involved and ends the restoration wait, so that a
                // later attempt cannot see stale results.
                androidIABEventListener.isPurchaseSuccessful = false;
                androidIABEventListener.purchasesRestorationSuccessful = false;
                androidIABEventListener.purchasesRestorationFinished = false;
                waitingForTransactionRestoration = false;
                androidIABEventListener.transactionFinished = false;
            }
            else if(waitingForTransactionRestorationStartTime + waitingForTransactionRestorationDuration <= Time.time)
            {
                // Timeout path. It reports failure and clears the same flags as the finished path,
                // but leaves isFreeVersion unchanged. For example, a start at Time.time 3.0 lands
                // here on the first call at or after 13.0.
                purchasesRestorationFailed = true;
                Debug.Log("purchasesRestorationFailed");
                androidIABEventListener.isPurchaseSuccessful = false;
                androidIABEventListener.purchasesRestorationSuccessful = false;
                androidIABEventListener.purchasesRestorationFinished = false;
                waitingForTransactionRestoration = false;
                androidIABEventListener.transactionFinished = false;
            }
        }
        else if(waitingForReceipt)
        {
            // The purchase result arrives through transactionFinished. Success unlocks and stores
            // the full version, a cancel is cleared without any panel, and any other outcome
            // raises purchaseError. The billing service is stopped in every case.
            if(androidIABEventListener.transactionFinished)
            {
                if(androidIABEventListener.isPurchaseSuccessful)
                {
                    isFreeVersion = false;
                    PlayerPrefs.SetInt("isFreeVersion", 0);
                    androidIABEventListener.isPurchaseSuccessful = false;
                }
                else if(androidIABEventListener.purchaseCancelled)
                {
                    androidIABEventListener.purchaseCancelled = false;
                }
                else
                {
                    purchaseError = true;
                }

                waitingForReceipt = false;
                androidIABEventListener.transactionFinished = false;
                IABAndroid.stopBillingService(); 
            }
        }
        else if(androidIABEventListener.purchaseCancelled)
        {
            // A cancel that arrives while no receipt is awaited opens the purchaseCancelled panel.
            // A cancel that arrives during a receipt wait is handled silently by the branch above
            // instead.
            Debug.Log("Received the cancel message");
            purchaseCancelled = true;
            androidIABEventListener.purchaseCancelled = false;
        }
    }

    /// <summary>
    /// Forces Screen.orientation to follow Input.deviceOrientation, mapping LandscapeLeft to
    /// ScreenOrientation.Landscape. The resize is deferred because the new orientation is not
    /// applied at once. If a rotation leaves the height unchanged, as from Portrait to
    /// PortraitUpsideDown, the flag stays set until a later height change triggers the resize.
    /// </summary>
    void FixedUpdate ()
    {
        //Handles the GUI resizing when the screen changes orientation on Android
        if(isChangingOrientation && previousScreenHeight != Screen.height)
        {
            // Only here is the layout rebuilt after a rotation, and clearing the flag stops it
            // from running again on every call.
            ResizeGUI();
            isChangingOrientation = false;
        }

        if(Input.deviceOrientation == DeviceOrientation.Portrait && Screen.orientation != ScreenOrientation.Portrait)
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
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft && Screen.orientation != ScreenOrientation.Landscape)
        {
            previousScreenHeight = Screen.height;
            Screen.orientation = ScreenOrientation.Landscape;
            isChangingOrientation = true;
        }
        else if (Input.deviceOrientation == DeviceOrientation.LandscapeRight && Screen.orientation != ScreenOrientation.LandscapeRight)
        {
            previousScreenHeight = Screen.height;
            Screen.orientation = ScreenOrientation.LandscapeRight;   
            isChangingOrientation = true;
        }
    }

    /// <summary>
    /// Places every panel as fixed pixel offsets from the screen centre, choosing one of three size
    /// tiers with the same thresholds as OnGUI's skins. For example, on a 1280x800 screen (high
    /// tier) mainMenuBoxRect starts at x 640-155=485 and y 400-160=240 and measures 320x420.
    /// </summary>
    public void ResizeGUI ()
    {
        if (Screen.width > 480 && Screen.height > 480)
        {
            firstTimeMenuBoxRect = new Rect(Screen.width / 2 - 175,Screen.height / 2 - 105, 360, 210);
            firstTimeMenuRestoreButtonRect = new Rect(Screen.width / 2 - (160), Screen.height / 2 + 10, 160, 84);
            firstTimeMenuMenuButtonRect = new Rect(Screen.width / 2 + 10, Screen.height / 2 + 10, 160, 84);
            
            mainMenuTitleRect = new Rect(Screen.width / 2 - (256), 0, 512, 200);
            mainMenuBoxRect = new Rect(Screen.width / 2 - (155), Screen.height / 2 - (160), 320, 420);
            mainMenuStartGameButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 130, 240, 84);
            mainMenuOptionsButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 130 + 84 + 10, 240, 84);
            mainMenuRulesButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 130 + 188, 240, 84);
            mainMenuQuitButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 130 + 282, 240, 84);
            mainMenuCreditsButtonRect = new Rect(Screen.width - 84 - 20, Screen.height - 84 - 20, 84, 84);
            mainMenuLanguageFRButtonRect = new Rect(20, Screen.height - 84 - 20, 84, 84);
            mainMenuLanguageENGButtonRect = new Rect(114, Screen.height - 84 - 20, 84, 84);

            // In portrait the buy button sits above the menu box at half the box's y. In landscape
            // it is centred around half the box's x. For example, on a high-tier 1280x800 screen
            // the box x is 485, so the button x is 242.5-120=122.5.
            if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                mainMenuBuyButtonRect = new Rect(Screen.width / 2 - 115, mainMenuBoxRect.y/2, 240, 84);
            }
            else
            {
                mainMenuBuyButtonRect = new Rect(mainMenuBoxRect.x/2-120, Screen.height / 2 - 130, 240, 84);
            } 
            
            cantMakePaymentMenuBoxRect = new Rect(Screen.width / 2 - (145), Screen.height / 2 - 100, 300, 200);
            cantMakePaymentMenuBackButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2, 240, 84);
            
            waitingForProductMenuBoxRect = new Rect(Screen.width / 2 - (145), Screen.height / 2 - 100, 300, 200);
            
            descriptionMenuBoxRect = new Rect(Screen.width  / 2 - (145), Screen.height / 2 - (160), 360, 320);
            descriptionMenuDescriptionLabelRect = new Rect(Screen.width / 2 - (125), Screen.height / 2 - 70, 320, 200);
            descriptionMenuPriceLabelRect =  new Rect(Screen.width / 2 - (125), Screen.height / 2 + 20 , 320, 40);
            descriptionMenuCancelButtonRect = new Rect(Screen.width / 2 - (130), Screen.height / 2 + 60, 160, 84);
            descriptionMenuAcceptButtonRect = new Rect(Screen.width / 2 + 40,    Screen.height / 2 + 60, 160, 84);
            
            newGameBoxRect = new Rect(Screen.width / 2 - 240, Screen.height / 2 - 310,480, 620);
            newGameModeBoxRect = new Rect(Screen.width / 2 - 220, Screen.height / 2 - 250, 440, 130);
            newGamePlayersBoxRect = new Rect(Screen.width / 2 - 220, Screen.height / 2 - 110, 440, 300);
            
            newGameModeToolbarRect = new Rect(Screen.width / 2 - 150, (Screen.height / 2 - 250)+50,400,40);
            newGameModeFBLabelRect = new Rect(Screen.width / 2 - 251, (Screen.height / 2 - 250)+100,500,20);
            newGameModeLMSLabelRect = new Rect(Screen.width / 2 - 245, (Screen.height / 2 - 250)+100,500,20);

            newGamePlayersWhiteLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 120)+68+4,100,20);
            newGamePlayersWhiteToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 120)+68,300,40);
            newGamePlayersGreyLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 120)+204+4,100,20);
            newGamePlayersGreyToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 120)+204,300,40);
            newGamePlayersBlackLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 120)+136+4,100,20);
            newGamePlayersBlackToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 120)+136,300,40);
            
            newGamePlayersAIDifficultyLabelRect = new Rect(Screen.width / 2 - 240, (Screen.height / 2 - 120)+272+5,250,20);
            newGamePlayersAIEasyLabelRect = new Rect(Screen.width / 2 - 50, (Screen.height / 2 - 120)+272 -20,100,20);
            newGamePlayersAIMediumLabelRect = new Rect(Screen.width / 2 + 37, (Screen.height / 2 - 120)+272-20,100,20);
            newGamePlayersAIHardLabelRect = new Rect(Screen.width / 2 + 125, (Screen.height / 2 - 120)+272-20,100,20);
            newGamePlayersAIDifficultySliderRect = new Rect(Screen.width / 2, (Screen.height / 2 - 120)+272+12,180,20);

            newGamePlayButtonRect = new Rect(Screen.width / 2 + 10,(Screen.height / 2 - 120)+320, 210, 84);
            newGameReturnButtonRect = new Rect(Screen.width / 2 - 220, (Screen.height / 2 - 120) +320, 210, 84);

            rulesMenuBoxRect = new Rect(Screen.width / 2 - 225, Screen.height / 2 - 90, 450, 200);
            rulesMenuNoButtonRect = new Rect(Screen.width / 2 - (210), Screen.height / 2 + 10, 210, 84);
            rulesMenuYesButtonRect = new Rect(Screen.width / 2, Screen.height / 2 + 10, 210, 84);

            creditsMenuBoxRect = new Rect(Screen.width / 2 - 240, Screen.height / 2 - 310, 480, 620);
            // Puts the return button 110 pixels above the bottom edge of the credits box.
            creditsMenuReturnButtonRect = new Rect(Screen.width / 2 - (115), creditsMenuBoxRect.y + creditsMenuBoxRect.height - 110, 240, 84);
            // The scroll view is inset 40 pixels from the left and 60 from the top of the box, and
            // is 160 pixels shorter than the box, which leaves room for the title and the return
            // button.
            creditsMenuScrollViewRect = new Rect(creditsMenuBoxRect.x + 40,creditsMenuBoxRect.y + 60,creditsMenuBoxRect.width - 40, creditsMenuBoxRect.height - 160);
            creditsMenuSecondPartLabelYPos = 130;
            scrollViewLength = 800;
        }
        else if (Screen.width > 480 || Screen.height > 480)
        {
            // Medium tier: exactly one screen side exceeds 480, such as 800x480. The main menu and
            // new game panels are more compact here, and the corner buttons are 64 pixels.
            firstTimeMenuBoxRect = new Rect(Screen.width / 2 - (175), Screen.height / 2 - 105, 360, 210);
            firstTimeMenuRestoreButtonRect = new Rect(Screen.width / 2 - (160), Screen.height / 2 + 10, 160, 84);
            firstTimeMenuMenuButtonRect = new Rect(Screen.width / 2 + 10, Screen.height / 2 + 10, 160, 84);
            
            mainMenuTitleRect = new Rect(Screen.width / 2 - (220), 0, 440, 200);
            mainMenuBoxRect = new Rect(Screen.width / 2 - (155), Screen.height / 2 - (140), 320, 380);
            mainMenuStartGameButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 120, 240, 84);
            mainMenuOptionsButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 120 + 84, 240, 84);
            mainMenuRulesButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 120 + 168, 240, 84);
            mainMenuQuitButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2 - 120 + 252, 240, 84);
            mainMenuCreditsButtonRect = new Rect(Screen.width - 84, Screen.height - 84, 64, 64);
            mainMenuLanguageFRButtonRect = new Rect(20, Screen.height - 84, 64, 64);
            mainMenuLanguageENGButtonRect = new Rect(104, Screen.height - 84, 64, 64);

            if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                mainMenuBuyButtonRect = new Rect(Screen.width / 2 - 115, mainMenuBoxRect.y/2, 240, 84);
            }
            else
            {
                mainMenuBuyButtonRect = new Rect(mainMenuBoxRect.x/2-120, Screen.height / 2 - 120, 240, 84);
            } 
            
            cantMakePaymentMenuBoxRect = new Rect(Screen.width / 2 - (145), Screen.height / 2 - 100, 300, 200);
            cantMakePaymentMenuBackButtonRect = new Rect(Screen.width / 2 - 115, Screen.height / 2, 240, 84);
            
            waitingForProductMenuBoxRect = new Rect(Screen.width / 2 - (145), Screen.height / 2 - 100, 300, 200);
            
            descriptionMenuBoxRect = new Rect(Screen.width  / 2 - (145), Screen.height / 2 - (160), 360, 320);
            descriptionMenuDescriptionLabelRect = new Rect(Screen.width / 2 - (125), Screen.height / 2 - 70, 320, 200);
            descriptionMenuPriceLabelRect =  new Rect(Screen.width / 2 - (125), Screen.height / 2 + 20 , 320, 40);
            descriptionMenuCancelButtonRect = new Rect(Screen.width / 2 - (130), Screen.height / 2 + 60, 160, 84);
            descriptionMenuAcceptButtonRect = new Rect(Screen.width / 2 + 40,    Screen.height / 2 + 60, 160, 84);
            
            newGameBoxRect = new Rect(Screen.width / 2 - 240, Screen.height / 2 - 240, 480, 480);
            newGameModeBoxRect = new Rect(Screen.width / 2 - 220, Screen.height / 2 - 190, 440, 100);
            newGamePlayersBoxRect = new Rect(Screen.width / 2 - 220, Screen.height / 2 - 80, 440, 210);
            
            newGameModeToolbarRect = new Rect(Screen.width / 2 - 150, (Screen.height / 2 - 190)+30,400,40);
            newGameModeFBLabelRect = new Rect(Screen.width / 2 - 251, (Screen.height / 2 - 190)+70,500,20);
            newGameModeLMSLabelRect = new Rect(Screen.width / 2 - 245, (Screen.height / 2 - 190)+70,500,20);

            newGamePlayersWhiteLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 90)+42+4,100,20);
            newGamePlayersWhiteToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 90)+42,300,40);
            newGamePlayersGreyLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 90)+126+4,100,20);
            newGamePlayersGreyToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 90)+126,300,40);
            newGamePlayersBlackLabelRect = new Rect(Screen.width / 2 - 210, (Screen.height / 2 - 90)+84+4,100,20);
            newGamePlayersBlackToolbarRect = new Rect(Screen.width / 2 - 90, (Screen.height / 2 - 90)+84,300,40);
            
            newGamePlayersAIDifficultyLabelRect = new Rect(Screen.width / 2 - 240, (Screen.height / 2 - 90)+168+18,250,20);
            newGamePlayersAIEasyLabelRect = new Rect(Screen.width / 2 - 50, (Screen.height / 2 - 90)+168 -6,100,20);
            newGamePlayersAIMediumLabelRect = new Rect(Screen.width / 2 + 37, (Screen.height / 2 - 90)+168-6,100,20);
            newGamePlayersAIHardLabelRect = new Rect(Screen.width / 2 + 125, (Screen.height / 2 - 90)+168-6,100,20);
            newGamePlayersAIDifficultySliderRect = new Rect(Screen.width / 2, (Screen.height / 2 - 90)+168+24,180,20);

            newGamePlayButtonRect = new Rect(Screen.width / 2 + 10,(Screen.height / 2 - 90)+210+20, 210, 84);
            newGameReturnButtonRect = new Rect(Screen.width / 2 - 220, (Screen.height / 2 - 90) +210+20, 210, 84);

            rulesMenuBoxRect = new Rect(Screen.width / 2 - 225, Screen.height / 2 - 90, 450, 200);
            rulesMenuNoButtonRect = new Rect(Screen.width / 2 - (210), Screen.height / 2 + 10, 210, 84);
            rulesMenuYesButtonRect = new Rect(Screen.width / 2, Screen.height / 2 + 10, 210, 84);

            creditsMenuBoxRect = new Rect(Screen.width / 2 - 240, Screen.height / 2 - 240, 480, 480);
            creditsMenuReturnButtonRect = new Rect(Screen.width / 2 - (115), creditsMenuBoxRect.y + creditsMenuBoxRect.height - 110, 240, 84);
            creditsMenuScrollViewRect = new Rect(creditsMenuBoxRect.x + 20,creditsMenuBoxRect.y + 50,creditsMenuBoxRect.width - 20, creditsMenuBoxRect.height - 150);
            creditsMenuSecondPartLabelYPos = 110;
            scrollViewLength = 700;
        }
        else
        {
            // Low tier: neither side exceeds 480. Buttons shrink to 58 pixels high, and the popups
            // shrink to match the low-resolution skin.
            firstTimeMenuBoxRect = new Rect(Screen.width / 2 - (140), Screen.height / 2 - 70, 280, 140);
            firstTimeMenuRestoreButtonRect = new Rect(Screen.width / 2 - (125), Screen.height / 2, 120, 58);
            firstTimeMenuMenuButtonRect = new Rect(Screen.width / 2 + 5, Screen.height / 2, 120, 58);
            
            mainMenuTitleRect = new Rect(Screen.width / 2 - (160), -10, 320, 100);
            mainMenuBoxRect = new Rect(Screen.width / 2 - 105, Screen.height / 2 - (110), 220, 270);
            mainMenuStartGameButtonRect = new Rect(Screen.width / 2 - 85, Screen.height / 2 - 90, 180, 58);
            mainMenuOptionsButtonRect = new Rect(Screen.width / 2 - 85, Screen.height / 2 - 90 + 58, 180, 58);
            mainMenuRulesButtonRect = new Rect(Screen.width / 2 - 85, Screen.height / 2 - 90 + 116, 180, 58);
            mainMenuQuitButtonRect = new Rect(Screen.width / 2 - 85, Screen.height / 2 - 90 + 174, 180, 58);
            mainMenuCreditsButtonRect = new Rect(Screen.width - 64, Screen.height - 64, 54, 54);
            mainMenuLanguageFRButtonRect = new Rect(10, Screen.height - 64, 54, 54);
            mainMenuLanguageENGButtonRect = new Rect(74, Screen.height - 64, 54, 54);

            if(Screen.orientation == ScreenOrientation.Portrait || Screen.orientation == ScreenOrientation.PortraitUpsideDown)
            {
                mainMenuBuyButtonRect = new Rect(Screen.width / 2 - 85, mainMenuBoxRect.y/2, 180, 58);
            }
            else
            {
                mainMenuBuyButtonRect = new Rect(mainMenuBoxRect.x/2-65, Screen.height / 2 - 90, 140, 58);
            }
            
            cantMakePaymentMenuBoxRect = new Rect(Screen.width / 2 - (115), Screen.height / 2 - 70, 240, 140);
            cantMakePaymentMenuBackButtonRect = new Rect(Screen.width / 2 - 85, Screen.height / 2, 180, 58);
            
            waitingForProductMenuBoxRect = new Rect(Screen.width / 2 - 85, Screen.height / 2 - 50, 180, 100);
            
            descriptionMenuBoxRect = new Rect(Screen.width  / 2 - (145), Screen.height / 2 - (120), 280, 240);
            descriptionMenuDescriptionLabelRect = new Rect(Screen.width / 2 - (125), Screen.height / 2 - 70, 240, 200);
            descriptionMenuPriceLabelRect =  new Rect(Screen.width / 2 - (125), Screen.height / 2 + 15 , 240, 40);
            descriptionMenuCancelButtonRect = new Rect(Screen.width / 2 - (130), Screen.height / 2 + 50, 120, 58);
            descriptionMenuAcceptButtonRect = new Rect(Screen.width / 2,    Screen.height / 2 + 50, 120, 58);
            
            newGameBoxRect = new Rect(Screen.width / 2 - 165, Screen.height / 2 - 165, 330, 330);
            newGameModeBoxRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 130, 300, 70);
            newGamePlayersBoxRect = new Rect(Screen.width / 2 - 150, Screen.height / 2 - 50, 300, 150);
            
            newGameModeToolbarRect = new Rect(Screen.width / 2 - 100, (Screen.height / 2 - 130)+20,240,40);
            newGameModeFBLabelRect = new Rect(Screen.width / 2 - 251, (Screen.height / 2 - 130)+45,500,20);
            newGameModeLMSLabelRect = new Rect(Screen.width / 2 - 250, (Screen.height / 2 - 130)+45,500,20);
            
            newGamePlayersWhiteLabelRect = new Rect(Screen.width / 2 - 155, (Screen.height / 2 - 55)+30+3,100,20);
            newGamePlayersWhiteToolbarRect = new Rect(Screen.width / 2 - 60, (Screen.height / 2 - 55)+30,220,40);
            newGamePlayersGreyLabelRect = new Rect(Screen.width / 2 - 155, (Screen.height / 2 - 55)+90+3,100,20);
            newGamePlayersGreyToolbarRect = new Rect(Screen.width / 2 - 60, (Screen.height / 2 - 55)+90,220,40);
            newGamePlayersBlackLabelRect = new Rect(Screen.width / 2 - 155, (Screen.height / 2 - 55)+60+3,100,20);
            newGamePlayersBlackToolbarRect = new Rect(Screen.width / 2 - 60, (Screen.height / 2 - 55)+60,220,40);
            
            newGamePlayersAIDifficultyLabelRect = new Rect(Screen.width / 2 - 205, (Screen.height / 2 - 55)+120+10,250,20);
            newGamePlayersAIEasyLabelRect = new Rect(Screen.width / 2 - 55, (Screen.height / 2 - 55)+120 -7,100,20);
            newGamePlayersAIMediumLabelRect = new Rect(Screen.width / 2 + 5, (Screen.height / 2 - 55)+120-7,100,20);
            newGamePlayersAIHardLabelRect = new Rect(Screen.width / 2 + 70, (Screen.height / 2 - 55)+120-7,100,20);
            newGamePlayersAIDifficultySliderRect = new Rect(Screen.width / 2, (Screen.height / 2 - 55)+120+13,120,20);

            newGamePlayButtonRect = new Rect(Screen.width / 2 + 2, (Screen.height / 2 - 55)+150+5, 150, 52);
            newGameReturnButtonRect = new Rect(Screen.width / 2 - 153, (Screen.height / 2 - 55) +150+5, 150, 52);

            rulesMenuBoxRect = new Rect(Screen.width / 2 - 130, Screen.height / 2 - 65, 260, 130);
            rulesMenuNoButtonRect = new Rect(Screen.width / 2 - 118, Screen.height / 2, 120, 52);
            rulesMenuYesButtonRect = new Rect(Screen.width / 2 - 2, Screen.height / 2, 120, 52);

            creditsMenuBoxRect = new Rect(Screen.width / 2 - 165, Screen.height / 2 - 165, 330, 330);
            creditsMenuReturnButtonRect = new Rect(Screen.width / 2 - (85), creditsMenuBoxRect.y + creditsMenuBoxRect.height - 72, 180, 58);
            creditsMenuScrollViewRect = new Rect(creditsMenuBoxRect.x + 20,creditsMenuBoxRect.y + 35,creditsMenuBoxRect.width - 20, creditsMenuBoxRect.height - 96);
            creditsMenuSecondPartLabelYPos = 80;
            scrollViewLength = 550;
        }
        // Every resize is passed on, so the credits scroll view and the options menu stay in step
        // with this menu, including resizes triggered from FixedUpdate.
        scrollViewUpdater.myScrollViewRect = creditsMenuScrollViewRect;
        optionsMenu.ResizeGUI();
    }
    
    /// <summary>
    /// Coroutine that yields until the asynchronous load of the "Game" scene completes and then
    /// logs. Update loads the scene through Application.LoadLevel instead.
    /// </summary>
    public IEnumerator LoadLevel ()
    {
        yield return Application.LoadLevelAsync("Game");
        Debug.Log("yeepee");
    }
    
    void OnGUI ()
    {
        // The skin is reassigned on every GUI pass, so a size change takes effect without a
        // separate call.
        if(Screen.width > 480 && Screen.height > 480)
        {
            GUI.skin = highResGuiSkin;
        }
        else if(Screen.width > 480 || Screen.height > 480)
        {
            GUI.skin = medResGuiSkin;
        }
        else
        {
            GUI.skin = lowResGuiSkin;
        }

        // While the game scene is loading, only the loading box (loc[24]) is drawn, and nothing
        // else can be clicked.
        if(startGame)
        {
            GUI.Box(new Rect(Screen.width / 2 - 165,Screen.height / 2 - 90, 330, 180),loc[24], "LoadingBox");
            return;
        }

        // While the options screen is up, this menu draws nothing at all.
        if(optionsMenu.displayOptions)
        {
            return;
        }

        //Credits menu
        if(creditsMenu)
        {
            GUI.Box(creditsMenuBoxRect,loc[22]);
            
            // The scroll position comes from scrollViewUpdater.yPos on every pass rather than from
            // the value BeginScrollView returns. The content is as tall as scrollViewLength.
            GUI.BeginScrollView(creditsMenuScrollViewRect,new Vector2(0,scrollViewUpdater.yPos),new Rect(0,0,creditsMenuScrollViewRect.width, scrollViewLength));
            // Both labels are 15 pixels narrower than the view. The second label starts at
            // creditsMenuSecondPartLabelYPos, so its text begins below the first.
            GUI.Label(new Rect(0, 0, creditsMenuScrollViewRect.width - 15, scrollViewLength), creditsStartFile.text, "clippingCenteredLabel");
            GUI.Label(new Rect(0, creditsMenuSecondPartLabelYPos, creditsMenuScrollViewRect.width - 15, scrollViewLength), creditsEndFile.text, "clippingLabel");
            GUI.EndScrollView();
            
            if(GUI.Button(creditsMenuReturnButtonRect, loc[23]))
            {
                creditsMenu = false;
            }
        }
        
        //Rules menu
        else if(rulesMenu)
        {
            GUI.Box(rulesMenuBoxRect,loc[4]);
            if(GUI.Button(rulesMenuYesButtonRect, loc[5]))
            {
                Application.OpenURL("http://www.boardgame-rules.example/rules.html");
                rulesMenu = false;
            }
            if(GUI.Button(rulesMenuNoButtonRect, loc[6]))
            {
                rulesMenu = false;
            }
        }
        
        //New game menu
        else if(newGameMenu)
        {
            // The new game panel. In the free version each control is drawn grey and its value is
            // then overwritten, so clicks on it have no lasting effect.
            GUI.Box(newGameBoxRect,loc[7]);
            GUI.Box(newGameModeBoxRect,loc[8],"SubCategoryBox");

            // Disabled for free version.
            if(isFreeVersion)
                GUI.color = Color.grey;
            
            // GUI.Toolbar returns the selected index, and storing it back into gameModeValue keeps
            // the choice from one GUI pass to the next.
            gameModeValue = GUI.Toolbar(newGameModeToolbarRect,gameModeValue,gameModesStrings,"toggle");

            // Force the second game mode
            if(isFreeVersion)
            {
                // Free version: the mode is always 1, which the Play button turns into FirstBlood.
                gameModeValue = 1;
                GUI.color = Color.white;
            }

            // Shows the description for the chosen mode: loc[11] for mode 0 and loc[12] for mode
            // 1.
            if(gameModeValue ==0)
                GUI.Label(newGameModeLMSLabelRect, loc[11]);
            else if(gameModeValue == 1)
                GUI.Label(newGameModeFBLabelRect, loc[12]);
            
            GUI.Box(newGamePlayersBoxRect,loc[13],"SubCategoryBox");
            // The army names come from optionsMenu arrays of four entries filled by
            // ChangeLanguage, so optionsMenu.skinValue must be between 0 and 3.
            GUI.Label(newGamePlayersWhiteLabelRect, optionsMenu.whiteArmyName[optionsMenu.skinValue]+loc[72]);
            GUI.Label(newGamePlayersGreyLabelRect, optionsMenu.greyArmyName[optionsMenu.skinValue]+loc[72]);
            GUI.Label(newGamePlayersBlackLabelRect, optionsMenu.blackArmyName[optionsMenu.skinValue]+loc[72]);

            // Disabled for free version.
            if(isFreeVersion)
                GUI.color = Color.grey;
            
            // The seats are drawn in the order white, grey, black, while the Play button stores
            // them in aiPlayers in the order white, black, grey.
            whitePlayerValue = GUI.Toolbar(newGamePlayersWhiteToolbarRect,whitePlayerValue,playersStrings,"toggle");
            greyPlayerValue = GUI.Toolbar(newGamePlayersGreyToolbarRect,greyPlayerValue,playersStrings,"toggle");
            blackPlayerValue = GUI.Toolbar(newGamePlayersBlackToolbarRect,blackPlayerValue,playersStrings,"toggle");

            if(isFreeVersion)
            {
                // Grey and black are always AI players
                greyPlayerValue = 1;
                blackPlayerValue = 1;
                GUI.color = Color.white;
            }

            // The difficulty slider and its labels appear only when at least one seat is AI.
            if(whitePlayerValue == 1 || greyPlayerValue == 1 || blackPlayerValue == 1)
            {

                // Disabled for free version.
                if(isFreeVersion)
                    GUI.color = Color.grey;

                aiDifficultyValue = GUI.HorizontalSlider(newGamePlayersAIDifficultySliderRect, aiDifficultyValue, 0f, 2f);
            
                // Force difficulty at easy.
                if(isFreeVersion)
                {
                    aiDifficultyValue = 0;
                    GUI.color = Color.white;
                }

                // Snaps the slider to 0, 1 or 2. Math.Round rounds halves to even, so 0.5 becomes
                // 0, 1.5 becomes 2, and 1.4 becomes 1.
                aiDifficultyValue = (float)Math.Round(aiDifficultyValue);
                GUI.Label(newGamePlayersAIDifficultyLabelRect,loc[14]);

                // Disabled for free version.
                if(isFreeVersion)
                    GUI.color = Color.grey;

                GUI.Label(newGamePlayersAIEasyLabelRect,loc[15]);
                GUI.Label(newGamePlayersAIMediumLabelRect,loc[16]);
                GUI.Label(newGamePlayersAIHardLabelRect,loc[17]);

                // Revert back to normal color.
                if(isFreeVersion)
                    GUI.color = Color.white;
            }
            
            
            // Not everyone can be an AI: set white as human.
            if(whitePlayerValue == 1 && blackPlayerValue == 1 && greyPlayerValue == 1)
                whitePlayerValue = 0;

            
            // Copies the menu choices into NewGameParameters. Toolbar value 1 means an AI seat,
            // and every AI seat gets the same rounded difficulty.
            if(GUI.Button(newGamePlayButtonRect,loc[18]))
            {   
                if(gameModeValue == 0)
                    newGameParameters.gameMode = E_GameMode.LastManStanding;
                else
                    newGameParameters.gameMode = E_GameMode.FirstBlood;
                
                newGameParameters.aiPlayers[0] = whitePlayerValue == 1 ? true : false;
                newGameParameters.aiPlayers[1] = blackPlayerValue == 1 ? true : false;
                newGameParameters.aiPlayers[2] = greyPlayerValue == 1 ? true : false;

                // When every seat is human, only aiDifficulties[0] is written, as -1, and slots 1
                // and 2 keep the values they already held.
                if(whitePlayerValue == 0 && greyPlayerValue == 0 && blackPlayerValue == 0)
                {
                    newGameParameters.aiDifficulties[0] = -1;
                }
                else
                {
                    newGameParameters.aiDifficulties[0] = (int)aiDifficultyValue;
                    newGameParameters.aiDifficulties[1] = (int)aiDifficultyValue;
                    newGameParameters.aiDifficulties[2] = (int)aiDifficultyValue;
                }
                
                newGameParameters.isFreeVersion = isFreeVersion;
                
                // Hands control to Update, which loads the "Game" scene, while this method draws
                // only the loading box from then on.
                startGame = true;
            }
            if(GUI.Button(newGameReturnButtonRect,loc[19]))
            {
                newGameMenu = false;
            }
        }

        //First time
        else if(firstTime)
        {
            // Shown only on the first launch. The restore button starts the same billing handshake
            // as the buy button, but with the restoration flag raised and the start time recorded
            // for the 10-second timeout.
            GUI.Box(firstTimeMenuBoxRect,loc[81]);
            if(GUI.Button(firstTimeMenuRestoreButtonRect,loc[82]))
            {
                //Run the android restore process
                IABAndroid.init(publicKey);
                waitingForTransactionRestoration = true;
                waitingForBillingSupportedEventFired = true;
                firstTime = false;
                waitingForTransactionRestorationStartTime = Time.time;
            }
            if(GUI.Button(firstTimeMenuMenuButtonRect,loc[70]))
            {
                firstTime = false;
            }
        }

        else if(purchaseCancelled)
        {
            // Dismissing the cancel panel stores the free version again, both in this field and in
            // PlayerPrefs.
            GUI.Box(cantMakePaymentMenuBoxRect,loc[85]);
            if(GUI.Button(cantMakePaymentMenuBackButtonRect,loc[69]))
            {
                Debug.Log("Free version reset to 1");
                purchaseCancelled = false;
                isFreeVersion = true;
                PlayerPrefs.SetInt("isFreeVersion", 1);
            }
        }
        else if(waitingForTransactionRestoration)
        {
            // Stays up until Update ends the restoration, whether it finishes or times out.
            GUI.Box(waitingForProductMenuBoxRect,loc[83],"LoadingBox");
        }
        else if(purchasesRestorationSuccessful)
        {
            // The billing service is stopped only when the player dismisses the restoration
            // result, whether it succeeded or failed.
            GUI.Box(cantMakePaymentMenuBoxRect,loc[79]);
            if(GUI.Button(cantMakePaymentMenuBackButtonRect,loc[69]))
            {
                purchasesRestorationSuccessful = false;
                IABAndroid.stopBillingService(); 
            }
        }
        else if(purchasesRestorationFailed)
        {
            GUI.Box(cantMakePaymentMenuBoxRect,loc[80]);
            if(GUI.Button(cantMakePaymentMenuBackButtonRect,loc[69]))
            {
                purchasesRestorationFailed = false;
                IABAndroid.stopBillingService(); 
            }
        }
        //Cant make an in app purchase
        else if(cantMakePaymentMenu)
        {
            // Raised by Update when the listener reports that billing is not supported.
            GUI.Box(cantMakePaymentMenuBoxRect,loc[74]);
            if(GUI.Button(cantMakePaymentMenuBackButtonRect,loc[19]))
            {
                cantMakePaymentMenu = false;
            }
        }
        
        //Waiting for product response
        else if(waitingForProduct)
        {
            GUI.Box(waitingForProductMenuBoxRect,loc[83],"LoadingBox");
        }
        
        //Description menu
        else if(descriptionMenu)
        {

        }
        
        //Waiting for receipt
        else if(waitingForReceipt)
        {
            // Shown while Update waits for the listener to finish a purchase transaction.
            GUI.Box(waitingForProductMenuBoxRect,loc[77],"LoadingBox");
        }
        
        //Or display error
        else if(purchaseError)
        {
            // Raised by Update when a purchase finishes without either success or a cancel.
            GUI.Box(cantMakePaymentMenuBoxRect,loc[84]);
            if(GUI.Button(cantMakePaymentMenuBackButtonRect,loc[19]))
            {
                purchaseError = false;
            }
        }

        else
        {
            //Normally display the main menu
            GUI.Box(mainMenuBoxRect, string.Empty);
            // The default panel, drawn only when no other panel flag is set.
            GUI.Label(mainMenuTitleRect, titleTexture);

            // The && short-circuits, so the buy button is not drawn at all in the full version.
            // Clicking it only initialises billing; Update carries on from there.
            if(isFreeVersion && GUI.Button(mainMenuBuyButtonRect,loc[73]))
            {
                //Run the android purchase process
                Debug.Log("Android");
                Debug.Log("**************Running GOOGLE Marketplace Test Purchase******************");
                IABAndroid.init(publicKey);
                waitingForBillingSupportedEventFired = true;
            }
            if(GUI.Button(mainMenuStartGameButtonRect,loc[0]))
            {
                newGameMenu = true;
            }
            if(GUI.Button(mainMenuOptionsButtonRect,loc[1]))
            {
                optionsMenu.displayOptions = true;
            }
            if(GUI.Button(mainMenuRulesButtonRect,loc[2]))
            {
                rulesMenu = true;
            }
            if(GUI.Button(mainMenuQuitButtonRect,loc[3]))
            {
                Application.Quit();
            }
            // The credits button has an empty caption, and its look comes from the "CreditsButton"
            // style.
            if(GUI.Button(mainMenuCreditsButtonRect,string.Empty,"CreditsButton"))
            {
                creditsMenu = true;
            }
        }
    }

    /// <summary>
    /// Swaps textures on materials loaded from Resources. The four piece materials get
    /// "Textures/Skins/SkinP" plus the skin number, and the board cell material gets
    /// "Textures/Skins/Skin" plus the number, so skin 2 loads SkinP2 and Skin2. Because these are
    /// the shared material assets, every object rendered with them changes.
    /// </summary>
    public void ChangeSkin(int skin)
    {
        Material pionJ = (Material)Resources.Load("Materials/PionJaune");
        Material pionN = (Material)Resources.Load("Materials/PionNoir");
        Material pionR = (Material)Resources.Load("Materials/PionRouge");
        Material pieces = (Material)Resources.Load("Materials/Pieces");
        
        Texture texP = (Texture)Resources.Load("Textures/Skins/SkinP"+skin);
        pionJ.mainTexture = texP;
        pionN.mainTexture = texP;
        pionR.mainTexture = texP;
        pieces.mainTexture = texP;

        Material caseDamier = (Material)Resources.Load("Materials/Cases");
        Texture texC = (Texture)Resources.Load("Textures/Skins/Skin"+skin);
        caseDamier.mainTexture = texC;
    }
    
    /// <summary>
    /// Loads the credits and localisation files whose names end with the language suffix, then
    /// rebuilds every caption array from fixed line indices. Indices 9 and 10 fill the mode
    /// toolbar, 20 and 21 fill the seat toolbars, and 25 to 42 fill optionsMenu's army names, skin
    /// names and toolbar captions.
    /// </summary>
    public void ChangeLanguage(string language)
    {
        creditsStartFile = (TextAsset)Resources.Load("loc/CreditsStart"+language);
        creditsEndFile = (TextAsset)Resources.Load("loc/CreditsEnd"+language);

        locFile = (TextAsset)Resources.Load("loc/loc"+language);
        // Each line of the file becomes one entry, so the order of lines in every language file
        // must match the fixed indices used here and in OnGUI.
        loc = locFile.text.Split('\n');

        gameModesStrings = new string[2] {loc[9],loc[10]};
        playersStrings = new string[2] {loc[20],loc[21]};
        
        // Writes directly into optionsMenu, so a language change also renames the armies and skins
        // shown on the new game panel and in the options menu.
        optionsMenu.whiteArmyName = new string[4] {loc[25],loc[26],loc[27],loc[28]};
        optionsMenu.blackArmyName = new string[4] {loc[29],loc[30],loc[31],loc[32]};
        optionsMenu.greyArmyName = new string[4] {loc[33],loc[34],loc[35],loc[36]};
        optionsMenu.skinStrings = new string[4] {loc[37],loc[38],loc[39],loc[40]};
        optionsMenu.toolbarsStrings = new string[2] {loc[41],loc[42]};
    }
}
