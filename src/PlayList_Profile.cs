/*
 * Plain serializable containers for profile data with no behavior of their own. A profile-image
 * catalogue groups named categories, each holding titled image URLs. A profile bundle pairs a
 * playlist id with a list of profiles, and each profile carries favorite and history counts per
 * content kind plus its own profile record.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Networking;
using EnhancedUI.EnhancedScroller;
using UnityEngine.UI;
using TMPro;
using EnhancedUI;

[Serializable]
public class ProfileImageClass
{
    public List<ProfileImageListClass> categories;
}

[Serializable]
public class ProfileImageListClass
{
    public string name;
    public List<PIDataClass> items;
}

[Serializable]
public class PIDataClass
{
    public string title;
    public string imageUrl;
}

[Serializable]
public class AllProfileData
{
    public List<ProfileData> profiles;
    public string playlistId;
}

[Serializable]
public class ProfileData
{
    /// <summary>
    /// The favorite and history counts have identical live_tv, movie and show fields but are kept
    /// as separate types.
    /// </summary>
    public FavoriteCountsClass favorite_counts;
    public HistoryCountsClass history_counts;
    public ProfileDataClass profile;
}

[Serializable]
public class FavoriteCountsClass
{
    public int live_tv;
    public int movie;
    public int show;
}

[Serializable]
public class HistoryCountsClass
{
    public int live_tv;
    public int movie;
    public int show;
}

[Serializable]
public class ProfileDataClass
{
    public int local_id;
    public string _id;
    public string deviceId;
    public string last_used;
    public string parental_pin;
    public string pin;
    public string playlist_id;
    public string profile_id;
    public string profile_image;
    public string profile_name;
    public string user_id;
}
