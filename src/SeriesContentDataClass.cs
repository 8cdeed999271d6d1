/*
 * Describes one series listing with its identifiers, artwork, credits, plot and ratings; rating is
 * text while rating_5based is a float, and category_id sits beside a list of category numbers.
 */
using System.Collections.Generic;

[System.Serializable]
public class SeriesContentDataClass
{
    public int num;
    public string name;
    public string series_id;
    public int? tmdb_id;
    public string cover;
    public string plot;
    public string cast;
    public string director;
    public string genre;
    public string releaseDate;
    public string last_modified;
    public string rating;
    public float rating_5based;
    public List<string> backdrop_path;
    public string youtube_trailer;
    public string episode_run_time;
    public string category_id;
    public List<int> categories;
}
