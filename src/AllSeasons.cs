using System.Collections.Generic;

/// <summary>
/// One season of the open series with its episodes, in the order the series info lists them.
/// </summary>
[System.Serializable]
public class AllSeasons
{
    public int seasonNumber;
    public List<EpisodeDataClass> episodes = new List<EpisodeDataClass>();
}
