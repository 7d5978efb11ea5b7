/*
 * Plays the hangman rounds of a two-player match. BeginNextTurn takes the next word, rebuilds one
 * letter slot per character under LetterParent and rewires every keyboard button to PressLetter.
 * Correct letters fill matching slots, and wrong ones add a hangman part. A completed word is
 * scored in stars by how few hints it used. Scores go to FakeMulti or to TurnMan, depending on
 * RM_MultiMenu.FakeMulti, and a full hangman reports zero stars the same way. ShowFinalResults
 * compares totals and grants bonus hints on a win or tie.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using TheNextFlow.UnityPlugins;

public class MultiHangman : MonoBehaviour
{
    /// <summary>
    /// Filled by FakeMulti.WordResult; Key holds the category and Value the word to guess.
    /// </summary>
    public List<CustomDictionary> WordList = new List<CustomDictionary>();
    [HideInInspector]
    public int Index = -1;

    /// <summary>
    /// Count of hangman parts shown for this word, which is also the index of the next part to
    /// show.
    /// </summary>
    int hangCount = 0;
    /// <summary>
    /// Hints the player owns, mirrored into PlayerDat.HintCount when spent.
    /// </summary>
    int hintCount = 0;
    /// <summary>
    /// Hints spent on the current word; each one lowers that word's star score.
    /// </summary>
    int usedHintCount = 0;
    [HideInInspector]
    public int TotalStars = 0;

    RM_MultiMenu menuController;
    FakeMulti fakeMulti;

    public string Word;
    public string Category;

    /// <summary>
    /// Only feeds the on-screen TimeCounter; this class ends no turn when it reaches zero.
    /// </summary>
    private float remainingTurnTime = 60;
    public bool CountTurnStopTimes = false;
    /// <summary>
    /// Five-second countdown shown on the result screen while CountTurnStopTimes is set.
    /// </summary>
    private float remainingTurnStopTime = 5;

    void Awake()
    {
        menuController = FindObjectOfType<RM_MultiMenu>();

        hintCount = PlayerDat.HintCount;
        // fakeMulti is looked up only in simulated-opponent mode; otherwise it stays null and
        // results go to turnMan.
        if (menuController.FakeMulti)
            fakeMulti = FindObjectOfType<FakeMulti>();
    }

    public void ResetScene()
    {
        remainingTurnTime = 60;
        CountTurnStopTimes = false;
        remainingTurnStopTime = 5;
        TotalStars = 0;

        hangCount = 0;
        hintCount = PlayerDat.HintCount;
        usedHintCount = 0;
    }

    public void UpdateUI()
    {
        menuController.ActiveTheme.HintButtonText.text = string.Format("{0}({1})",Strings.HINT, hintCount.ToString());
        remainingTurnTime = 60;
    }

    #region Turn Stuff
    public void SelectNextWord()
    {
        // Advances before reading, so Index names the word currently being played.
        Index++;
        Word = WordList[Index].Value;
        Category = WordList[Index].Key;
        menuController.ActiveTheme.CategoryDisplay.text = string.Format("{0}{1}",Strings.CATEGORY, Category);
    }

    public void BeginNextTurn()
    {
        SelectNextWord();
        // Collects every Transform under LetterParent except LetterParent itself, so that
        // destroying them clears the previous word's slots without removing the parent.
        List<Transform> childTransforms = menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Transform>().ToList().Except(new List<Transform> { menuController.ActiveTheme.LetterParent.transform }).ToList();
        childTransforms.ForEach(x => { Destroy(x.gameObject); });

        for (int i = 0; i < Word.Length; i++)
        {
            GameObject obj = Instantiate(menuController.ActiveTheme.LetterPrefab);
            obj.transform.SetParent(menuController.ActiveTheme.LetterParent, false);
            // Spaces get a blank slot instead of "_", so the completion check in PressLetter
            // treats them as already revealed.
            if (Word[i] == ' ')
                obj.GetComponent<Text>().text = " ";
            else
                obj.GetComponent<Text>().text = "_";
        }
        for (int i = 0; i < menuController.ActiveTheme.Keyboard.Length; i++)
        {
            // Copies i so that each listener captures its own key index rather than the shared
            // loop variable.
            int index = i;
            GameObject obj = menuController.ActiveTheme.Keyboard[i];
            obj.SetActive(true);
            // Clearing old listeners first keeps each click to one PressLetter call across turns.
            obj.GetComponent<Button>().onClick.RemoveAllListeners();
            obj.GetComponent<Button>().onClick.AddListener(() => { PressLetter(index); });
        }
        for (int i = 0; i < menuController.ActiveTheme.HangmanParts.Length; i++)
        {
            menuController.ActiveTheme.HangmanParts[i].SetActive(false);
        }

        usedHintCount = 0;
        hangCount = 0;
        UpdateUI();
    }

    public void PressLetter(int keyboardIndex)
    {
        // Reads the letter from the key's own Text and compares it case-insensitively with each
        // character of Word.
        string s = menuController.ActiveTheme.Keyboard[keyboardIndex].GetComponent<Text>().text;
        bool guessedCorrect = false;
        int index = 0;
        foreach (char c in Word.ToList())
        {
            if (c.ToString().ToLowerInvariant() == s.ToLowerInvariant())
            {
                // Relies on the slot Texts under LetterParent appearing in Word's order, one per
                // character, as built in BeginNextTurn.
                menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList()[index].text = s;
                guessedCorrect = true;
            }
            index++;
        }
        // The key is hidden whether or not it matched, so each letter can be tried once per word.
        menuController.ActiveTheme.Keyboard[keyboardIndex].SetActive(false);
        if (!guessedCorrect)
        {
            HangTheManForOnce();
        }
        else
        {
            //check win
            if (menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList().TrueForAll(x => x.text != "_"))
            {
                HashSet<char> uniqueCharacters = new HashSet<char>();
                foreach (char c in Word)
                    uniqueCharacters.Add(c);
                // Example: "apple" has 4 unique characters (a, p, l, e). With one hint, prc is 3/4
                // = 0.75, giving 3 stars; two hints give 0.5 and 2 stars; three give 0.25 and 1
                // star. A space counts as a unique character too.
                float prc = ((uniqueCharacters.Count - usedHintCount) * 1f) / uniqueCharacters.Count;
                int starCount = 0;
                if (prc < 0.35f)
                    starCount = 1;
                else if (prc >= 0.35f && prc < 0.75f)
                    starCount = 2;
                else if (prc >= 0.75f)
                    starCount = 3;

                TotalStars += starCount;
                Debug.Log("MY STARS:" + TotalStars);
                if (!menuController.FakeMulti)
                {
                    //Turn logic
                    menuController.turnMan.DisplayScore(TwoPlayer.Me, TotalStars);
                    menuController.turnMan.MakeSelectionTurn(starCount);
                }
                else
                {
                    fakeMulti.MyMoveFinished(starCount);
                }
            }

        }
    }

    /// <summary>
    /// Shows the part at hangCount. If that was the last part, it reports a zero-star turn before
    /// the count is raised.
    /// </summary>
    public void HangTheManForOnce()
    {
        menuController.ActiveTheme.HangmanParts[hangCount].SetActive(true);
        // Example: with 6 parts, the sixth miss (hangCount 5) triggers the zero-star report.
        if (hangCount + 1 == menuController.ActiveTheme.HangmanParts.Length)
        {
            //Time up.
            if (!menuController.FakeMulti)
                menuController.turnMan.MakeSelectionTurn(0);
            else
                fakeMulti.Screwed();
        }
        hangCount++;
    }

    /// <summary>
    /// Reveals every remaining part from hangCount on and reports a zero-star turn when the last
    /// one is shown. If every part is already shown, the loop does not run and nothing is reported.
    /// </summary>
    public void TimeUp()
    {
        for (int i = hangCount; i < menuController.ActiveTheme.HangmanParts.Length; i++)
        {
            menuController.ActiveTheme.HangmanParts[i].SetActive(true);
            if (i + 1 == menuController.ActiveTheme.HangmanParts.Length)
            {
                //Time up.
                if (!menuController.FakeMulti)
                    menuController.turnMan.MakeSelectionTurn(0);
                else
                    fakeMulti.Screwed();
            }
        }
    }

    /// <summary>
    /// Marks the first starCount entries of Stars as taken and the rest as not taken, then starts
    /// the result-screen countdown in Update. Zero stars reads as WRONG.
    /// </summary>
    public void TurnOverResultScreen(int starCount)
    {
        menuController.ActiveTheme.ResultScreen_Result.text = starCount > 0 ? "CORRECT!" : "WRONG!";
        menuController.ActiveTheme.ResultScreen_Word.text = Strings.ANSWER + Word;
        menuController.ActiveTheme.Stars.ToList().ForEach(x => { x.color = menuController.ActiveTheme.NotTakenStarColor; });
        for (int i = 0; i < starCount; i++)
        {
            menuController.ActiveTheme.Stars[i].color = menuController.ActiveTheme.TakenStarColor;
        }
        CountTurnStopTimes = true;
    }

    #endregion
    #region Hints
    public void GiveThisManAHint()
    {
        if (hintCount <= 0)
        {
            MobileNativePopups.OpenAlertDialog("Out of hints", "You are out of hints now. You can get hints after finishing match.", "OK", null);
            return;
        }

        List<Text> textList = menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList();
        bool keepLooking = true;

        int keyboardIndex = -1;

        // Draws random slot indexes until one still shows "_". If none does, the loop ends after
        // one draw, keyboardIndex stays -1 and no hint is spent.
        while (keepLooking)
        {
            if (!textList.Exists(x => x.text == "_"))
                keepLooking = false;
            int myGuessIndex = Random.Range(0, textList.Count);
            if (textList[myGuessIndex].text == "_")
            {
                //this one is not found, guess it
                string oneLetter = Word.ToList()[myGuessIndex].ToString();
                // Finds the key whose letter matches, ignoring case; this is -1 if no key has it,
                // and then nothing is spent.
                keyboardIndex = menuController.ActiveTheme.Keyboard.ToList().FindIndex(x => x.GetComponent<Text>().text.ToLowerInvariant() == oneLetter.ToLowerInvariant());
                keepLooking = false;
            }
        }

        if (keyboardIndex != -1)
        {

            // The hint is recorded before PressLetter, so a hint that completes the word is
            // counted in that word's star score.
            usedHintCount++;
            PressLetter(keyboardIndex);
            hintCount--;
            menuController.ActiveTheme.HintButtonText.text = string.Format("{0}({1})",Strings.HINT, hintCount);
            PlayerDat.HintCount = hintCount;
        }
    }

    #endregion

    /// <summary>
    /// With complex false, KeyboardAvoider follows activate directly. With complex true, the
    /// avoider takes the opposite state and KeyboardAvoiderExternalText takes activate.
    /// </summary>
    public void ChangeStateOfKeyboardAvoider(bool activate, bool complex =false)
    {
        
        if (!complex)
            menuController.ActiveTheme.KeyboardAvoider.SetActive(activate);
        else
        {
            menuController.ActiveTheme.KeyboardAvoider.SetActive(!activate);
            menuController.ActiveTheme.KeyboardAvoiderExternalText.SetActive(activate);
        }

    }

    /// <summary>
    /// Runs two independent countdowns: the turn clock shown in TimeCounter, and the five-second
    /// result countdown. The result countdown resets itself and switches off when it reaches zero.
    /// </summary>
    void Update()
    {
        if (remainingTurnTime > 0)
        {
            remainingTurnTime -= Time.deltaTime;
            menuController.ActiveTheme.TimeCounter.text = ((int)remainingTurnTime).ToString();
        }
        if (CountTurnStopTimes)
        {
            if (remainingTurnStopTime > 0)
            {
                // The cast truncates, so 4.7 seconds left is shown as 4.
                menuController.ActiveTheme.ResultScreen_CountDown.text = string.Format("{0} {1} ...",Strings.NEXT_TURN_BEGIN, (int)remainingTurnStopTime);
                remainingTurnStopTime -= Time.deltaTime;
            }
            else
            {
                menuController.ActiveTheme.ResultScreen_CountDown.text = string.Format("{0}",Strings.NEXT_TURN_STARTING);
                remainingTurnStopTime = 5;
                CountTurnStopTimes = false;
            }
        }
    }

    /// <summary>
    /// Sets no flag of its own; on a win it adds 10 hints to PlayerDat.HintCount, on a tie 1, and
    /// on a loss none.
    /// </summary>
    internal void ShowFinalResults(string myName, string oppName)
    {
        int myHw = TotalStars;
        // The opponent's total comes from RM_MultiMenu's running sum, fed by SetOpponentStars each
        // turn.
        int opHw = menuController.GetOpponentStars();

        if (myHw > opHw)
        {
            //I win.
            menuController.ActiveTheme.OverallWinScreen.SetActive(true);
            menuController.ActiveTheme.YourName.text = myName;
            menuController.ActiveTheme.YourStars_Win.text = myHw.ToString();
            menuController.ActiveTheme.LoserStars.text = opHw.ToString();
            PlayerDat.HintCount += 10;
        }
        else if (myHw < opHw)
        {
            //he win.
            menuController.ActiveTheme.OverallLoseScreen.SetActive(true);
            menuController.ActiveTheme.WinnerName.text = oppName;
            menuController.ActiveTheme.WinnerStars.text = opHw.ToString();
            menuController.ActiveTheme.YourStars_Lose.text = myHw.ToString();
        }
        else if (myHw == opHw)
        {
            //tie
            menuController.ActiveTheme.OverallTieScreen.SetActive(true);
            menuController.ActiveTheme.YourStars_Tie.text = myHw.ToString();
            menuController.ActiveTheme.OppStars_Tie.text = opHw.ToString();
            PlayerDat.HintCount += 1;
        }
    }
}

/// <summary>
/// Label text used when formatting the hint button, category, answer and countdown displays.
/// </summary>
class Strings
{
    public const string HINT = "HINT";
    public const string NEXT_TURN_BEGIN = "NEXT TURN WILL BEGIN IN";
    public const string NEXT_TURN_STARTING = "STARTING NEXT TURN...";
    public const string ANSWER = "ANSWER:";
    public const string CATEGORY = "Category:";
}
