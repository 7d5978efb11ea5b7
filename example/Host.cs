// The host's part (what Unity's player does): loads a first scene, runs the frame loop and turns
// the player's typed commands into taps, keys and the other player's moves.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Linq;
using System.Threading;
using GooglePlayGames;
using TheNextFlow.UnityPlugins;
using UnityEngine;
using UnityEngine.UI;

public class Host
{
    /// <summary>Game time a frame advances.</summary>
    public float Step = 1f / 30f;
    /// <summary>True: a real frame passes between frames. False: frames run back to back and
    /// real time passes only while a web request is pending.</summary>
    public bool RealTime;

    public Host() { Scenes.Register(); }

    public void Start(string scene)
    {
        // Start loads the scene at once and then runs one frame, so the scene has had a frame
        // before Main reads the first command.
        Engine.LoadNow(scene);
        Frame();
    }

    public void Frame()
    {
        // In RealTime a frame sleeps Step in whole milliseconds, so 1/30 s gives 33 ms. Otherwise
        // it sleeps only while a web request is pending, polling every 2 ms, so no request is
        // still pending when Engine.Frame runs.
        if (RealTime) Thread.Sleep((int)(Step * 1000));
        else while (Engine.WebPending) Thread.Sleep(2);
        Engine.Frame(Step);
    }

    public void Wait(float seconds)
    {
        // Waits in game time, Step per frame, and stops early once quit is requested. wait 1 at a
        // Step of 1/30 runs about 30 frames, the exact count set by float rounding of t.
        for (float t = 0; t < seconds && !Engine.QuitRequested; t += Step) Frame();
    }

