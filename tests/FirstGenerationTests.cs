/*
 * Tests of the first-generation game, run through the Play harness. Each test starts the "menu"
 * scene with host.Start and feeds Run commands: clicks, waits, keys, and "gpg" commands that play
 * the other side of the sign-in, room and messaging. It then checks shown objects, texts, Out's
 * log lines, Engine.ActiveScene, and the words that WordServer.Load reads from words.txt. The test
 * sets the environment variables LANG and GPG_PLAYER before the step that reads them. PressWord
 * and EnterRoom are shared steps: one guesses the current word, the other brings a signed-in
 * player into the "multi" scene.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class FirstGenerationTests : Play
{
    /// <summary>
    /// Looked up on every use, so after a scene load or reload it gives the Hangman of the current
    /// scene rather than one from an earlier scene.
    /// </summary>
    static Hangman Game { get { return UnityEngine.Object.FindObjectOfType<Hangman>(); } }

    void PressWord()
    {
        // Clicks each distinct letter of the keyword once, which the tests treat as guessing the
        // whole word; for ELEPHANT that is E, L, P, H, A, N, T, seven clicks for eight letters.
        foreach (var letter in Game.keyword.Distinct()) Run("click " + letter);
    }

    [Fact]
    public void ConnectionCheckShowsNoWarningOnlineAndBlinksOffline()
    {
        host.Start("menu");
        Run("wait 1");
        Assert.False(Shown("uyari"));
        Online(false);
        host.Start("menu");
        Run("wait 2");
        Assert.True(Shown("uyari"));
        // Visibility of the asset object is sampled and then compared one second later; a change
        // shows it blinks rather than staying on or off.
        bool before = Shown("asset");
        Run("wait 1");
        Assert.NotEqual(before, Shown("asset"));
    }

    [Fact]
    public void WordCountStaysWithinOneToNine()
    {
        host.Start("menu");
        // Eight raises must end on 9 and ten lowers on 1. From 9 the count would otherwise reach
        // -1, so this checks both bounds, and that Storage.KelimeSayisi follows the field.
        Run(Enumerable.Repeat("click KelimeSayiDegistirTrue", 8).ToArray());
        Assert.Equal("9", Find<UnityEngine.UI.InputField>("KelimeSayisi").text);
        Run(Enumerable.Repeat("click KelimeSayiDegistirFalse", 10).ToArray());
        Assert.Equal("1", Find<UnityEngine.UI.InputField>("KelimeSayisi").text);
        Assert.Equal(1, Storage.KelimeSayisi);
    }

    [Fact]
    public void TurkishSystemLanguageGivesTurkishTextsAndWords()
    {
        // The stub Application.systemLanguage reads LANG each time it is asked, so setting it
        // before host.Start makes the game choose Turkish.
        Environment.SetEnvironmentVariable("LANG", "tr_TR.UTF-8");
        host.Start("menu");
        // Login is expected to fail here, which brings up the Turkish connection error text.
        Run("click Login");
        Assert.Equal("Bağlantı hatası", Text("PrintScrnText"));
        Run("click Basla", "wait 1");
        // The keyword must be one of the Turkish entries of words.txt, so the word request carried
        // the Turkish language.
        Assert.Contains(Game.keyword, WordServer.Load().Where(x => x.Lang == "tr").Select(x => x.Text));
        // A word whose hint is "-" loads with a null hint, so the hint text may be empty;
        // otherwise it must carry the Turkish prefix.
        Assert.True(Text("IpucuText") == "" || Text("IpucuText").StartsWith("İpucu: "));
        // A button named Ş must exist, a letter that only the Turkish keyboard is expected to
        // have.
        Assert.NotNull(Find<UnityEngine.UI.Button>("Ş"));
    }

    [Fact]
    public void OnePlayerWordWonPlaysTheWinSoundAndFailedRevealsTheWord()
    {
        host.Start("menu");
        Run("click Basla", "wait 1");
        // For a word without a hint the expected text is "", which every string contains, so only
        // hinted words are really checked.
        Assert.Contains(WordServer.Load().First(x => x.Text == Game.keyword).Hint ?? "", Text("IpucuText"));
        // Called only to drain the output gathered so far, so the next Out holds just what this
        // word's play logs.
        Out();
        PressWord();
        Assert.Equal("YOU WON!", Text("FinishMessage"));
        Assert.Contains("[sound] winsound", Out());

        Run("click Reset", "wait 1");
        // Six clicked letters that are not in the word; the test expects that to fail the word.
        foreach (var letter in "ABCDEFGHIJKLMNOPQRSTUVWXYZ".Where(x => !Game.keyword.Contains(x)).Take(6)) Run("click " + letter);
        Assert.Equal("YOU FAILED!", Text("FinishMessage"));
        // The first keyword.Length letter slots, read in order, must spell the keyword, so failing
        // reveals the whole word.
        Assert.Equal(Game.keyword, string.Concat(Game.Word.Take(Game.keyword.Length).Select(x => x.GetComponent<UnityEngine.UI.Text>().text)));
        Assert.Contains("[sound] lostsound", Out());

        // SceneManager.LoadScene takes effect at the end of the frame, so a short wait comes
        // before the scene check.
        Run("key escape", "wait 0.1");
        Assert.Equal("menu", Engine.ActiveScene);
    }

    [Fact]
    public void SignInShowsTheMultiplayerMenuOrStaysOnTheMainMenu()
    {
        host.Start("menu");
        Run("click Login");
        Assert.Equal("Connection error", Text("PrintScrnText"));
        Assert.True(Shown("MainMenu") && !Shown("MultiplayerMenu"));
        // With GPG_PLAYER set, the same Login click is expected to succeed and swap the main menu
        // for the multiplayer menu.
        Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
        Run("click Login");
        Assert.Equal("Connection established", Text("PrintScrnText"));
        Assert.True(Shown("MultiplayerMenu") && !Shown("MainMenu"));
    }

    /// <summary>
    /// Commands in before run after the menu starts and before signing in, so a caller can change
    /// settings first. The "gpg opponent" command supplies the opponent, and the wait lets the
    /// "multi" scene load.
    /// </summary>
    void EnterRoom(string opponent, params string[] before)
    {
        Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
        host.Start("menu");
        Run(before);
        Run("click Login", "click QuickPlay", "gpg opponent " + opponent, "wait 1");
        Assert.Equal("multi", Engine.ActiveScene);
    }

    [Fact]
    public void TwoPlayerSenderSharesTheIdsPlaysEachWordAndComparesScores()
    {
        EnterRoom("yan");
        Run("click BackToMenu", "wait 0.1");
        Out();
        // After going back to the menu, one lower click is made before quick play; the sent
        // message must then carry two word ids.
        Run("click KelimeSayiDegistirFalse", "click Login", "click QuickPlay", "gpg opponent zed", "wait 1");
        var output = Out();
        Assert.DoesNotContain("EXCEPTION", output);
        // The line is the logged hex of the sent message; Substring(18) drops the "[play games]
        // sent " prefix and the rest is decoded to bytes.
        var sent = Convert.FromHexString(output.Split('\n').First(x => x.StartsWith("[play games] sent 49")).Substring(18).Trim());
        // Layout as read here: one byte, two 4-byte values, then one 4-byte value per id, so 17
        // bytes for two ids.
        Assert.Equal(1 + 4 + 4 + 2 * 4, sent.Length);
        // Ids travel as floats; with 1 + 4 + 4 bytes before them, the first id starts at byte 9
        // and the second at 13.
        var ids = Enumerable.Range(0, 2).Select(i => (int)BitConverter.ToSingle(sent, 9 + i * 4)).ToList();
        var words = WordServer.Load();
        // The sender plays the words of the ids it sent, in the order it sent them.
        Assert.Equal(words.First(x => x.Id == ids[0]).Text, Game.keyword);

        PressWord();
        Run("click PrintScrnButton", "wait 1");
        Assert.Equal("1 word(s) left", Text("KalanKelimeSayisi"));
        Assert.Equal(words.First(x => x.Id == ids[1]).Text, Game.keyword);
        PressWord();
        // Finishing both words sends a message starting 5342. The opponent's 5341 then gives YOU
        // WON!, while the receiver test, which gets 5342 from its opponent, expects YOU LOST!.
        Assert.Contains("[play games] sent 5342", Out());
        Run("gpg send 5341");
        Assert.Equal("YOU WON!", Text("PrintScrnText"));
        Run("click PrintScrnButton", "wait 0.1");
        Assert.Equal("menu", Engine.ActiveScene);
        // After going from the menu to a room and back twice, exactly one root object may hold a
        // Connection.
        Assert.Single(Engine.Roots, x => x.GetComponent<Connection>() != null);
    }

    [Fact]
    public void TwoPlayerReceiverFetchesEachWordByTheSentIds()
    {
        EnterRoom("abe");
        // The message has the same layout the sender test reads, so the receiver takes the ids
        // from it and fetches each word and hint by id.
        Run("gpg send 4900000040000000000000803f0000a040", "wait 1");
        Assert.Equal("ELEPHANT", Game.keyword);
        Assert.Equal("Hint: The largest land animal", Text("IpucuText"));
        PressWord();
        Run("click PrintScrnButton", "wait 1");
        Assert.Equal("CANADA", Game.keyword);
        PressWord();
        Out();
        Run("click PrintScrnButton", "wait 1");
        // The last word's continue click must not log an exception while waiting for the
        // opponent's result.
        Assert.DoesNotContain("EXCEPTION", Out());
        Run("gpg send 5342");
        Assert.Equal("YOU LOST!", Text("PrintScrnText"));
    }

    [Fact]
    public void InvitationsAreDeclinedAcceptedOrJoinedAtOnce()
    {
        Environment.SetEnvironmentVariable("GPG_PLAYER", "ann");
        host.Start("menu");
        // The invitation arrives after the InviteGame click, and the confirmation screen names the
        // inviter.
        Run("click InviteGame", "gpg invite bob");
        Assert.Equal("bob invited you to play", Text("Invitor"));
        Run("click InviteResultFalse");
        Assert.Contains("invitation declined", Out());
        Assert.False(Shown("InvitationConfirmationScreen"));
        Run("gpg invite cat", "click InviteResultTrue", "wait 0.5");
        Assert.Equal("multi", Engine.ActiveScene);
        // An invitation marked auto is expected to be joined without the confirmation, leaving
        // Storage.BenVericiMiyim true.
        Run("gpg leave", "wait 2", "gpg invite dan auto", "wait 0.5");
        Assert.Equal("multi", Engine.ActiveScene);
        Assert.True(Storage.BenVericiMiyim);
    }

    [Fact]
    public void OpponentLeavingShowsTheMessageThenTheMenu()
    {
        EnterRoom("zed");
        // The opponent's departure shows a message naming them, and about a second later the game
        // is back on the menu.
        Run("gpg leave");
        Assert.Equal("zed left the game", Text("PrintScrnText"));
        Run("wait 1.2");
        Assert.Equal("menu", Engine.ActiveScene);
    }
}
