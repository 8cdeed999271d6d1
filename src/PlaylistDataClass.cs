/*
 * Serializable holders for playlist records: one class keeps each playlist's identifiers,
 * credentials and source addresses as public fields, and a wrapper collects them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PlaylistDataClass
{
    public int local_id;
    public string id;
    public string user_id;
    public string playlist_name;
    public string type;
    public string dns;
    public string username;
    public string password;
    public string reseller_code;
    public string m3u_url;
    public string epg;
    public string auth_token;
    public string activateDeviceCode;
}

[Serializable]
public class PlaylistDataArryaClass
{
    /// <summary>
    /// Records sit in a list field named data rather than a bare array.
    /// </summary>
    public List<PlaylistDataClass> data;
}
