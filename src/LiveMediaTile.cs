using UnityEngine;

/// <summary>
/// Dashboard tile for one channel. A click opens the channel in the detail screen, as a live channel or,
/// on the Catch-Up tab, as a catch-up channel.
/// </summary>
public class LiveMediaTile : MediaTile
{
    private LiveContentDataClass liveContent;

    /// <summary>
    /// Same path as a second press of the open tab, for this tile's channel: a channel of a locked
    /// category shows the lock panel instead of playing.
    /// </summary>
    protected override void OnButtonClick()
    {
        Debug.Log("Live Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);
        bool locked = SettingManager.Instance.IsCategoryLocked(CategoryOf(liveContent.category_id, liveContent.categories));

        if (DeshBoardManager.Instance.CurrentOpenMedia == currentMediaType.CatchUp)
        {
            if (locked) detailM.OnCatchUpButtonClickForParental();
            else detailM.OnCatchUpButtonClick(liveContent);
        }
        else
        {
            if (locked) detailM.OnLiveMediaButtonClickForParental();
            else detailM.OnLiveMediaButtonClick(liveContent);
            detailM.ResetPlayerSound();
        }
        detailM.SetContentBtnScroll("-1");
    }

    protected override bool IsFavorite()
    {
        return liveContent != null && FavHisManager.Instance.IsFavorite("livetv", liveContent.stream_id);
    }

    public void SetLiveTile(LiveContentDataClass live)
    {
        liveContent = live;
        SetTile(live.name, live.stream_icon);
    }
}
