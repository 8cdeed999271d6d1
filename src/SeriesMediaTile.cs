using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dashboard tile for one series: cover, name and favourite mark. A click opens the series in the
/// detail screen.
/// </summary>
public class SeriesMediaTile : EnhancedScrollerCellView
{
    private SeriesContentDataClass seriesContent;

    [Header("Components")]
    [SerializeField] private Button tileButton;
    [SerializeField] private Image tileImage;
    [SerializeField] private TMP_Text tileName;
    [SerializeField] private GameObject favIcon;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        tileButton.onClick.AddListener(OnButtonClick);
    }

    /// <summary>
    /// Same path as a second press of the Series tab, for this tile's series: a series of a locked
    /// category shows the lock panel instead of its details.
    /// </summary>
    private void OnButtonClick()
    {
        Debug.Log("Series Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);

        string catId = string.Empty;
        if (!string.IsNullOrEmpty(seriesContent.category_id))
        {
            catId = seriesContent.category_id;
        }
        else if (seriesContent.categories.Count > 0)
        {
            catId = seriesContent.categories[0].ToString();
        }

        if (SettingManager.Instance.IsCategoryLocked(catId))
        {
            detailM.OnSeriesButtonClickForParental();
        }
        else
        {
            detailM.OnSeriesButtonClick(seriesContent);
        }
        detailM.SetContentBtnScroll("-1");
    }

    public void SetSeriesTile(SeriesContentDataClass series)
    {
        seriesContent = series;
        tileName.text = series.name ?? "";

        // Hidden until the cover arrives; stays hidden when loading gives null.
        tileImage.enabled = false;
        ImageCacheManager.GetImage(series.cover, (sprite) =>
        {
            if (sprite != null && seriesContent == series)
            {
                tileImage.sprite = sprite;
                tileImage.enabled = true;
            }
        });

        RefreshCellView();
    }

    /// <summary>
    /// Called on RefreshActiveCellViews after a favourite changes.
    /// </summary>
    public override void RefreshCellView()
    {
        if (seriesContent != null && favIcon != null)
        {
            favIcon.SetActive(FavHisManager.Instance.IsFavorite("series", seriesContent.series_id));
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        tileButton.onClick.RemoveListener(OnButtonClick);
        seriesContent = null;
        tileName.text = "";
        Destroy(gameObject);
    }
}
