/*
 * Wraps one movie's detail record: artwork, trailer, credits, plot, release date, and running time
 * both as seconds and as a string.
 */
using System.Collections.Generic;

[System.Serializable]
public class MovieInfoDataClass
{
    public MovieInfoClass info;
}

[System.Serializable]
public class MovieInfoClass
{
    public string movie_image;
    public string name;
    public int tmdb_id;
    public string backdrop;
    public string youtube_trailer;
    public string genre;
    public string plot;
    public string cast;
    public string rating;
    public string director;
    public string releasedate;
    public List<string> backdrop_path;
    public int duration_secs;
    public string duration;
}
