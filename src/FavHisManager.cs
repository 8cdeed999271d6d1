using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Favourites of the open profile, kept through LocalDB. A local playlist's profile keys its favourites by
/// its playlist_id, a cloud profile by its profile_id, as ProfileManager reads them.
/// </summary>
public class FavHisManager : MonoBehaviour
{
    /// <summary>
    /// Set on every Awake, so with two instances the one that woke last is used.
    /// </summary>
    public static FavHisManager Instance { get; private set; }

    public List<FavoriteDataClass> favoriteFromDB = new List<FavoriteDataClass>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Checks only the list loaded for the last profile, not LocalDB, so it is false for everything
    /// until GetFavorite or ToggleFavorite has loaded it.
    /// </summary>
    public bool IsFavorite(string contentType, string contentId)
    {
        return favoriteFromDB.Any(f => f.content_type == contentType && f.content_id == contentId);
    }

    /// <summary>
    /// Reports "added", "removed" or "error: " plus the message; exceptions, such as having no open
    /// profile, go to the callback and are not thrown.
    /// </summary>
    public void ToggleFavorite(string contentType, string contentId, Action<string> callback)
    {
        try
        {
            string profileKey = OpenProfileKey();
            FavoriteDataClass favorite = favoriteFromDB.Find(f => f.content_type == contentType && f.content_id == contentId);
            if (favorite != null)
            {
                LocalDB.Instance.DeleteFevoriteDB(favorite.local_id);
                // Reloads from LocalDB so the list, and the local_id a later removal deletes by,
                // match what is stored.
                LoadFavorites(profileKey);
                callback?.Invoke("removed");
            }
            else
            {
                LocalDB.Instance.AddFavoriteDB(new FavoriteDataClass
                {
                    content_id = contentId,
                    content_type = contentType,
                    profile_id = profileKey
                });
                LoadFavorites(profileKey);
                callback?.Invoke("added");
            }
        }
        catch (Exception ex)
        {
            callback?.Invoke("error: " + ex.Message);
        }
    }

    public void GetFavorite(string profileId, Action success, Action<string> error)
    {
        try
        {
            LoadFavorites(profileId);
            success?.Invoke();
        }
        catch (Exception ex)
        {
            error?.Invoke(ex.Message);
        }
    }

    private void LoadFavorites(string profileKey)
    {
        favoriteFromDB = LocalDB.Instance.GetAllFavoritesDB().FindAll(f => f.profile_id == profileKey);
    }

    private static string OpenProfileKey()
    {
        ProfileDataClass profile = ProfileManager.Instance.openProfile;
        // An empty user_id marks a local playlist's profile, which is keyed by playlist_id; any
        // other profile is keyed by profile_id.
        return string.IsNullOrEmpty(profile.user_id) ? profile.playlist_id : profile.profile_id;
    }
}
