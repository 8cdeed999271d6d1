/*
 * Models a series detail result: RootData pairs a list of seasons with the series-level Info,
 * while EpisodeDataClass and EpisodeInfo describe single episodes with their own links and
 * details. An episode refers to its season by the int season field, but Season stores
 * season_number as a string, so matching the two needs a conversion.
 */
using System.Collections.Generic;

[System.Serializable]
public class RootData
{
    public List<Season> seasons;
    public Info info;
}

[System.Serializable]
public class Season
{
    public string air_date;
    public int episode_count;
    public string id;
    public string name;
    public string season_number;
    public string overview;
    public string cover;
    public string cover_big;
}

[System.Serializable]
public class Info
{
    public string name;
    public string cover;
    public string youtube_trailer;
    public string genre;
    public string releaseDate;
    public string plot;
    public string cast;
    public string rating;
    public float rating_5based;
    public string director;
    public List<string> backdrop_path;
    public string last_modified;
    public string episode_run_time;
    public string category_id;
}

[System.Serializable]
public class EpisodeDataClass
{
    public string id;
    public int episode_num;
    public string title;
    public string container_extension;
    public string added;
    public EpisodeInfo info;
    public LinksClass links;
    public int season;
    public string custom_sid;
    public string direct_source;
}

[System.Serializable]
public class EpisodeInfo
{
    public string movie_image;
    public string releaseDate;
    public string youtube_trailer;
    public string plot;
    public string cast;
    /// <summary>
    /// An episode's rating is a float, unlike the string rating in Info and in the series and movie
    /// classes.
    /// </summary>
    public float rating;
    public float rating_5based;
    public string director;
    public int duration_secs;
    public string duration;
}
