using UnityEngine;

/// <summary>
/// The app's version as the player build names it.
/// </summary>
public static class AppVersionHelper
{
    public static string GetVersionName()
    {
        return Application.version;
    }

    public static string GetMyCoustomVersionName()
    {
        return Application.version;
    }
}
