/*
 * Holds a list of schedule entries; each gives a channel, title, description and language, with
 * its start and end stored both as strings and as numeric timestamps.
 */
using System.Collections.Generic;

[System.Serializable]
public class EpgResponse
{
    public List<EpgDataClass> epg_listings;
}

[System.Serializable]
public class EpgDataClass
{
    public string id;
    public string epg_id;
    public string channel_id;
    public string start;
    public string end;
    public string lang;
    public string title;
    public string description;
    public long start_timestamp;
    public long stop_timestamp;
    public int now_playing;
    public int has_archive;
}
