namespace Pref
{
    /// <summary>
    /// PlayerPrefs as PlaylistManager names it.
    /// </summary>
    public static class CustomPlayerPrefs
    {
    }
}
