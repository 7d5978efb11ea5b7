/*
 * Holds the scene references for one visual theme and is listed in MenuController.Themes, where it
 * is found by ThemeCategory. It gathers the single-player panels, play widgets, result screen,
 * star colors and price, together with the multiplayer panels and text for per-turn and final
 * results. MenuController and TurnMan both read these fields from the active theme.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class Theme
{

    /// <summary>
    /// The root object that SelectTheme turns on for this theme while turning off every other
    /// theme's root.
    /// </summary>
    public GameObject Holder;
    [Header("Main Menu is the 'quick/friends menu' in MULTI.")]
    public GameObject MainMenu;
    public GameObject SinglePlay;
    public GameObject CategorySelect;
    public GameObject ThemeSelectorBackground;


    public Dropdown CategoryDropdown;
    public Button BeginSinglePlayButton;
    public Text CategoryDisplay;

    public GameObject[] HangmanParts;
    public GameObject LetterPrefab;
    public GameObject[] Keyboard;
    public Transform LetterParent;
    public Text HintButtonText;
    public Text TimeCounter;

    public GameObject ResultScreen;
    public Text ResultScreen_Result;
    /// <summary>
    /// StarClassifier writes indexes 0 to 2, so this needs at least three images.
    /// </summary>
    public Image[] Stars;
    public Text ResultScreen_Word;
    public Text ResultScreen_Hint;
    public Button ResultScreen_InfoButton;
    public Color TakenStarColor;
    public Color NotTakenStarColor;
    /// <summary>
    /// Compared as an int with the theme ids kept in PlayerDat.ActiveTheme and ThemeList.
    /// </summary>
    public ThemeType ThemeCategory;
    /// <summary>
    /// The hint cost that BuyTheme checks and deducts.
    /// </summary>
    public int Price;

    [Header("MULTIPLAYER")]
    public InputField MyName;
    public InputField MyName_FriendsPlay;
    public InputField FriendName;
    public GameObject QuickMatchPanel;
    public GameObject FriendsPlayPanel;
    public GameObject ConnectingPanel;
    public GameObject KeyboardAvoider;
    public GameObject KeyboardAvoiderExternalText;
    /// <summary>
    /// TurnMan passes this flag to MultiHangman.ChangeStateOfKeyboardAvoider.
    /// </summary>
    public bool KeyboardComplex;
    public GameObject MultiPartialResultScreen;
    public Text PlayerOneName;
    public Text PlayerTwoName;
    public Text PlayerOneScore;
    public Text PlayerTwoScore;
    public Text ResultScreen_CountDown;

    [Header("MULTIPLAYER LOSER SCREEN")]
    public GameObject OverallLoseScreen;
    public Text WinnerName;
    public Text WinnerStars;
    public Text YourStars_Lose;

    [Header("MULTIPLAYER WINNER SCREEN")]
    public GameObject OverallWinScreen;
    public Text YourName;
    public Text YourStars_Win;
    public Text LoserStars;

    [Header("MULTIPLAYER TIE SCREEN")]
    public GameObject OverallTieScreen;
    public Text YourStars_Tie;
    public Text OppStars_Tie;
}
