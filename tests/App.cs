using System;
using System.IO;
using System.Text;
using Server;
using UnityEngine;

/// <summary>
/// Starts the program as the example does, in a fresh data folder and pointed at the stub server, and
/// feeds it command lines.
/// </summary>
public sealed class App
{
    private static readonly Lazy<StubServer> server = new Lazy<StubServer>(() =>
    {
        var s = new StubServer();
        s.Start(0);
        Environment.SetEnvironmentVariable("ENDPOINT_URL", s.ConfigUrl);
        return s;
    });

    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    public static StubServer Server { get { return server.Value; } }

    public App Start(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string rebrand = null)
    {
        _ = Server;
        Capture(() => Host.Start(new Host.Options { DataFolder = DataFolder, Platform = platform, RebrandCode = rebrand }));
        return this;
    }

    /// <summary>Runs the lines in order; returns all they printed (the program's log among it).</summary>
    public string Do(params string[] lines)
    {
        return Capture(() =>
        {
            foreach (string line in lines) Host.Execute(line);
        });
    }

    /// <summary>The value a "show" line prints.</summary>
    public string Show(string reference)
    {
        string line = Host.Execute("show " + reference);
        return line.Substring(reference.Length + 3);
    }

    /// <summary>Starts the first run and goes through the language screen to the config.</summary>
    public App FirstRun(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string rebrand = null)
    {
        Start(platform, rebrand);
        Do("wait 3.5", "call ScreenManager.Button_SelectLanguage 0", "call ScreenManager.Button_NextOnFirstThing",
            "call ScreenManager.Button_NextOnFirstThing", "wait 1.5");
        return this;
    }

    /// <summary>First run, consent, then the vendor login skipped: the add-playlist options are open.</summary>
    public App ToLoginOptions(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        FirstRun(platform);
        Do("call ScreenManager.PurplePolicy_CheckButton", "call ScreenManager.PurplePolicy_IAgree", "wait 1",
            "call PurpleLoginManager.Button_Skip");
        return this;
    }

    /// <summary>Adds the server's Xtream playlist (demo/demo123) from the login options.</summary>
    public App AddXtream(string name = "Demo", string user = "demo", string password = "demo123")
    {
        Do("call AllLoginManager.Button_LoginOption 1", "type AllLoginManager.playlistNameInput " + name,
            "type AllLoginManager.usernameInput " + user, "type AllLoginManager.passwordInput " + password,
            "type AllLoginManager.urlInput " + Server.BaseUrl, "call AllLoginManager.Button_Submit", "wait 1.5");
        return this;
    }

    /// <summary>From a fresh start to the dashboard of the Xtream playlist (its demo profile); the first
    /// fetch asks before movies and series, and both are started.</summary>
    public App ToDashboard(RuntimePlatform platform = RuntimePlatform.WindowsPlayer)
    {
        ToLoginOptions(platform).AddXtream();
        Do("click PlaylistButtonPrefab.playlistButton", "wait 2", "click DataFetchManager.startIn", "wait 1",
            "click DataFetchManager.startIn", "wait 2");
        return this;
    }

    private static string Capture(Action action)
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        console.Write(output.ToString());
        return output.ToString();
    }
}