    /// <summary>Runs one command, then one frame. False once the game is to end.</summary>
    public bool Execute(string line)
    {
        // Everything from the first # on is a comment and is cut off before the line is split into
        // words.
        int hash = line.IndexOf('#');
        if (hash >= 0) line = line.Substring(0, hash);
        var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        // A blank or comment-only line runs no frame and logs nothing.
        if (words.Length == 0) return !Engine.QuitRequested;
        // rest(n) joins the words from index n with single spaces, so extra spaces collapse: 'type
        // Name  a  b' sets the field to 'a b'. It gives an empty string when there are n words or
        // fewer.
        Func<int, string> rest = n => string.Join(" ", words.Skip(n));
        bool done = true;
        // photon and gpg commands add their second word to the case key, so 'photon move Bob 3'
        // matches 'photon move'. A lone 'photon' matches no case and fails.
        switch (words[0] + (words.Length > 1 && (words[0] == "photon" || words[0] == "gpg") ? " " + words[1] : ""))
        {
            case "show": Show(); break;
            case "click":
                var button = Find<Button>(rest(1));
                if (button == null) done = false; else button.onClick.Invoke();
                break;
            case "type":
                var field = Find<InputField>(words.Length > 1 ? words[1] : "");
                if (field == null) done = false; else field.text = rest(2);
                break;
            case "select":
                var dropdown = Find<Dropdown>(words.Length > 1 ? words[1] : "");
                int index;
                if (dropdown == null || !int.TryParse(rest(2), out index)) done = false; else dropdown.value = index;
                break;
            case "key":
                if (rest(1) == "escape") Engine.PressKey(KeyCode.Escape); else done = false;
                break;
            case "wait":
                float seconds;
                // The invariant culture makes '0.5' mean half a second whatever the machine's
                // locale. On success it returns at once, because Wait has already run the frames
                // and breaking out would run one more.
                if (!float.TryParse(rest(1), NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) done = false;
                else { Wait(seconds); return !Engine.QuitRequested; }
                break;
            case "answer": done = MobileNativePopups.Answer(rest(1)); break;
            // quit returns at once: no frame runs and the loop in Main ends.
            case "quit": return false;
            case "photon room":
                if (words.Length < 4) done = false; else PhotonNetwork.Remote.OpenRoom(words[2], words[3]);
                break;
            case "photon join": done = words.Length > 2 && PhotonNetwork.Remote.Join(words[2]); break;
            case "photon turn": done = PhotonNetwork.Remote.BeginTurn(); break;
            case "photon move":
                int star;
                // A move that parses as an int is sent as a boxed int, and any other text as a
                // string. 'photon move Bob 3' sends 3 from Bob, and 'photon move Bob ab' sends
                // "ab".
                object move = int.TryParse(rest(3), out star) ? (object)star : rest(3);
                done = words.Length > 3 && PhotonNetwork.Remote.Move(words[2], move);
                break;
            case "photon leave": done = words.Length > 2 && PhotonNetwork.Remote.Leave(words[2]); break;
            // Instance is tested first because Remote casts Instance.RealTime and would throw a
            // NullReferenceException before Activate.
            case "gpg opponent": done = words.Length > 2 && PlayGamesPlatform.Instance != null && PlayGamesPlatform.Remote.OpponentJoins(words[2]); break;
            case "gpg invite":
                done = words.Length > 2 && PlayGamesPlatform.Instance != null;
                // Only the word 'auto' after the inviter's name marks the invitation for
                // auto-accept; any other word, or none, does not.
                if (done) PlayGamesPlatform.Remote.Invite(words[2], rest(3) == "auto");
                break;
            case "gpg send":
                // The hex may be spaced: 'gpg send 01 ff' sends the bytes 0x01 and 0xFF.
                // Odd-length or non-hex text throws FormatException and counts as a failed
                // command.
                try { done = PlayGamesPlatform.Instance != null && PlayGamesPlatform.Remote.OpponentSends(Convert.FromHexString(rest(2).Replace(" ", ""))); }
                catch (FormatException) { done = false; }
                break;
            case "gpg leave": done = PlayGamesPlatform.Instance != null && PlayGamesPlatform.Remote.OpponentLeaves(); break;
            default: done = false; break;
        }
        // Failed and unknown commands are logged with the trimmed line, without its comment, and a
        // frame still runs after them.
        if (!done) Engine.Log("? can't do: " + line.Trim());
        Frame();
        return !Engine.QuitRequested;
    }

    /// <summary>The first active object of that name holding a T, in the order the screen shows them.</summary>
    public static T Find<T>(string name) where T : Component
    {
        // Objects are searched depth-first, each parent before its children and the roots in
        // Engine.Roots order. An object with the name but no T is passed over.
        return Engine.Roots.SelectMany(Active).Where(x => x.name == name).Select(x => x.GetComponent<T>()).FirstOrDefault(x => x != null);
    }

    static System.Collections.Generic.IEnumerable<GameObject> Active(GameObject go)
    {
        // An inactive object yields nothing, so its whole subtree is skipped even where the
        // children are active themselves.
        if (!go.activeSelf) return new GameObject[0];
        return new[] { go }.Concat(Enumerable.Range(0, go.transform.childCount).SelectMany(i => Active(go.transform.GetChild(i).gameObject)));
    }

    /// <summary>Prints the active screen: each active object with what it shows.</summary>
    public void Show()
    {
        Engine.Log("== scene " + Engine.ActiveScene + " ==");
        foreach (var root in Engine.Roots) Print(root, 0);
    }

    static void Print(GameObject go, int depth)
    {
        if (!go.activeSelf) return;
        var children = Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).Where(x => x.activeSelf).ToList();
        var pad = new string(' ', depth * 2);
        // Two or more active children that are all leaf buttons with a Text print as one line of
        // [label] items, such as 'Keyboard: [A] [B] ...'. A single such child prints on its own
        // line instead.
        if (children.Count > 1 && children.All(x => x.transform.childCount == 0 && x.GetComponent<Button>() != null && x.GetComponent<Text>() != null))
        {
            Engine.Log(pad + go.name + ": " + string.Join(" ", children.Select(x => "[" + x.GetComponent<Text>().text + "]")));
            return;
        }
        var text = go.GetComponent<Text>();
        var input = go.GetComponent<InputField>();
        var dropdown = go.GetComponent<Dropdown>();
        var image = go.GetComponent<Image>();
        // Each part appears only if the object has that component. Dropdown options print as
        // index:text, for example '[0:a | 1:b] value 1'.
        Engine.Log(pad + go.name
            + (go.GetComponent<Button>() != null ? " (button)" : "")
            + (text != null ? " \"" + text.text + "\"" : "")
            + (input != null ? " [input: " + input.text + "]" : "")
            + (dropdown != null ? " [" + string.Join(" | ", dropdown.options.Select((x, i) => i + ":" + x.text)) + "] value " + dropdown.value : "")
            + (image != null ? " " + image.color : ""));
        foreach (var child in children) Print(child, depth + 1);
    }

    public static int Main(string[] args)
    {
        var host = new Host { RealTime = true };
        host.Start(args.Length > 0 ? args[0] : "menu");
        // Console lines are read on a background thread into a queue, so frames keep running while
        // nobody types. End of input marks the queue complete.
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Engine.QuitRequested)
        {
            string line;
            // A queued command runs before any idle frame, and each command runs its own frame.
            // The loop ends on quit, or when input has ended and every queued line has run.
            if (lines.TryTake(out line))
            {
                if (!host.Execute(line)) break;
            }
            else if (lines.IsCompleted) break;
            else host.Frame();
        }
        return 0;
    }
}
