using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dashboard tile for one channel: logo, name and favourite mark. A click opens the channel in the
/// detail screen, as a live channel or, on the Catch-Up tab, as a catch-up channel.
/// </summary>
public class LiveMediaTile : EnhancedScrollerCellView
{
    private LiveContentDataClass liveContent;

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
    /// Same path as a second press of the open tab, for this tile's channel: a channel of a locked
    /// category shows the lock panel instead of playing.
    /// </summary>
    private void OnButtonClick()
    {
        Debug.Log("Live Media Tile Click");
        DetailManager detailM = DetailManager.Instance;
        DeshBoardManager.Instance.Pause_Play_BackPlayer(0);

        string catId = string.Empty;
        if (!string.IsNullOrEmpty(liveContent.category_id))
        {
            catId = liveContent.category_id;
        }
        else if (liveContent.categories.Count > 0)
        {
            catId = liveContent.categories[0].ToString();
        }

        if (DeshBoardManager.Instance.CurrentOpenMedia == currentMediaType.CatchUp)
        {
            if (SettingManager.Instance.IsCategoryLocked(catId))
            {
                detailM.OnCatchUpButtonClickForParental();
            }
            else
            {
                detailM.OnCatchUpButtonClick(liveContent);
            }
        }
        else
        {
            if (SettingManager.Instance.IsCategoryLocked(catId))
            {
                detailM.OnLiveMediaButtonClickForParental();
            }
            else
            {
                detailM.OnLiveMediaButtonClick(liveContent);
            }
            detailM.ResetPlayerSound();
        }
        detailM.SetContentBtnScroll("-1");
    }

    public void SetLiveTile(LiveContentDataClass live)
    {
        liveContent = live;
        tileName.text = live.name ?? "";

        // Hidden until the logo arrives so a reused tile never shows the previous one; stays
        // hidden when loading gives null.
        tileImage.enabled = false;
        ImageCacheManager.GetImage(live.stream_icon, (sprite) =>
        {
            if (sprite != null && liveContent == live)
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
        if (liveContent != null && favIcon != null)
        {
            favIcon.SetActive(FavHisManager.Instance.IsFavorite("livetv", liveContent.stream_id));
        }
        base.RefreshCellView();
    }

    private void OnDestroy()
    {
        tileButton.onClick.RemoveListener(OnButtonClick);
        liveContent = null;
        tileName.text = "";
        Destroy(gameObject);
    }
}
