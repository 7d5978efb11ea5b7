using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the host does, with frames back to back, against the word server replacement
/// started on this machine; each test gets fresh PlayerPrefs.
/// </summary>
public abstract class Play : IDisposable
{
    static WebApplication server;
    static string address;
    protected readonly Host host = new Host();
    readonly StringWriter output = new StringWriter();
    readonly string prefs = Path.Combine(Path.GetTempPath(), "hangman-test-" + Guid.NewGuid());

    protected Play()
    {
        if (server == null)
        {
            server = WordServer.Create("http://127.0.0.1:0");
            server.StartAsync().Wait();
            address = server.Urls.First();
        }
        Online(true);
        Environment.SetEnvironmentVariable("HANGMAN_PREFS", prefs);
        Environment.SetEnvironmentVariable("GPG_PLAYER", null);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");
        PhotonNetwork.Reset();
        Engine.Reset();
        ReklamScript.BannerGizle();
        Engine.Out = output;
    }

    protected static void Online(bool online) { Environment.SetEnvironmentVariable("http_proxy", online ? address : null); }

    /// <summary>Runs the player's commands; "wait" lets game time pass.</summary>
    protected void Run(params string[] commands)
    {
        foreach (var command in commands) host.Execute(command);
    }

    /// <summary>What the game printed since the last call, the screen included when asked.</summary>
    protected string Out(bool show = false)
    {
        if (show) host.Show();
        var text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    protected static T Find<T>(string name) where T : Component { return Host.Find<T>(name); }
    protected static string Text(string name) { return Find<UnityEngine.UI.Text>(name).text; }
    protected static bool Shown(string name) { return Host.Find<Transform>(name) != null; }

    public void Dispose()
    {
        Engine.Out = Console.Out;
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }
}
