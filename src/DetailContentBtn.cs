/*
 * Draws one entry in the detail screen's content list, which holds live channels, movies, series
 * or catch-up channels depending on which DetailManager mode flag is set. SetDetailContent runs
 * each time a recycled cell is bound: it caches the manager singletons, keeps the data argument
 * that matches the mode, and sets the label, favourite icon, lock icon and highlight colour.
 * RefreshCellView repeats the icon and colour checks for the stored entry. A click opens the
 * entry, or asks for the parental password first if its category is locked. The flags are checked
 * in the order live, movies, series, catch-up.
 */
using EnhancedUI.EnhancedScroller;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DetailContentBtn : EnhancedScrollerCellView
{
    /// <summary>
    /// Manager singletons are cached by SetDetailContent and stay null until the first bind, so
    /// clicks and refreshes depend on that call having run.
    /// </summary>
    DetailManager detailM;
    ScreenManager screenM;
    FavHisManager favHisM;
    /// <summary>
    /// A bind sets only the field for the current mode, so the others may still hold entries from
    /// an earlier bind of this recycled cell.
    /// </summary>
    [SerializeField] private LiveContentDataClass liveContent;
    private MovieContentDataClass movieContent;
    private SeriesContentDataClass seriesContent;
    private LiveContentDataClass catchUpContent;

    [Header("Components")]
    [SerializeField] private Button contentButton;
    [SerializeField] private TMP_Text contentName;
    [SerializeField] private GameObject favIcon;
    [SerializeField] private GameObject lockIcon;

    /// <summary>
    /// Category used for the lock check, taken from the entry's category_id or else from the first
    /// item of its categories list.
    /// </summary>
    private string categoryId = string.Empty;

    // _________ UNITY FUNCTIONS _________ //

    // Start is called before the first frame update
    private void Start()
    {
        contentButton.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        // At click time, a visible lock icon is the only sign that the category is locked, so the
        // click goes through the parental password popup instead of opening the entry directly.
        if (lockIcon != null && lockIcon.activeInHierarchy)
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() => { HandleMediaClick(); });
        }
        else
        {
            HandleMediaClick();
        }
    }

    void HandleMediaClick()
    {
        // While the full-screen live player is open, a click switches that player to this channel,
        // refreshes that player's own list whatever mode flag is set, and highlights this label at
        // once.
        if (detailM.fsLiveTvPlayer.gameObject.activeSelf)
        {
            Debug.Log("Update Full Screen Player for LiveTv");
            detailM.fsLiveTvPlayer.SetFullScreenPlayer(liveContent);
            detailM.fsLiveTvPlayer.contentBtnScroll.scroller.RefreshActiveCellViews();
            contentName.color = screenM.theme3Color;
        }
        else
        {
            Debug.Log("Category Content Button Click");
            if (detailM.isLive)
            {
                // Clicking the channel that is already open goes to full screen instead of
                // reopening it. If openLiveContent is null, the ids differ and the channel is
                // opened.
                if (liveContent.stream_id == detailM.openLiveContent?.stream_id)
                {
                    detailM.Button_FullScreen();
                }
                else
                {
                    detailM.OnLiveMediaButtonClick(liveContent);
                }
            }
            else if (detailM.isMovies)
            {
                detailM.OnMovieButtonClick(movieContent);
            }
            else if (detailM.isSeries)
            {
                detailM.OnSeriesButtonClick(seriesContent);
            }
            else if (detailM.isCatchup)
            {
                detailM.OnCatchUpButtonClick(catchUpContent);
            }

            // Refreshing the visible cells runs RefreshCellView on each one, so the highlight
            // moves to the clicked entry and off the previous one.
            detailM.contentBtnScroll.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// All four data parameters default to null, and only the one for the current mode is read; if
    /// that one is null, reading its fields throws.
    /// </summary>
    public void SetDetailContent(LiveContentDataClass lData = null, MovieContentDataClass mData = null, SeriesContentDataClass sData = null, LiveContentDataClass cData = null)
    {
        detailM = DetailManager.Instance;
        screenM = ScreenManager.Instance;
        favHisM = FavHisManager.Instance;

        // Cleared first because the cell is reused. The branches below turn it on only when the
        // entry's category is locked and is not the category currently open.
        if (lockIcon != null)
        {
            lockIcon.SetActive(false);
        }

        if (detailM.isLive)
        {
            liveContent = lData;
            // The label reads "number | name", for example "12 | News".
            contentName.text = $"{lData.num} | {lData.name}";

            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("livetv", lData.stream_id));
            }

            // A non-empty category_id wins; otherwise the first item of categories is converted to
            // text.
            if (!string.IsNullOrEmpty(lData.category_id))
            {
                categoryId = lData.category_id;
            }
            else if (lData.categories.Count > 0)
            {
                categoryId = lData.categories[0].ToString();
            }

            // When the full-screen live player is active, its current channel and category replace
            // the detail screen's for the highlight and lock checks.
            if (detailM.fsLiveTvPlayer.gameObject.activeInHierarchy)
            {
                // The playing entry is drawn in theme3Color and every other entry in opaque white.
                contentName.color = lData.stream_id == detailM.fsLiveTvPlayer?.openLiveContentForFSPlayer.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
                // Entries in the category that is already open are not marked as locked, and an
                // empty category id skips the lock check.
                if (!string.IsNullOrEmpty(categoryId) && detailM.fsLiveTvPlayer.openCategoryOnFS != categoryId && lockIcon != null)
                {
                    lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
                }
            }
            else
            {
                contentName.color = liveContent.stream_id == detailM.openLiveContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
                if (!string.IsNullOrEmpty(categoryId) && detailM.openCategoryOnDetail != categoryId && lockIcon != null)
                {
                    lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
                }
            }
        }
        else if (detailM.isMovies)
        {
            movieContent = mData;
            contentName.text = $"{mData.num} | {mData.name}";

            if (favIcon != null)
            {
                // Movies are looked up under the "movie" favourite key by stream_id, series under
                // "series" by series_id, and catch-up entries under "livetv" like live channels.
                favIcon.SetActive(favHisM.IsFavorite("movie", mData.stream_id));
            }

            if (!string.IsNullOrEmpty(mData.category_id))
            {
                categoryId = mData.category_id;
            }
            else if (mData.categories.Count > 0)
            {
                categoryId = mData.categories[0].ToString();
            }

            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }
            contentName.color = mData.stream_id == detailM.openMovieContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
        }
        else if (detailM.isSeries)
        {
            seriesContent = sData;
            contentName.text = $"{sData.num} | {sData.name}";

            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("series", sData.series_id));
            }

            if (!string.IsNullOrEmpty(sData.category_id))
            {
                categoryId = sData.category_id;
            }
            else if (sData.categories.Count > 0)
            {
                categoryId = sData.categories[0].ToString();
            }

            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }

            // Series are matched by series_id, not by stream_id.
            contentName.color = sData.series_id == detailM.openSeriesContent?.series_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
        }
        else if (detailM.isCatchup)
        {
            catchUpContent = cData;
            contentName.text = $"{cData.num} | {cData.name}";

            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("livetv", cData.stream_id));
            }

            if (!string.IsNullOrEmpty(cData.category_id))
            {
                categoryId = cData.category_id;
            }
            else if (cData.categories.Count > 0)
            {
                categoryId = cData.categories[0].ToString();
            }

            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }

            contentName.color = cData.stream_id == detailM.openCatchUpContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
        }
    }

    /// <summary>
    /// Called by the scroller on visible cells, for example after a click. It rechecks the
    /// favourite icon, highlight and lock icon for the entry stored by the last bind, and changes
    /// nothing when the current mode's entry is null.
    /// </summary>
    public override void RefreshCellView()
    {
        if (detailM.isLive && liveContent != null)
        {
            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("livetv", liveContent.stream_id));
            }

            // As in SetDetailContent, the full-screen player's open channel and category are used
            // while that player is active.
            if (detailM.fsLiveTvPlayer.gameObject.activeSelf)
            {
                contentName.color = liveContent.stream_id == detailM.fsLiveTvPlayer.openLiveContentForFSPlayer?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
                // The lock icon is set only when the category differs from the open one; otherwise
                // it keeps its current state.
                if (detailM.fsLiveTvPlayer.openCategoryOnFS != categoryId && lockIcon != null)
                {
                    lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
                }
            }
            else
            {
                contentName.color = liveContent.stream_id == detailM.openLiveContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
                if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
                {
                    lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
                }
            }
        }
        else if (detailM.isMovies && movieContent != null)
        {
            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("movie", movieContent.stream_id));
            }

            contentName.color = movieContent.stream_id == detailM.openMovieContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }
        }
        else if (detailM.isSeries && seriesContent != null)
        {
            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("series", seriesContent.series_id));
            }

            contentName.color = seriesContent.series_id == detailM.openSeriesContent?.series_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }
        }
        else if (detailM.isCatchup && catchUpContent != null)
        {
            if (favIcon != null)
            {
                favIcon.SetActive(favHisM.IsFavorite("livetv", catchUpContent.stream_id));
            }

            contentName.color = catchUpContent.stream_id == detailM.openCatchUpContent?.stream_id ? screenM.theme3Color : new Color32(255, 255, 255, 255);
            if (detailM.openCategoryOnDetail != categoryId && lockIcon != null)
            {
                lockIcon.SetActive(SettingManager.Instance.IsCategoryLocked(categoryId));
            }
        }
        base.RefreshCellView();
    }

    /// <summary>
    /// Removes the click listener added in Start and clears the stored entries and the label when
    /// the object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        contentButton.onClick.RemoveListener(OnButtonClick);
        liveContent = null;
        movieContent = null;
        seriesContent = null;
        catchUpContent = null;
        contentName.text = "";
        Destroy(gameObject);
    }
}
