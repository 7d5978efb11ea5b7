/*
 * Tests of the second-generation match game, run through the Play harness from the "main_menu" or
 * "fakeMulti" scene. The "photon" commands act as the other player: they join or leave the room,
 * start turns and send moves, while "type", "click", "answer" and "wait" drive the UI. Assertions
 * read the logged "[photon]" and "[dialog]" lines from Out, the texts and shown panels, the active
 * scene and PlayerDat.HintCount. Connect leads into a match. PressWord guesses the current word
 * and MissWord fails it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MatchTests : Play
{
    /// <summary>
    /// Both are looked up on every use, so they follow scene loads and Engine.Reset.
    /// </summary>
    static MultiHangman Game { get { return Object.FindObjectOfType<MultiHangman>(); } }
    static RM_MultiMenu Menu { get { return Object.FindObjectOfType<RM_MultiMenu>(); } }

    void PressWord()
    {
        // Spaces are removed first because a match word may contain them and no letter key is
        // clicked for a space.
        foreach (var letter in Game.Word.Replace(" ", "").Distinct()) Run("click " + letter);
    }

    void MissWord()
    {
        // Six letters that are not in the word; the tests expect that to fail it.
        foreach (var letter in "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Where(x => !Game.Word.Contains(x)).Take(6)) Run("click " + letter);
    }

    /// <summary>
    /// Opens the multiplayer menu, picks the given panel, runs the field commands (usually "type"),
    /// then clicks UserConnect and waits 0.2 s.
    /// </summary>
    void Connect(string panel, params string[] fields)
    {
        host.Start("main_menu");
        Run("click OpenMulti", "wait 0.1", "click " + panel);
        Run(fields);
        Run("click UserConnect", "wait 0.2");
    }

    [Fact]
    public void MenuPanelsOpenAndCloseAndEscapeGoesBack()
    {
        host.Start("main_menu");
        Run("click OpenMulti", "wait 0.1", "click QuickMatchSelect");
        Assert.True(Shown("QuickMatchPanel") && !Shown("QuickMatchSelect"));
        Run("click OpenMainMenu", "click FriendsPlaySelect", "type MyName_FriendsPlay Ann", "type FriendName Bob");
        // Typed names come back lower-cased, so "Ann" reads as "ann" and "Bob" as "bob".
        Assert.Equal("ann", Menu.SayMyName(ConnectMan.GameType.FriendPlay));
        Assert.Equal("bob", Menu.SayFriendsName());
        Run("click OpenMainMenu", "key escape", "wait 0.1");
        Assert.Equal("main_menu", Engine.ActiveScene);
    }

    [Fact]
    public void QuickMatchAsMasterSharesFiveWordsAndPlaysFiveTurns()
    {
        Connect("QuickMatchSelect", "type MyName Ann");
        Assert.True(Shown("ConnectingPanel"));
        // The connecting panel's HangmanAnimator is read after 0.6 s of waiting, when its Index is
        // expected to be 0.
        var parts = Menu.ActiveTheme.ConnectingPanel.GetComponent<HangmanAnimator>();
        Run("wait 0.6");
        Assert.Equal(0, parts.Index);
        Run("photon join bob", "wait 0.5");
        // Turn 1 is ann's move carrying the shared words. Substring(29) drops the "[photon] turn 1
        // move by ann: " prefix, leaving five "Category,WORD" entries joined by '|'.
        var shared = Out().Split('\n').First(x => x.StartsWith("[photon] turn 1 move by ann: ")).Substring(29).Trim();
        Assert.Equal(5, shared.Split('|').Length);
        // Bob's OK answers the shared words, and the first word comes after a 5 s pause.
        Run("photon move bob OK", "wait 5.1");
        Assert.Equal("ann", Text("PlayerOneName"));
        Assert.Equal("bob", Text("PlayerTwoName"));
        for (int turn = 2; turn <= 6; turn++)
        {
            // Turn t plays shared entry t - 2, so turn 2 plays the first entry and turn 6 the
            // fifth.
            Assert.Equal(shared.Split('|')[turn - 2], Game.Category + "," + Game.Word);
            // On turn 3 nothing is clicked and the 60 s turn runs out, so ann's move is 0; each
            // guessed word sends 3.
            if (turn == 3) Run("wait 60.5");
            else PressWord();
            Assert.Contains("[photon] turn " + turn + " move by ann: " + (turn == 3 ? 0 : 3), Out());
            // Bob answers 2 each turn, and a partial result screen shows for 5 s between turns.
            Run("photon move bob 2");
            if (turn < 6)
            {
                Assert.True(Shown("MultiPartialResultScreen"));
                Run("wait 5.1");
            }
        }
        Assert.True(Shown("OverallWinScreen"));
        // Ann guessed four words at 3 stars each (4 × 3 = 12), and bob scored 2 on all five (5 × 2
        // = 10).
        Assert.Equal("12", Text("YourStars_Win"));
        Assert.Equal("10", Text("LoserStars"));
        Assert.Equal(20, PlayerDat.HintCount);
    }

    [Fact]
    public void FriendsPlayJoinsTheFriendsRoomOrKicksAStranger()
    {
        // Carl's room exists before ann connects, so she joins it and does not become master
        // client.
        Run("photon room carl carl");
        Connect("FriendsPlaySelect", "type MyName_FriendsPlay Ann", "type FriendName Carl");
        Assert.True(PhotonNetwork.inRoom && !PhotonNetwork.isMasterClient);
        // Carl, as master, sends the five words; ann's answer is logged as her turn 1 move "OK".
        Run("photon turn", "photon move carl Animals,PENGUIN|Fruits,MANGO|Sports,TENNIS|Countries,JAPAN|Fruits,BANANA", "wait 1.1");
        Assert.Contains("[photon] turn 1 move by ann: OK", Out());
        Run("photon turn", "wait 0.1");
        Assert.Equal("PENGUIN", Game.Word);
        Assert.Equal("carl", Text("PlayerOneName"));
        for (int turn = 2; turn <= 6; turn++)
        {
            if (turn > 2) Run("photon turn", "wait 0.1");
            // Ann misses every word while carl scores 3 each turn, so carl must be named the
            // winner.
            MissWord();
            Run("photon move carl 3");
        }
        Assert.Equal("carl", Text("WinnerName"));

        // Both the engine and the simulated network are reset so the second case starts clean
        // within the same test.
        Engine.Reset();
        PhotonNetwork.Reset();
        Connect("FriendsPlaySelect", "type MyName_FriendsPlay Ann", "type FriendName Dave");
        // Dave has no room, so ann is expected to open one under her own name.
        Assert.Equal("ann", PhotonNetwork.room.Name);
        Run("photon join eve");
        // A joiner other than the named friend is removed with this log line (spelled as the game
        // logs it). Ann stays in her one-player room on the connecting panel.
        Assert.Contains("NOT APPROPERIATE PLAYER DETECTED", Out());
        Assert.True(Shown("ConnectingPanel") && PhotonNetwork.room.Name == "ann" && PhotonNetwork.room.PlayerCount == 1);
        Run("photon join dave", "wait 0.5");
        // The expected friend joining starts turn 1.
        Assert.Contains("[photon] turn 1 begins", Out());
    }

    [Fact]
    public void OpponentQuittingReturnsToTheMenuWithTheAlertAndCountsAgain()
    {
        Connect("QuickMatchSelect", "type MyName Ann");
        Run("photon join bob", "wait 0.5", "photon move bob OK", "wait 5.1");
        // Bob quits after one move, which must raise the Player Quit dialog, return to the main
        // menu and leave the room.
        Run("photon move bob 3", "photon leave bob");
        Assert.Contains("[dialog] Player Quit", Out());
        Assert.True(Shown("MainMenu") && !Shown("SinglePlay") && !PhotonNetwork.inRoom);
        // After the dialog is closed the player can quick-match again; this time carl joins.
        Run("answer OK", "click QuickMatchSelect", "click UserConnect", "wait 0.2", "photon join carl", "wait 0.5", "photon move carl OK", "wait 5.1");
        // The second match is expected to start with the hint button showing 10.
        Assert.Equal("HINT(10)", Text("HintButtonText"));
        Run("photon move carl 1");
        Assert.Equal("1", Text("PlayerTwoScore"));
        // When carl quits this match, the test expects the game to continue in "fakeMulti" with
        // ann as player one.
        Run("photon leave carl", "answer OK", "wait 5.1", "wait 0.2");
        Assert.Equal("fakeMulti", Engine.ActiveScene);
        Assert.Equal("ann", Text("PlayerOneName"));
    }

    [Fact]
    public void NoOpponentForFiveSecondsStartsAFiveWordMatchAgainstTheSimulatedOne()
    {
        // No name is typed and nobody joins; after 5 s the simulated match scene is loaded, with
        // "Me" as the player's name.
        Connect("QuickMatchSelect");
        Run("wait 5");
        Assert.Equal("fakeMulti", Engine.ActiveScene);
        Run("wait 0.2");
        Assert.Equal("Me", Text("PlayerOneName"));
        // The simulated opponent's name comes from the nick list that Scenes.LoadNicks returns.
        Assert.Contains(Text("PlayerTwoName"), Scenes.LoadNicks().NickList);
        var words = new List<string>();
        for (int turn = 1; turn <= 5; turn++)
        {
            words.Add(Game.Word);
            if (turn == 2) MissWord(); else PressWord();
            // Waits in 0.5 s steps, at most 60 (30 s), until the word changes or the result screen
            // shows.
            for (int i = 0; i < 60 && Game.Word == words.Last() && !Shown("ResultScreen"); i++) Run("wait 0.5");
        }
        Assert.Equal(5, words.Distinct().Count());
        // Only turn 2 is missed, so four guessed words at 3 stars give 12.
        Assert.Equal(12, Game.TotalStars);
        Assert.True(Shown("ResultScreen"));
        Assert.True(Shown("OverallWinScreen") || Shown("OverallTieScreen"));
        if (Shown("OverallWinScreen")) Assert.Equal("Me", Text("YourName"));
        // Once the match is over, a further 61 s must leave the hint count unchanged.
        var hints = PlayerDat.HintCount;
        Run("wait 61");
        Assert.Equal(hints, PlayerDat.HintCount);
        // The log is cut at each "TURN:", and each turn's part is counted for "OPPONENT STARS:"
        // lines (n matches split into n + 1 pieces). The missed turn 2 is expected to have none
        // and every other turn one.
        Assert.Equal(new[] { 1, 0, 1, 1, 1 }, Out().Split("TURN:").Skip(1).Select(x => x.Split("OPPONENT STARS:").Length - 1));
    }

    [Fact]
    public void SimulatedMatchWithoutFiveWordsAlertsAndGoesBack()
    {
        // Offline, the simulated match cannot get its five words, so it shows the Connection error
        // dialog and goes back to "multiplayer" once that is answered.
        Online(false);
        host.Start("fakeMulti");
        Run("wait 1");
        Assert.Contains("[dialog] Connection error", Out());
        Run("answer OK", "wait 0.1");
        Assert.Equal("multiplayer", Engine.ActiveScene);
    }

    [Fact]
    public void HintsInAMatchRevealALetterUntilNoneAreLeft()
    {
        // With one hint left, a hint is spent and at least one letter slot must show something
        // other than "_" or a space. A second request must report that no hints are left.
        PlayerDat.HintCount = 1;
        host.Start("fakeMulti");
        Run("wait 0.2", "click GiveThisManAHint");
        Assert.Equal(0, PlayerDat.HintCount);
        Assert.Contains(Menu.ActiveTheme.LetterParent.GetComponentsInChildren<UnityEngine.UI.Text>(), x => x.text != "_" && x.text != " ");
        Run("click GiveThisManAHint");
        Assert.Contains("[dialog] Out of hints", Out());
    }

    [Fact]
    public void AssetsKeepNicksUniqueAndFetchWordsOfTheCategory()
    {
        var nicks = ScriptableObject.CreateInstance<FakeNickScriptable>();
        // The repeated "Ace" is dropped and insertion order is kept, giving exactly Ace, Bo.
        nicks.AddNick("Ace");
        nicks.AddNick("Ace");
        nicks.AddNick("Bo");
        Assert.Equal(new[] { "Ace", "Bo" }, nicks.NickList);
        Assert.Contains(nicks.GetRandomNick(), nicks.NickList);
        var words = ScriptableObject.CreateInstance<WordContainer>();
        words.CategoryContainer = new List<CategoryContainer>
        {
            new CategoryContainer { Category = Category.Animals, WordList = new List<string> { "CAT" } },
            new CategoryContainer { Category = Category.Fruits, WordList = new List<string> { "FIG", "KIWI" } },
        };
        // A category with one word must always return it; with two, either may come back.
        Assert.Equal("CAT", words.FetchWord(Category.Animals));
        Assert.Contains(words.FetchWord(Category.Fruits), new[] { "FIG", "KIWI" });
    }
}
