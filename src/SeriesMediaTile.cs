using UnityEngine;

/// <summary>
/// Dashboard tile for one series. A click opens the series in the detail screen.
/// </summary>
public class SeriesMediaTile : MediaTile
{
    private SeriesContentDataClass seriesContent;

    /// <summary>
    /// Same path as a second press of the Series tab, for this tile's series: a series of a locked
    /// category shows the lock panel instead of its details.
    /// </summary>
    protected override void OnButtonClick()
    {
        Debug.Log("Series Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);

        if (SettingManager.Instance.IsCategoryLocked(CategoryOf(seriesContent.category_id, seriesContent.categories)))
        {
            detailM.OnSeriesButtonClickForParental();
        }
        else
        {
            detailM.OnSeriesButtonClick(seriesContent);
        }
        detailM.SetContentBtnScroll("-1");
    }

    protected override bool IsFavorite()
    {
        return seriesContent != null && FavHisManager.Instance.IsFavorite("series", seriesContent.series_id);
    }

    public void SetSeriesTile(SeriesContentDataClass series)
    {
        seriesContent = series;
        SetTile(series.name, series.cover);
    }
}
