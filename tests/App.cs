using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Starts the program as the example does, in a fresh data folder, and feeds it command lines.
/// </summary>
public sealed class App
{
    public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));

    public App Start(RuntimePlatform platform = RuntimePlatform.WindowsPlayer, string rebrand = null)
    {
        Host.Start(new Host.Options { DataFolder = DataFolder, Platform = platform, RebrandCode = rebrand });
        return this;
    }

    /// <summary>Runs the lines in order and returns what the last one printed.</summary>
    public string Do(params string[] lines)
    {
        return lines.Select(Host.Execute).LastOrDefault();
    }

    /// <summary>The value a "show" line prints.</summary>
    public string Show(string reference)
    {
        return Host.Execute("show " + reference).Substring(reference.Length + 3);
    }
}
