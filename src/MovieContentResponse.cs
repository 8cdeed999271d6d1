/*
 * Describes one movie stream entry, along with the LinksClass it shares with live channels and
 * episodes, which holds one string per container format.
 */
using System.Collections.Generic;

[System.Serializable]
public class MovieContentDataClass
{
    public int num;
    public string name;
    public string stream_type;
    public string stream_id;
    /// <summary>
    /// Nullable, so an entry can have no tmdb_id at all, unlike the plain int in MovieInfoClass.
    /// </summary>
    public int? tmdb_id;
    public string stream_icon;
    public string rating;
    public float rating_5based;
    public string added;
    public string is_adult;
    public string category_id;
    public string container_extension;
    public string custom_sid;
    public string direct_source;
    public List<int> categories;
    public LinksClass links;
}

[System.Serializable]
public class LinksClass
{
    public string mkv;
    public string m3u8;
    public string ts;
    public string mp4;
    public string avi;
    public string divx;
}
