// The host's part: what each scene holds, built in code as the engine would load it, with the
// components' fields wired and each button calling the method that the game meant for it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds every scene's objects in code. Each builder creates the objects, adds components, assigns
/// the components' fields and attaches button listeners.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Keys makes one button per character. The Turkish set has 29 letters, with no Q, W or X, and
    /// the English set has 26.
    /// </summary>
    const string English = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
    const string Turkish = "ABCÇDEFGĞHIİJKLMNOÖPRSŞTUÜVYZ";

    /// <summary>
    /// 'main' and 'multi' share one builder, as do 'multiplayer' and 'fakeMulti'; each pair differs
    /// only by the flag passed.
    /// </summary>
    public static void Register()
    {
        Engine.Scenes["menu"] = MenuScene;
        Engine.Scenes["main"] = () => GameScene(false);
        Engine.Scenes["multi"] = () => GameScene(true);
        Engine.Scenes["main_menu"] = MainMenuScene;
        Engine.Scenes["multiplayer"] = () => MultiScene(false);
        Engine.Scenes["fakeMulti"] = () => MultiScene(true);
    }

    /// <summary>
    /// A null parent makes a root object. An object made inactive here hides its whole subtree from
    /// Host.Find and Host.Show.
    /// </summary>
    static GameObject Obj(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

    static Text Label(string name, Transform parent, string text = "", bool active = true)
    {
        var label = Add<Text>(Obj(name, parent, active));
        label.text = text;
        return label;
    }

    /// <summary>
    /// A null onClick gives a button with no listener; the PrintScrnButton objects are made this
    /// way.
    /// </summary>
    static Button Click(string name, Transform parent, UnityAction onClick)
    {
        var button = Add<Button>(Obj(name, parent));
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Each letter becomes an object named after the letter, with a Text showing it and a Button
    /// with no listener. The array keeps the order of the letters string.
    /// </summary>
    static GameObject[] Keys(Transform parent, string letters)
    {
        return letters.Select(x =>
        {
            var key = Label(x.ToString(), parent, x.ToString()).gameObject;
            Add<Button>(key);
            return key;
        }).ToArray();
    }

    /// <summary>
    /// The six parts are always made inactive and in this fixed order, so index 0 is Head and index
    /// 5 is RightLeg.
    /// </summary>
    static GameObject[] Parts(Transform parent)
    {
        return new[] { "Head", "Body", "LeftArm", "RightArm", "LeftLeg", "RightLeg" }.Select(x => Obj(x, parent, false)).ToArray();
    }

    static AudioClip Clip(string name) { return new AudioClip { name = name, length = 1f }; }

    #region First generation
    static void MenuScene()
    {
        Add<Localization>(Obj("Localization"));
        var menu = Add<Menu>(Obj("Menu"));
        var connection = Add<Connection>(Obj("Connection"));

        var main = Obj("MainMenu");
        // The warning label and the asset marker start hidden.
        menu.uyari = Label("uyari", main.transform, "No internet connection!", false).gameObject;
        menu.asset = Label("asset", main.transform, "(!)", false).gameObject;
        Click("KelimeSayiDegistirFalse", main.transform, () => menu.KelimeSayiDegistir(false));
        menu.KelimeSayisi = Add<InputField>(Obj("KelimeSayisi", main.transform));
        Click("KelimeSayiDegistirTrue", main.transform, () => menu.KelimeSayiDegistir(true));
        Click("Basla", main.transform, menu.Basla);
        Click("Login", main.transform, connection.Login);
        Click("Cikis", main.transform, menu.Cikis);

        var multi = Obj("MultiplayerMenu", null, false);
        Click("QuickPlay", multi.transform, connection.QuickPlay);
        Click("InviteGame", multi.transform, connection.InviteGame);
        connection.MainMenu = main;
        connection.MultiplayerMenu = multi;

        var invitation = Obj("InvitationConfirmationScreen", null, false);
        connection.InvitationConfirmationScreen = invitation;
        connection.Invitor = Label("Invitor", invitation.transform);
        // Each answer button gets two listeners, added in this order: the answer goes to
        // connection.InviteResult, then the invitation screen is hidden.
        Click("InviteResultTrue", invitation.transform, () => connection.InviteResult(true)).onClick.AddListener(() => invitation.SetActive(false));
        Click("InviteResultFalse", invitation.transform, () => connection.InviteResult(false)).onClick.AddListener(() => invitation.SetActive(false));

        connection.PrintScrnHolder = Obj("PrintScrnHolder", null, false);
        connection.PrintScrnText = Label("PrintScrnText", connection.PrintScrnHolder.transform);
        connection.PrintScrnButton = Click("PrintScrnButton", connection.PrintScrnHolder.transform, null);
    }

    static void GameScene(bool twoPlayers)
    {
        var hangman = Add<Hangman>(Obj("Hangman"));
        hangman.RakipliOyun = twoPlayers;
        hangman.winsound = Clip("winsound");
        hangman.lostsound = Clip("lostsound");
        Click("BackToMenu", null, hangman.BackToMenu);
        hangman.KalanKelimeSayisi = Label("KalanKelimeSayisi", null);
        hangman.IpucuText = Label("IpucuText", null);
        hangman.DroppableParts = Parts(Obj("Gallows").transform);
        // Parts makes all six hidden, and here every one is turned on again.
        foreach (var part in hangman.DroppableParts) part.SetActive(true);
        var word = Obj("Word").transform;
        // Makes fourteen hidden slots, Letter1 to Letter14, each showing '_'.
        hangman.Word = Enumerable.Range(1, 14).Select(i => Label("Letter" + i, word, "_", false).gameObject).ToArray();
        // The keyboard follows the system language: Turkish gives 29 keys, and any other language
        // gives the 26 English ones.
        hangman.Buttons = Keys(Obj("Keyboard").transform, Application.systemLanguage == SystemLanguage.Turkish ? Turkish : English);

        hangman.FinishScreen = Obj("FinishScreen", null, false);
        hangman.FinishMessage = Label("FinishMessage", hangman.FinishScreen.transform);
        Click("Reset", hangman.FinishScreen.transform, hangman.Reset);

        hangman.PrintScrnHolder = Obj("PrintScrnHolder", null, false);
        hangman.PrintScrnText = Label("PrintScrnText", hangman.PrintScrnHolder.transform);
        hangman.PrintScrnButton = Click("PrintScrnButton", hangman.PrintScrnHolder.transform, null);
        Label("PrintScrnButtonText", hangman.PrintScrnButton.transform);
    }
    #endregion

    #region Remake
    /// <summary>
    /// Gives the parent object for each listed Theme field. The parent is looked up in made, so it
    /// must be a GameObject field created earlier in the first pass, or the lookup throws
    /// KeyNotFoundException. Fields not listed go under Holder.
    /// </summary>
    static readonly Dictionary<string, string> Parents = new Dictionary<string, string>
    {
        { "CategoryDropdown", "CategorySelect" }, { "BeginSinglePlayButton", "CategorySelect" },
        { "CategoryDisplay", "SinglePlay" }, { "HangmanParts", "SinglePlay" }, { "Keyboard", "SinglePlay" },
        { "LetterParent", "SinglePlay" }, { "HintButtonText", "SinglePlay" }, { "TimeCounter", "SinglePlay" },
        { "KeyboardAvoider", "SinglePlay" }, { "KeyboardAvoiderExternalText", "SinglePlay" },
        { "PlayerOneName", "SinglePlay" }, { "PlayerOneScore", "SinglePlay" }, { "PlayerTwoName", "SinglePlay" }, { "PlayerTwoScore", "SinglePlay" },
        { "ResultScreen_Result", "ResultScreen" }, { "Stars", "ResultScreen" }, { "ResultScreen_Word", "ResultScreen" },
        { "ResultScreen_Hint", "ResultScreen" }, { "ResultScreen_InfoButton", "ResultScreen" },
        { "MyName", "QuickMatchPanel" }, { "MyName_FriendsPlay", "FriendsPlayPanel" }, { "FriendName", "FriendsPlayPanel" },
        { "ResultScreen_CountDown", "MultiPartialResultScreen" },
        { "WinnerName", "OverallLoseScreen" }, { "WinnerStars", "OverallLoseScreen" }, { "YourStars_Lose", "OverallLoseScreen" },
        { "YourName", "OverallWinScreen" }, { "YourStars_Win", "OverallWinScreen" }, { "LoserStars", "OverallWinScreen" },
        { "YourStars_Tie", "OverallTieScreen" }, { "OppStars_Tie", "OverallTieScreen" },
    };

    // In a match the turn's result is shown on the partial result screen.
    static readonly string[] OnPartialResult = { "ResultScreen_Result", "Stars", "ResultScreen_Word" };
    /// <summary>
    /// Only these first-pass objects start active: the theme root, its main menu and the theme
    /// selector background. Every other first-pass object starts hidden.
    /// </summary>
    static readonly string[] Shown = { "Holder", "MainMenu", "ThemeSelectorBackground" };
    /// <summary>
    /// Gives each theme id its price, indexed by ThemeType value, so theme 0 costs 0. BuildTheme
    /// reads Prices[id], so an id above 3 throws.
    /// </summary>
    static readonly int[] Prices = { 0, 10, 25, 50 };

    /// <summary>One theme's objects, made from Theme's fields: each object named after its field.</summary>
    static Theme BuildTheme(int id, bool match)
    {
        var theme = new Theme();
        var made = new Dictionary<string, GameObject>();
        var fields = typeof(Theme).GetFields();
        Func<string, Transform> parentOf = field =>
        {
            string parent;
            // For a match, these three fields go under MultiPartialResultScreen. The check runs
            // before Parents, so it overrides their ResultScreen parent.
            if (match && OnPartialResult.Contains(field)) return made["MultiPartialResultScreen"].transform;
            // Holder alone is a root. For example, CategoryDropdown goes under CategorySelect, and
            // a field missing from Parents goes under the theme root.
            return Parents.TryGetValue(field, out parent) ? made[parent].transform : (field == "Holder" ? null : made["Holder"].transform);
        };
        // First pass: makes every GameObject field except LetterPrefab, so that later objects can
        // be parented to them.
        foreach (var f in fields.Where(x => x.FieldType == typeof(GameObject) && x.Name != "LetterPrefab"))
        {
            // Only the root is named by id, Theme0 to Theme3, and the other objects keep their
            // field names. Since Holder and MainMenu start active in all four themes, Host.Find
            // returns the first active match in root order.
            made[f.Name] = Obj(f.Name == "Holder" ? "Theme" + id : f.Name, parentOf(f.Name), Shown.Contains(f.Name));
            f.SetValue(theme, made[f.Name]);
        }
        // Second pass: each field of a UI type gets a new object holding that component.
        // GameObject, colour, enum and int fields leave value null here and are not set.
        foreach (var f in fields)
        {
            object value = null;
            if (f.FieldType == typeof(Text)) value = Label(f.Name, parentOf(f.Name));
            else if (f.FieldType == typeof(InputField)) value = Add<InputField>(Obj(f.Name, parentOf(f.Name)));
            else if (f.FieldType == typeof(Dropdown)) value = Add<Dropdown>(Obj(f.Name, parentOf(f.Name)));
            else if (f.FieldType == typeof(Button)) value = Add<Button>(Obj(f.Name, parentOf(f.Name)));
            else if (f.FieldType == typeof(Transform)) value = Obj(f.Name, parentOf(f.Name)).transform;
            else if (f.FieldType == typeof(Image[]))
            {
                var stars = Obj(f.Name, parentOf(f.Name)).transform;
                // Three Image children, Star1 to Star3, sit under one object named after the
                // field.
                value = Enumerable.Range(1, 3).Select(i => Add<Image>(Obj("Star" + i, stars))).ToArray();
            }
            else if (f.Name == "Keyboard") value = Keys(Obj(f.Name, parentOf(f.Name)).transform, English);
            else if (f.Name == "HangmanParts") value = Parts(Obj(f.Name, parentOf(f.Name)).transform);
            if (value != null) f.SetValue(theme, value);
        }
        // LetterPrefab is made last, under a hidden Prefabs child of the theme root, so it never
        // shows; Holder must already exist.
        theme.LetterPrefab = Obj("Letter", Obj("Prefabs", theme.Holder.transform, false).transform);
        Add<Text>(theme.LetterPrefab);
        // The button is renamed after creation, so Host commands reach it as StartSingleGame
        // rather than by its field name.
        theme.BeginSinglePlayButton.name = "StartSingleGame";
        theme.TakenStarColor = Color.yellow;
        theme.NotTakenStarColor = Color.gray;
        // The cast maps ids 0 to 3 onto ThemeA to ThemeD.
        theme.ThemeCategory = (ThemeType)id;
        theme.Price = Prices[id];
        return theme;
    }

    static void MainMenuScene()
    {
        var game = Obj("Game");
        // MenuController and HangmanRemake share the Game object. The buttons of every theme call
        // these same two instances.
        var menu = Add<MenuController>(game);
        var remake = Add<HangmanRemake>(game);
        Add<PageManager>(Obj("PageManager"));
        Add<AppRating>(Obj("AppRating"));
        menu.WinSound = Clip("WinSound");
        menu.LoseSound = Clip("LoseSound");
        menu.Themes = Enumerable.Range(0, 4).Select(i => BuildTheme(i, false)).ToList();
        foreach (var theme in menu.Themes)
        {
            var main = theme.MainMenu.transform;
            Click("Play", main, remake.Play);
            Click("ThemeSelectorScreenTrue", main, () => menu.ThemeSelectorScreen(true));
            Click("ShowLeaderBoards", main, menu.ShowLeaderBoards);
            Click("GiveStars", main, menu.GiveStars);
            Click("OpenMulti", main, menu.OpenMulti);
            theme.BeginSinglePlayButton.onClick.AddListener(remake.StartSingleGame);
            Click("GiveThisManAHint", theme.SinglePlay.transform, remake.GiveThisManAHint);
            Click("NextPuzzle", theme.ResultScreen.transform, remake.NextPuzzle);
            Click("MainMenu", theme.ResultScreen.transform, menu.MainMenu);
        }
        menu.ThemeSelectionScreen = Obj("ThemeSelectionScreen", null, false);
        var screen = menu.ThemeSelectionScreen.transform;
        for (int i = 0; i < 4; i++)
        {
            // id copies the loop variable, so each lambda buys its own theme; capturing i would
            // give every button 4 once the loop ends.
            int id = i;
            Click("BuyTheme" + id, screen, () => menu.BuyTheme(id));
        }
        // The labels are filled from Prices, for example 'Price: 10' for theme B. Theme A gets no
        // label.
        menu.ThemeB_Prices = Label("ThemeB_Prices", screen, "Price: " + Prices[1]).gameObject;
        menu.ThemeC_Prices = Label("ThemeC_Prices", screen, "Price: " + Prices[2]).gameObject;
        menu.ThemeD_Prices = Label("ThemeD_Prices", screen, "Price: " + Prices[3]).gameObject;
        Click("ThemeSelectorScreenFalse", screen, () => menu.ThemeSelectorScreen(false));
    }

    /// <summary>The fake opponents' nicks, loaded from the game's data as the engine loads an asset.</summary>
    public static FakeNickScriptable LoadNicks()
    {
        // Reads Resources/FakeNicks.txt next to the running program, one trimmed nick per line,
        // and skips blank lines. A missing file makes ReadAllLines throw an IOException.
        var nicks = ScriptableObject.CreateInstance<FakeNickScriptable>();
        foreach (var nick in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "FakeNicks.txt")))
            if (nick.Trim().Length > 0) nicks.AddNick(nick.Trim());
        return nicks;
    }

    static void MultiScene(bool fake)
    {
        var menu = Add<RM_MultiMenu>(Obj("RM_MultiMenu"));
        menu.FakeMulti = fake;
        // connectMan stays null in the fake scene and is used only inside the !fake branches.
        ConnectMan connectMan = null;
        if (!fake)
        {
            var network = Obj("Network");
            connectMan = Add<ConnectMan>(network);
            Add<TurnMan>(network);
        }
        var hangman = Add<MultiHangman>(Obj("MultiHangman"));
        // Only the fake scene gets FakeMulti with the loaded nicks, and only the real one gets the
        // Network object with ConnectMan and TurnMan.
        if (fake) Add<FakeMulti>(Obj("FakeMulti")).NickScriptable = LoadNicks();
        // Built with match set to true, so each theme shows its turn result on
        // MultiPartialResultScreen.
        menu.Themes = Enumerable.Range(0, 4).Select(i => BuildTheme(i, true)).ToList();
        foreach (var theme in menu.Themes)
        {
            if (!fake)
            {
                Click("QuickMatchSelect", theme.MainMenu.transform, menu.QuickMatchSelect);
                Click("FriendsPlaySelect", theme.MainMenu.transform, menu.FriendsPlaySelect);
                Click("GoBackMainMenu", theme.MainMenu.transform, menu.GoBackMainMenu);
                // Both panels get their own UserConnect and OpenMainMenu buttons, wired to the
                // same two methods.
                foreach (var panel in new[] { theme.QuickMatchPanel, theme.FriendsPlayPanel })
                {
                    Click("UserConnect", panel.transform, connectMan.UserConnect);
                    Click("OpenMainMenu", panel.transform, menu.OpenMainMenu);
                }
            }
            Label("Searching", theme.ConnectingPanel.transform, "Searching for an opponent...");
            // The connecting panel gets a HangmanAnimator with its own six hidden parts under
            // Animation.
            Add<HangmanAnimator>(theme.ConnectingPanel).HangParts = Parts(Obj("Animation", theme.ConnectingPanel.transform).transform);
            Click("GiveThisManAHint", theme.SinglePlay.transform, hangman.GiveThisManAHint);
            Click("MatchAgain", theme.ResultScreen.transform, menu.MatchAgain);
            Click("GoBackMainMenu", theme.ResultScreen.transform, menu.GoBackMainMenu);
        }
    }
    #endregion
}
