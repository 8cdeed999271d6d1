/*
 * Describes one live stream entry: its identifiers, icon, category references and archive
 * settings, plus a LinksClass that holds one string per container format.
 */
using System.Collections.Generic;

[System.Serializable]
public class LiveContentDataClass
{

    public int num;
    public string name;
    public string stream_type;
    public string stream_id;
    public string stream_icon;
    public string epg_channel_id;
    public string added;
    public string is_adult;
    public string category_id;
    public string custom_sid;
    public int tv_archive;
    public string direct_source;
    public int tv_archive_duration;
    public string created_at;
    public List<int> categories;
    public LinksClass links;
}
