/*
 * Drives the hangman remake through the host with scripted clicks, key presses, dialog answers and
 * waits, then checks on-screen texts, PlayerDat hint counts and lines the game printed. Each test
 * starts from fresh prefs and the local word server set up by Play, and tests run one at a time,
 * so the hint count and owned themes seen here come only from what the test itself did.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RemakeTests : Play
{
    /// <summary>
    /// Looked up on every access, so after a scene change it returns the instance now live rather
    /// than a stale one.
    /// </summary>
    static HangmanRemake Game { get { return Object.FindObjectOfType<HangmanRemake>(); } }
    static MenuController Menu { get { return Object.FindObjectOfType<MenuController>(); } }

    /// <summary>
    /// The category is a dropdown index; 0 is the first option, "Random". The short waits let game
    /// time pass before the next click.
    /// </summary>
    void StartWord(int category = 0)
    {
        host.Start("main_menu");
        Run("click Play", "wait 0.2", "select CategoryDropdown " + category, "click StartSingleGame", "wait 0.2");
    }

    void PressWord()
    {
        // Spaces are dropped and repeats removed, so no guess is ever wrong: "NEW ZEALAND" gives
        // seven clicks, N E W Z A L D.
        foreach (var letter in Game.Word.Replace(" ", "").Distinct()) Run("click " + letter);
    }

    /// <summary>
    /// Joins every letter slot's text in hierarchy order, which gives "_" for hidden letters and "
    /// " for spaces.
    /// </summary>
    static string Slots() { return string.Concat(Menu.ActiveTheme.LetterParent.GetComponentsInChildren<Text>().Select(x => x.text)); }

    [Fact]
    public void OnePlayerWordOfTheChosenCategoryWonWithThreeStarsThenLost()
    {
        StartWord(2);
        Assert.Equal(new[] { "Random", "Animals", "Countries", "Fruits", "Sports" }, Menu.ActiveTheme.CategoryDropdown.options.Select(x => x.text));
        Assert.Equal("Category:Countries", Text("CategoryDisplay"));
        Assert.Equal(new string(Game.Word.Select(x => x == ' ' ? ' ' : '_').ToArray()), Slots());
        Run("wait 2");
        Assert.Equal("2", Text("TimeCounter"));
        PressWord();
        Assert.Equal("TRUE!", Text("ResultScreen_Result"));
        Assert.All(Menu.ActiveTheme.Stars, x => Assert.Equal(Color.yellow, x.color));
        Assert.Equal(13, PlayerDat.HintCount);
        Out();
        Run("click ResultScreen_InfoButton");
        Assert.Contains("[open url] https://en.wikipedia.org/wiki/" + Game.Word, Out());

        Run("click NextPuzzle", "wait 0.2");
        Assert.Equal("Category:Countries", Text("CategoryDisplay"));
        // Takes the first six alphabet letters missing from the word, so all six guesses are wrong
        // and lose the round.
        foreach (var letter in "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Where(x => !Game.Word.Contains(x)).Take(6)) Run("click " + letter);
        Assert.Equal("WRONG!", Text("ResultScreen_Result"));
        Assert.All(Menu.ActiveTheme.Stars, x => Assert.Equal(Color.gray, x.color));
        // Losing leaves the hint count where the win left it.
        Assert.Equal(13, PlayerDat.HintCount);
    }

    [Fact]
    public void HintsRevealALetterThenOfferRatingThenARewardedAd()
    {
        // Starting with one hint makes the first click spend it and the second click take the
        // out-of-hints path.
        PlayerDat.HintCount = 1;
        StartWord();
        Run("click GiveThisManAHint");
        Assert.Contains(Slots(), x => x != '_' && x != ' ');
        Assert.Equal(0, PlayerDat.HintCount);
        Assert.Equal("HINT(0)", Text("HintButtonText"));
        Out();
        Run("click GiveThisManAHint", "answer YES");
        Assert.Contains("[open url] market://", Out());
        Assert.Equal(15, PlayerDat.HintCount);
        // Cleared again so the next YES starts from zero; the count then reads 30.
        PlayerDat.HintCount = 0;
        Run("click GiveThisManAHint", "answer YES");
        Assert.Equal(30, PlayerDat.HintCount);
        Assert.Equal("HINT(30)", Text("HintButtonText"));
        // Escape leaves the game; no category is selected this time, so the dropdown keeps its
        // current value.
        Run("key escape", "click Play", "click StartSingleGame", "wait 0.2");
        PressWord();
        Assert.Contains("SCORE:1", Out());
    }

    [Fact]
    public void ThemesAreBoughtWithHintsRefusedSelectedAndKept()
    {
        host.Start("main_menu");
        Run("click ThemeSelectorScreenTrue", "click BuyTheme2");
        Assert.Contains("[dialog] Sufficient Hint", Out());
        // BuyTheme1 costs exactly the hints held, leaving zero.
        Run("answer OK", "click BuyTheme1");
        Assert.Equal(0, PlayerDat.HintCount);
        Assert.True(Shown("Theme1") && !Shown("Theme0") && !Shown("ThemeB_Prices"));
        // Switching between owned themes costs nothing, as the unchanged hint count shows.
        Run("click BuyTheme0");
        Assert.True(Shown("Theme0"));
        Run("click BuyTheme1");
        Assert.True(Shown("Theme1"));
        Assert.Equal(0, PlayerDat.HintCount);

        // Prefs survive the engine reset, so the selected theme and the purchase are still there
        // after a restart.
        Engine.Reset();
        host.Start("main_menu");
        Assert.True(Shown("Theme1") && !Shown("Theme0"));
        Run("click ThemeSelectorScreenTrue");
        Assert.False(Shown("ThemeB_Prices"));
        Assert.True(Shown("ThemeC_Prices"));
    }

    [Fact]
    public void LeaderboardReportsTheHintsOnlyWhenSignedIn()
    {
        host.Start("main_menu");
        Run("click ShowLeaderBoards", "wait 0.1");
        Assert.DoesNotContain("reported", Out());
        // Only with a signed-in player is the hint score reported to the leaderboard.
        System.Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
        Run("click ShowLeaderBoards", "wait 0.1");
        var output = Out();
        Assert.Contains("[play games] score 10 reported to LEADERBOARD_ID_PLACEHOLDER", output);
        Assert.Contains("[play games] leaderboards: LEADERBOARD_ID_PLACEHOLDER best 10 by ann", output);
    }

    [Fact]
    public void RatingOpensTheStorePage()
    {
        host.Start("main_menu");
        Run("click GiveStars");
        Assert.Contains("[open url] market://details?id=com.example.hangman", Out());
    }

    [Fact]
    public void BannerOnlyOnMenusEscapeLeavesTheGameAndAsksBeforeQuitting()
    {
        host.Start("main_menu");
        // The 2.1 second wait lets the banner appear on the menu.
        Run("click ThemeSelectorScreenTrue", "click ThemeSelectorScreenFalse", "wait 2.1");
        Assert.Contains("[ad] banner shown", Out());
        Run("click Play", "click StartSingleGame", "wait 1.1");
        Assert.Contains("[ad] banner hidden", Out());
        Run("key escape");
        Assert.Contains("[ad] interstitial", Out());
        Assert.True(Shown("Play"));
        // On the menu, escape asks first: NO keeps the game running, YES requests quit.
        Run("key escape", "answer NO");
        Assert.False(Engine.QuitRequested);
        Run("key escape", "answer YES");
        Assert.True(Engine.QuitRequested);
    }
}
