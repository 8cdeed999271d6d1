using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Shared helpers: web requests, platform checks, the vendor login and the last opened playlist/profile
/// kept in PlayerPrefs, and the Xtream/OneStream URL builders.
/// </summary>
public static class SDKTest
{
    public enum RequestType
    {
        GET,
        POST,
        PUT,
        DELETE
    }

    private const string PurpleLoginKey = "PurpleLogin";
    private const string PurplePasswordKey = "PurplePassword";
    private const string LastPlaylistKey = "LastPlaylist";
    private const string LastProfileKey = "LastProfile";

    #region Web Request

    /// <summary>
    /// Sends a request and calls back on the main thread: success with the body, error with the server's
    /// body when it sent one, else the transport error.
    /// </summary>
    public static void SendApiRequest(string url, RequestType type, Dictionary<string, string> headers = null, string jsonBody = null,
        WWWForm form = null, Action<string> success = null, Action<string> error = null, bool RawResponse = false)
    {
        // With a form, UnityWebRequest.Post sends a POST and type is ignored; otherwise the enum
        // name is the HTTP verb.
        UnityWebRequest request = form != null ? UnityWebRequest.Post(url, form) : new UnityWebRequest(url, type.ToString());

        if (!string.IsNullOrEmpty(jsonBody))
        {
            // If a form is also given, this body replaces its upload handler. No Content-Type is
            // set here, so pass it in headers when the server needs one.
            request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(jsonBody));
        }
        // A buffer handler is set in every case so the body can be read on failure as well as on
        // success.
        request.downloadHandler = new DownloadHandlerBuffer();

        if (headers != null)
        {
            foreach (KeyValuePair<string, string> header in headers)
            {
                request.SetRequestHeader(header.Key, header.Value);
            }
        }

        // Completion runs on the main thread, so both callbacks may touch Unity objects.
        request.SendWebRequest().completed += _ =>
        {
            string body = request.downloadHandler.text;
            if (request.result == UnityWebRequest.Result.Success)
            {
                success?.Invoke(body);
            }
            else
            {
                Debug.LogError("SendApiRequest Error: " + request.error);
                // A server error page or JSON message takes priority; the transport error is used
                // only when the body is empty.
                error?.Invoke(string.IsNullOrEmpty(body) ? request.error : body);
            }
            // Disposed only after both callbacks, which get the body as a string read before.
            request.Dispose();
        };
    }

    #endregion

    #region Platform

    public static bool IsAndroidTV()
    {
        // True on every Android device, phones as well as TVs.
        return Application.platform == RuntimePlatform.Android;
    }

    #endregion

    #region Purple Login

    public static bool HasPurpleLogin()
    {
        // False when nothing is stored, or when the stored login has no data or no user.
        return GetPurplelogin()?.data?.user != null;
    }

    public static PurpleLoginDataClass GetPurplelogin()
    {
        string json = PlayerPrefs.GetString(PurpleLoginKey);
        // A missing key reads as an empty string, which gives null here rather than a parse.
        return string.IsNullOrEmpty(json) ? null : JsonUtility.FromJson<PurpleLoginDataClass>(json);
    }

    public static void SavePurpleLogin(PurpleLoginDataClass login)
    {
        PlayerPrefs.SetString(PurpleLoginKey, JsonUtility.ToJson(login));
        PlayerPrefs.Save();
    }

    public static void DeletePurpleLogin()
    {
        PlayerPrefs.DeleteKey(PurpleLoginKey);
        // Logging out also removes the password saved beside the login.
        PlayerPrefs.DeleteKey(PurplePasswordKey);
        PlayerPrefs.Save();
    }

    public static string GetPurplePassword()
    {
        return PlayerPrefs.GetString(PurplePasswordKey);
    }

    public static void SavePurplePassword(string password)
    {
        PlayerPrefs.SetString(PurplePasswordKey, password);
        PlayerPrefs.Save();
    }

    #endregion

    #region Last Playlist & Profile

    public static string GetLastPlaylist()
    {
        return PlayerPrefs.GetString(LastPlaylistKey);
    }

    public static void SaveLastPlaylist(string localId)
    {
        PlayerPrefs.SetString(LastPlaylistKey, localId);
        PlayerPrefs.Save();
    }

    public static void RemoveLastPlaylist()
    {
        // Unlike the save methods, no PlayerPrefs.Save here; the removal reaches disk at the next
        // save or at a normal quit.
        PlayerPrefs.DeleteKey(LastPlaylistKey);
    }

    public static string GetLastProfile()
    {
        return PlayerPrefs.GetString(LastProfileKey);
    }

    public static void SaveLastProfile(string profileId)
    {
        PlayerPrefs.SetString(LastProfileKey, profileId);
        PlayerPrefs.Save();
    }

    public static void RemoveLastProfile()
    {
        // Also left unsaved, like RemoveLastPlaylist.
        PlayerPrefs.DeleteKey(LastProfileKey);
    }

    #endregion

    #region Token

    /// <summary>Decodes one layer of the code API's base64 response into UTF-8 text.</summary>
    public static string DecodeToken(string token)
    {
        // Whitespace around the token is trimmed first; input that is not base64 throws
        // FormatException, and null throws.
        return Encoding.UTF8.GetString(Convert.FromBase64String(token.Trim()));
    }

    #endregion

    #region URL Builders

    public static string BuildURL_GetShortEPG(PlaylistDataClass playlist, string streamId)
    {
        return BuildURL(playlist, "get_short_epg", "short_epg", "live", "stream_id=" + streamId);
    }

    public static string BuildURL_GetEPG(PlaylistDataClass playlist, string streamId)
    {
        return BuildURL(playlist, "get_simple_data_table", "epg", "live", "stream_id=" + streamId);
    }

    public static string BuildURL_GetVodInfo(PlaylistDataClass playlist, string vodId)
    {
        return BuildURL(playlist, "get_vod_info", "info", "vod", "vod_id=" + vodId);
    }

    public static string BuildURL_GetSeriesInfo(PlaylistDataClass playlist, string seriesId)
    {
        return BuildURL(playlist, "get_series_info", "info", "series", "series_id=" + seriesId);
    }

    /// <summary>Xtream player_api.php for Xstream (1) and reseller-code (5) playlists, the OneStream API for type 4.</summary>
    private static string BuildURL(PlaylistDataClass playlist, string xtreamAction, string oneStreamAction, string mediaType, string query)
    {
        switch (playlist.type)
        {
            case "1":
            case "5":
                // Only username and password are escaped; dns is used as given, so a trailing
                // slash gives "//player_api.php", and query values go in unescaped.
                return playlist.dns + "/player_api.php?username=" + Uri.EscapeDataString(playlist.username) + "&password=" + Uri.EscapeDataString(playlist.password) + "&action=" + xtreamAction + "&" + query;
            case "4":
                // The token goes into the query unescaped.
                return playlist.dns + "/play/b2c/v1/" + oneStreamAction + "/" + mediaType + "?token=" + playlist.auth_token + "&" + query;
            default:
                // Any other playlist type gets an empty string, which callers have to check for
                // before requesting.
                return string.Empty;
        }
    }

    #endregion
}
