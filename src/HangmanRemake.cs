/*
 * Runs a single-player hangman round against a web server. It fetches categories and words through
 * WebCom.GetData and builds one letter slot per character of the word. Each keyboard button is
 * wired to PressLetter, which reveals matching slots and calls MenuController.Success when no "_"
 * remains. A wrong guess shows the next hangman part, and the last part calls Failure. Hints are
 * drawn from PlayerDat.HintCount. When none are left, the player is offered a rating reward or a
 * rewarded ad.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using TheNextFlow.UnityPlugins;

[RequireComponent(typeof(MenuController))]
public class HangmanRemake : MonoBehaviour {

    [HideInInspector]
    public string ServerAdress = "http://games.example/hangman/app.php";

    public string Word;
    MenuController menuController;
    Dictionary<string, string> requests = new Dictionary<string, string>();

    int hangCount;
    int hintCount = 10;
    /// <summary>
    /// Hints spent in the current round. The count is passed to Success.
    /// </summary>
    int usedHintCount;

    float timePassed;
    bool countTime;
    /// <summary>
    /// Category id of the last single game, reused by NextPuzzle.
    /// </summary>
    int lastCid;


    private void Awake()
    {
        menuController = GetComponent<MenuController>();
        hintCount = PlayerDat.HintCount;
        menuController.ActiveTheme.HintButtonText.text = "HINT(" + hintCount + ")";
    }

    public void Play()
    {
        menuController.SingleCategorySelectScreen();
        FetchCategories();
    }

    public void StartSingleGame()
    {
        int cid = menuController.SinglePlay();
        lastCid = cid;
        FetchWord(cid);
    }

    public void NextPuzzle()
    {
        menuController.ActiveTheme.Keyboard.ToList().ForEach(x => x.SetActive(true));
        hintCount = PlayerDat.HintCount;
        menuController.ActiveTheme.HintButtonText.text = "HINT(" + hintCount + ")";
        menuController.ActiveTheme.HangmanParts.ToList().ForEach(x => x.SetActive(false));
        usedHintCount = 0;
        countTime = false;
        timePassed = 0;
        hangCount = 0;
        menuController.ActiveTheme.ResultScreen.SetActive(false);
        menuController.ActiveTheme.SinglePlay.SetActive(true);
        // Every round state is reset before the fetch, and Result resets the timer and counters
        // again when the word arrives.
        FetchWord(lastCid);
    }

    public void FetchCategories()
    {
        requests = new Dictionary<string, string>();
        requests.Add("request", "fetchCategories");
        StartCoroutine(WebCom.GetData(ServerAdress, ResultCategory, requests));
    }

    public void FetchWord(int cid)
    {
        requests = new Dictionary<string, string>();
        // cid 0 asks for a random word without a cid field. For example, cid 3 sends
        // "fetchWithCat" with cid "3".
        requests.Add("request", (cid == 0) ? "fetchRandom" : "fetchWithCat");
        if (cid != 0) requests.Add("cid", cid.ToString());
        StartCoroutine(WebCom.GetData(ServerAdress, Result, requests));
    }

    private void Result(string obj)
    {
        var result = SimpleJSON.JSON.Parse(obj);
        
        this.Word = result["word"].Value;
        menuController.ActiveTheme.CategoryDisplay.text = "Category:" + result["cat"].Value;

        var GetAllLetterDisplaySlots = menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Transform>().ToList();
        // GetComponentsInChildren includes the parent's own Transform, so it is removed to keep
        // the container from being destroyed.
        GetAllLetterDisplaySlots.Remove(menuController.ActiveTheme.LetterParent);
        GetAllLetterDisplaySlots.ForEach(x => Destroy(x.gameObject));

        for (int i = 0; i < this.Word.Length; i++)
        {
            var Letter = Instantiate(menuController.ActiveTheme.LetterPrefab);
            Letter.transform.SetParent(menuController.ActiveTheme.LetterParent, false);
            // A space stays visible as " " rather than "_", so it never needs guessing and counts
            // as revealed.
            if (this.Word[i] == ' ') Letter.GetComponent<Text>().text = " ";
            else Letter.GetComponent<Text>().text = "_";
        }

        for (int i = 0; i < menuController.ActiveTheme.Keyboard.Length; i++)
        {
            // A copy is taken because a for-loop variable is shared across iterations. Without it,
            // every lambda would see the final value of i.
            int ii = i;
            GameObject keyboardKey = menuController.ActiveTheme.Keyboard[i];
            keyboardKey.SetActive(true);
            // Listeners are cleared first so that buttons from earlier rounds don't call
            // PressLetter more than once.
            keyboardKey.GetComponent<Button>().onClick.RemoveAllListeners();
            keyboardKey.GetComponent<Button>().onClick.AddListener(() => PressLetter(ii));
        }

        for (int i = 0; i < menuController.ActiveTheme.HangmanParts.Length; i++)
        {
            menuController.ActiveTheme.HangmanParts[i].SetActive(false);
        }
        timePassed = 0;
        countTime = true;
        hangCount = 0;
        usedHintCount = 0;
    }


    public void PressLetter(int keyboardIndex)
    {
        string letter = menuController.ActiveTheme.Keyboard[keyboardIndex].GetComponent<Text>().text;

        bool correct = false;
        int i = 0;
        // i walks the word and the Text children of LetterParent together, which relies on the
        // slots being in word order. For example, with Word "a b" and slots "_"," ","_", pressing
        // "a" fills slot 0.
        foreach (char oneLetter in Word.ToList())
        {
            if (oneLetter.ToString().ToLowerInvariant() == letter.ToLowerInvariant())
            {
                menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList()[i].text = letter;
                correct = true;
            }
            i++;
        }

        // The key is hidden whether the guess is right or wrong, so a letter can't be pressed
        // twice in one round.
        menuController.ActiveTheme.Keyboard[keyboardIndex].SetActive(false);

        if (!correct) HangTheManForOnce();
        else if (menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList().TrueForAll(x => x.text != "_"))
        {
            //Success
            menuController.Success(timePassed, this.Word, usedHintCount);
        }
    }


    public void GiveThisManAHint()
    {
        if (PlayerDat.HintCount <= 0)
        {
            if (!PlayerDat.MarketRatingComplete)
            {
                MobileNativePopups.OpenAlertDialog("Out of hints", "There is no hint left! If you give 5 stars to game, you will earn 15 hints! Do you want it?", "YES", "NO :(",
                    () => {
                        // Accepting adds 15 hints and sets MarketRatingComplete, so the next time
                        // hints run out the ad offer is shown instead.
                        FindObjectOfType<AppRating>().Open();
                        PlayerDat.MarketRatingComplete = true;
                        PlayerDat.HintCount += 15;
                        menuController.ActiveTheme.HintButtonText.text = string.Format("{0}({1})", "HINT", PlayerDat.HintCount);
                    }, null);
            }
            else
            {
                MobileNativePopups.OpenAlertDialog("Out of hints", "There is no hint left! Do you want to watch an ad to earn 30 hints ?", "YES", "NO :(",
                    () => { ReklamScript.RewardedReklamGoster(RewardedResult); }, null);
            }
            return;
        }

        hintCount = PlayerDat.HintCount;
        var texts = menuController.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().ToList();
        bool searching = true;
        int hintKeyboardIndex = -1;

        while (searching)
        {
            // If no slot is hidden, the loop ends after this pass with hintKeyboardIndex still -1,
            // so no hint is spent.
            if (!texts.Exists(x => x.text == "_")) searching = false;
            int randIndex = UnityEngine.Random.Range(0, texts.Count);
            if (texts[randIndex].text == "_")
            {
                // A slot index matches a character index of Word, so this is the letter hidden
                // under the chosen slot.
                string oneLetter = Word.ToList()[randIndex].ToString();
                // The key is found by case-insensitive text. It is -1 if no key carries that
                // letter.
                hintKeyboardIndex = menuController.ActiveTheme.Keyboard.ToList().FindIndex
                    (x => x.GetComponent<Text>().text.ToLowerInvariant() == oneLetter.ToLowerInvariant());
                searching = false;
            }
        }


        if (hintKeyboardIndex != -1)
        {
            // This reveals every occurrence of the letter and may end the round with Success,
            // so the hint is counted first.
            usedHintCount++;
            PressLetter(hintKeyboardIndex);
            // hintCount was reloaded from PlayerDat above, so this decrements the stored total and
            // writes it back.
            hintCount--;
            menuController.ActiveTheme.HintButtonText.text = "HINT(" + hintCount + ")";
            PlayerDat.HintCount = hintCount;
        }
    }

    void RewardedResult(GoogleMobileAds.Api.Reward odul)
    {
        // The reward amount is truncated to int before it is added to the stored hints.
        PlayerDat.HintCount += (int)odul.Amount;
        menuController.ActiveTheme.HintButtonText.text = string.Format("{0}({1})", "HINT", PlayerDat.HintCount);
    }

    public void HangTheManForOnce()
    {
        menuController.ActiveTheme.HangmanParts[hangCount].SetActive(true);
        // With six parts, the sixth wrong guess (hangCount 5) shows the last part and calls
        // Failure.
        if (hangCount + 1 == menuController.ActiveTheme.HangmanParts.Length)
        {
            //Failure
            menuController.Failure(this.Word);
        }
        hangCount++;
    }


    private void ResultCategory(string cat)
    {
        var json = SimpleJSON.JSON.Parse(cat);
        List<string> options = new List<string>();
        // "Random" takes option index 0, so the server's categories start at index 1.
        options.Add("Random");
        for (int i = 0; i < json.Count; i++)
        {
            options.Add(json[i]["category"].Value);
        }

        menuController.ActiveTheme.CategoryDropdown.ClearOptions();
        menuController.ActiveTheme.CategoryDropdown.onValueChanged.RemoveAllListeners();
        menuController.ActiveTheme.CategoryDropdown.onValueChanged.AddListener(x => menuController.SingleCategorySelect(x));
        menuController.ActiveTheme.CategoryDropdown.AddOptions(options);
    }




    void Update()
    {
        if (countTime)
        {
            timePassed += Time.deltaTime;
            // The display truncates to whole seconds, so 12.7 shows as "12".
            menuController.ActiveTheme.TimeCounter.text = ((int)timePassed).ToString();
        }
    }
}
