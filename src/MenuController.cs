/*
 * Runs the single-player menu of a hangman-style game. It switches which panels of the active
 * Theme are visible, reports each page to PageManager, turns a finished round into stars and a
 * hint reward, and lets the player buy or pick themes using hints as currency. Awake restores the
 * saved theme before it finds PageManager and registers with it, so PageManager's Escape handling
 * can call MainMenu. A round runs SingleCategorySelectScreen, then SingleCategorySelect, then
 * SinglePlay, and ends in Success or Failure. Both of those go through StarClassifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MenuController : MonoBehaviour {
    /// <summary>
    /// Each entry is matched on (int)ThemeCategory against a theme id. Every id passed to
    /// SelectTheme or BuyTheme must match some entry, because Find returns null otherwise and the
    /// next member access throws.
    /// </summary>
    public List<Theme> Themes;
    public Theme ActiveTheme;
    public AudioClip WinSound;
    public AudioClip LoseSound;
    public GameObject ThemeSelectionScreen;
    /// <summary>
    /// The price tags of themes 1, 2 and 3 are hidden once those themes are owned. Theme 0 is the
    /// default in PlayerDat.ThemeList and has no price tag.
    /// </summary>
    public GameObject ThemeB_Prices;
    public GameObject ThemeC_Prices;
    public GameObject ThemeD_Prices;
    /// <summary>
    /// Holds the category stored by SingleCategorySelect until SinglePlay returns it. It stays 0 if
    /// nothing was picked.
    /// </summary>
    int catId;
    PageManager pageManager;
    /// <summary>
    /// The scene must contain a PageManager, because every page switch below goes through
    /// pageManager.
    /// </summary>
    private void Awake()
    {
        SelectTheme(PlayerDat.ActiveTheme);
        pageManager = FindObjectOfType<PageManager>();
        pageManager.SetMenuController(this);
    }

    /// <summary>
    /// Hides every theme's Holder and then shows only the matching one, so exactly one theme root
    /// stays active. It does not persist the choice; callers write PlayerDat.ActiveTheme
    /// themselves.
    /// </summary>
    public void SelectTheme(int themeId)
    {
        ActiveTheme = Themes.Find(x => (int)x.ThemeCategory == themeId);
        Themes.ForEach(x => x.Holder.SetActive(false));
        ActiveTheme.Holder.SetActive(true);
    }

    #region SinglePlay
    public void SingleCategorySelectScreen()
    {
        ActiveTheme.CategorySelect.SetActive(true);
        ActiveTheme.MainMenu.SetActive(false);
        ActiveTheme.SinglePlay.SetActive(false);
        // The page reported here decides whether PageManager shows the banner.
        pageManager.SetPage(Page.CategorySelectionScreen);
    }

    public void SingleCategorySelect(int catId)
    {
        this.catId = catId;
    }

    /// <summary>
    /// Returns the stored category so the caller can start a word from it. It also reports
    /// GameScreen, which makes Escape show an interstitial on the way out.
    /// </summary>
    public int SinglePlay()
    {
        ActiveTheme.SinglePlay.SetActive(true);
        ActiveTheme.MainMenu.SetActive(false);
        ActiveTheme.CategorySelect.SetActive(false);
        pageManager.SetPage(Page.GameScreen);
        return catId;
    }

    /// <summary>
    /// Also hides the result and theme-selection screens, so this is the return path from any page,
    /// including Escape in PageManager.
    /// </summary>
    public void MainMenu()
    {
        ActiveTheme.MainMenu.SetActive(true);
        ActiveTheme.SinglePlay.SetActive(false);
        ActiveTheme.CategorySelect.SetActive(false);
        ActiveTheme.ResultScreen.SetActive(false);
        ThemeSelectionScreen.SetActive(false);
        pageManager.SetPage(Page.MainScreen);
    }

    internal void Success(float time, string word, int usedHintCount)
    {
        pageManager.SetPage(Page.ResultScreen);
        ActiveTheme.SinglePlay.SetActive(false);
        ActiveTheme.ResultScreen_Result.text = "TRUE!";
        ActiveTheme.ResultScreen_Word.text = "ANSWER:" + word;
        // Clearing the listeners first keeps the info button from opening the words of earlier
        // rounds as well as the current one.
        ActiveTheme.ResultScreen_InfoButton.onClick.RemoveAllListeners();
        ActiveTheme.ResultScreen_InfoButton.onClick.AddListener(delegate
        {
            Application.OpenURL("https://en.wikipedia.org/wiki/" + word);
        });
        // The score is the share of distinct characters not revealed by hints. For example,
        // "APPLE" has 4 distinct letters; with 1 hint the score is (4-1)/4 = 0.75, which gives
        // three stars, and with 2 hints it is 0.5, which gives two. The count is case-sensitive
        // and includes spaces.
        HashSet<char> usedLetters = new HashSet<char>();
        foreach (var item in word)
        {
            usedLetters.Add(item);
        }
        float totalScore = ((usedLetters.Count - usedHintCount)*1f) / usedLetters.Count;
        StarClassifier(totalScore);
        ActiveTheme.ResultScreen.SetActive(true);
        ReklamScript.InsterstitialGoster();
    }

    /// <summary>
    /// Always scores 0, which means no stars, no hint reward and the lose sound.
    /// </summary>
    internal void Failure(string word)
    {
        pageManager.SetPage(Page.ResultScreen);
		ActiveTheme.SinglePlay.SetActive(false);
        ActiveTheme.ResultScreen_Result.text = "WRONG!";
        ActiveTheme.ResultScreen_Word.text = "ANSWER:" + word;
        ActiveTheme.ResultScreen_InfoButton.onClick.RemoveAllListeners();
        ActiveTheme.ResultScreen_InfoButton.onClick.AddListener(delegate
        {
            Application.OpenURL("https://en.wikipedia.org/wiki/" + word);
        });
        StarClassifier(0f);
        ActiveTheme.ResultScreen.SetActive(true);
        ReklamScript.InsterstitialGoster();
    }
    #endregion

    #region Themes
    /// <summary>
    /// Hides the price tags of owned themes. The list holds a '|' only after a purchase has been
    /// appended to the default "0", and the lone "0" has no price tag to hide. Tags are never shown
    /// again here.
    /// </summary>
    public void ThemeSelectorScreen(bool open)
    {
        pageManager.SetPage(open ? Page.ThemeScreen : Page.MainScreen);
        ThemeSelectionScreen.SetActive(open);
        if (PlayerDat.ThemeList.Contains('|'))
        {
            var themes = PlayerDat.ThemeList.Split('|').ToList();
            for (int i = 0; i < themes.Count; i++)
            {
                switch (themes[i])
                {
                    case "1":
                        ThemeB_Prices.SetActive(false);
                        break;
                    case "2":
                        ThemeC_Prices.SetActive(false);
                        break;
                    case "3":
                        ThemeD_Prices.SetActive(false);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The first branch runs when themeIndex is not among the '|'-separated ids, or when the list
    /// has no '|' at all. For example, with the stored list "0|2", index 2 is found and is only
    /// selected, while index 1 is not found, so its Price is checked against HintCount.
    /// </summary>
    public void BuyTheme(int themeIndex)
    {
        if (PlayerDat.ThemeList.Contains('|') && !PlayerDat.ThemeList.Split('|').ToList().Exists(x => x == themeIndex.ToString()) || !PlayerDat.ThemeList.Contains('|'))//no buy before
            {
            var price = Themes.Find(x => (int)x.ThemeCategory == themeIndex).Price;//the given price

            if (price <= PlayerDat.HintCount)//check the price
            {
                // The price check above keeps this subtraction at zero or more, which the
                // HintCount setter needs, because it ignores negative values.
                PlayerDat.HintCount -= price;
                // The ThemeList setter appends this id to the stored list rather than replacing
                // the list.
                PlayerDat.ThemeList = themeIndex.ToString();
                PlayerDat.ActiveTheme = themeIndex;
                SelectTheme(themeIndex);
                switch (themeIndex)
                {
                    case 1:
                        ThemeB_Prices.SetActive(false);
                        break;
                    case 2:
                        ThemeC_Prices.SetActive(false);
                        break;
                    case 3:
                        ThemeD_Prices.SetActive(false);
                        break;
                }
            }
            else
            {
                Debug.Log("sufficient");
                // The dialog's callback is empty, so closing it changes nothing.
                MobileNativePopups.OpenAlertDialog("Sufficient Hint", "You don't have enough hint! Please earn more to buy this skin.", "OK", delegate
                {
                });
            }
        }
        else//buy before so choose this one
        {
            Debug.Log("SELECT");
            // The theme is already owned, so it is switched to without charge.
            PlayerDat.ActiveTheme = themeIndex;
            SelectTheme(themeIndex);
        }
    }
    #endregion

    /// <summary>
    /// Thresholds: exactly 0 gives no stars; above 0 and below 0.35 gives 1 star and 1 hint; 0.35
    /// up to below 0.75 gives 2; 0.75 and up gives 3. A negative score still lands in the one-star
    /// branch, and NaN from an empty word matches no branch. Stars needs at least three images, and
    /// rewards are saved at once through PlayerDat.
    /// </summary>
    void StarClassifier(float scoring)
    {
        Debug.Log("SCORE:" + scoring);
        if (scoring == 0f)//no star
        {
            ActiveTheme.Stars[0].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.Stars[1].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.Stars[2].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.ResultScreen_Hint.text = string.Empty;
        }
        else if (scoring < 0.35f)//one star
        {
            ActiveTheme.Stars[0].color = ActiveTheme.TakenStarColor;
            ActiveTheme.Stars[1].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.Stars[2].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.ResultScreen_Hint.text = "+1 HINT EARNED!";
            PlayerDat.HintCount++;
        }
        else if (scoring >= 0.35f && scoring < 0.75f)// two star
        {
            ActiveTheme.Stars[0].color = ActiveTheme.TakenStarColor;
            ActiveTheme.Stars[1].color = ActiveTheme.TakenStarColor;
            ActiveTheme.Stars[2].color = ActiveTheme.NotTakenStarColor;
            ActiveTheme.ResultScreen_Hint.text = "+2 HINT EARNED!";
            PlayerDat.HintCount += 2;

        }
        else if (scoring >= 0.75f)// 3 star
        {
            ActiveTheme.Stars[0].color = ActiveTheme.TakenStarColor;
            ActiveTheme.Stars[1].color = ActiveTheme.TakenStarColor;
            ActiveTheme.Stars[2].color = ActiveTheme.TakenStarColor;
            ActiveTheme.ResultScreen_Hint.text = "+3 HINT EARNED!";
            PlayerDat.HintCount += 3;
        }

        // A temporary object plays the clip and is destroyed after WinSound's length plus 0.1
        // seconds.
        GameObject soundOutput = new GameObject();
        var au = soundOutput.AddComponent<AudioSource>();
        au.PlayOneShot(scoring > 0 ? WinSound : LoseSound);
        Destroy(soundOutput, WinSound.length + 0.1f);
    }

    /// <summary>
    /// Configures and activates the Play Games platform on every call, then signs in. On success it
    /// reports the current HintCount as the score and opens the leaderboard UI whatever the report
    /// result. If sign-in fails, nothing is shown.
    /// </summary>
    public void ShowLeaderBoards()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
        PlayGamesPlatform.InitializeInstance(config);
        PlayGamesPlatform.DebugLogEnabled = true;
        PlayGamesPlatform.Activate();
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                Social.ReportScore(PlayerDat.HintCount, "LEADERBOARD_ID_PLACEHOLDER", delegate (bool success2)
                {
                    Social.ShowLeaderboardUI();
                });
            }
        });
    }

    public void GiveStars()
    {
        // The scene must contain an AppRating component.
        var ratingControl = FindObjectOfType<AppRating>();
        ratingControl.Open();
    }

    public void OpenMulti()
    {
        // Loading the "multiplayer" scene replaces this menu.
        SceneManager.LoadScene("multiplayer");
    }

}
