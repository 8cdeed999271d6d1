using System;

/// <summary>
/// A favourite as LocalDB stores it: the content, its type and the profile it belongs to.
/// </summary>
[Serializable]
public class FavoriteDataClass
{
    public int local_id;
    public string _id;
    public string content_id;
    public string content_type;
    public string content_url;
    public string episode;
    public string favorite_id;
    public string imdb;
    public string profile_id;
    public string season;
    public string tmdb;
}
