/*
 * Runs the dashboard screen, which has four tab buttons: live, movies, series and catch-up. Each
 * tab fills its scroll with up to 50 of the newest items from DataFetchManager and shows a detail
 * panel for the first item. Pressing the tab that is already open takes a different path: it sends
 * the first item of the first category to DetailManager, or to a parental flow if that category is
 * locked. Live and catch-up details come from a short EPG request, and movie details come from a
 * VOD info request. Each of these caches its result under the last requested id, so picking the
 * same item again skips the request. SetDataOnDeshBoard resets everything, shows the screen and
 * opens the live tab.
 */
using System.Collections.Generic;
using System.Text;
using System;
using System.Linq;

using LibVLCSharp;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using TMPro;

public class DeshBoardManager : MonoBehaviour
{
    public static DeshBoardManager Instance { get; private set; }

    /// <summary>
    /// Records which tab is showing. Every Button_ method compares against it to decide between
    /// filling its scroll and opening DetailManager.
    /// </summary>
    [SerializeField] private currentMediaType currentOpenMedia;
    public currentMediaType CurrentOpenMedia => currentOpenMedia;

    #region TOP
    [Header("Top")]
    [SerializeField] private GameObject backButtonOnDeshboard;
    [SerializeField] private Image headerObjectLogo;
    [SerializeField] private GameObject switchBtnObj;
    [SerializeField] private GameObject logoutBtnObj;

    [SerializeField] private Texture videoSplash;
    /// <summary>
    /// Placed on chImage each time a new channel id is requested, and stays there unless the image
    /// lookup returns a non-null sprite.
    /// </summary>
    [SerializeField] private Sprite liveSH;
    #endregion


    #region BACKGROUND
    [Space(20), Header("BackGround")]
    [SerializeField] private VLCPlayerExample backPlayer;
    [SerializeField] private Image backDropImage;
    #endregion


    #region LIVE-DETAILS
    [Space(20), Header("Live Details")]
    [SerializeField] private GameObject LC_DetailObj;

    [Space]
    [SerializeField] private Image chImage;
    [SerializeField] private TMP_Text chNum;
    [SerializeField] private TMP_Text chName;

    [Space]
    [SerializeField] private GameObject nowImage;
    [SerializeField] private TMP_Text nowName;
    [SerializeField] private TMP_Text nowPlot;

    [Space]
    [SerializeField] private GameObject nextImage;
    [SerializeField] private TMP_Text nextName;
    [SerializeField] private TMP_Text nextPlot;
    #endregion


    #region MOVIE-SERIES-DETAILS
    [Space(20), Header("Movie/Series Details")]
    [SerializeField] private GameObject MS_DetailObj;

    [Space]
    [SerializeField] private TMP_Text movieName;
    [SerializeField] private TMP_Text moviePlot;
    [SerializeField] private TMP_Text movieType;
    #endregion


    #region DATASCROLL
    [Space(20), Header("Data Scroll")]
    [SerializeField] private LiveMediaScroll liveScroll;
    [SerializeField] private MovieMediaScroll movieScroll;
    [SerializeField] private SeriesMediaScroll seriesScroll;
    /// <summary>
    /// One label shared by all tabs. Each tab writes its own message into it before showing it for
    /// an empty list.
    /// </summary>
    [SerializeField] private TMP_Text dataNotFound;
    #endregion


    #region BUTTONS
    [Space(20), Header("Bottom Buttons")]
    [SerializeField] private List<Button> dataScrollButtons;
    #endregion


    #region HIDDEN-VARIABLES
    ScreenManager screenManager;
    DataFetchManager dataFetchManager;
    DetailManager detailManager;

    /// <summary>
    /// Cache for the live tab: the stream id last requested and the decoded now/next titles and
    /// plots from its EPG response. Matching ids replay these values instead of calling the API.
    /// </summary>
    string lastLId;
    string nName;
    string nPlot;
    string nxName;
    string nxPlot;

    /// <summary>
    /// Cache for the movie tab, keyed by the stream id of the last movie whose VOD info was
    /// requested.
    /// </summary>
    string lastMId;
    string mTitle;
    string mPlot;
    string mType;

    /// <summary>
    /// Cache for catch-up, kept apart from the live cache so the two tabs do not overwrite each
    /// other's EPG text, even though both write into the same now/next widgets.
    /// </summary>
    string lastCId;
    string ncName;
    string ncPlot;
    string nxcName;
    string nxcPlot;

    bool wasbackPlayingBeforePause;
    #endregion


    /// <summary>
    /// Assigned in Awake so other scripts can reach Instance from their Start. If two instances
    /// exist, the one that awakes last wins.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }


    private void Start()
    {
        // The other managers' Instance values are read here rather than in Awake, so they must
        // already be set by the time this Start runs.
        screenManager = ScreenManager.Instance;
        dataFetchManager = DataFetchManager.Instance;
        detailManager = DetailManager.Instance;
    }

    private void Update()
    {
        // Only on Android TV, where Unity reports the remote's back button as KeyCode.Escape, does
        // a back press open the exit prompt.
        if(SDKTest.IsAndroidTV())
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                CheckBackCall();
            }
        }
    }

    /// <summary>
    /// Keeps the switch and logout buttons mutually exclusive. It then passes the same flag to the
    /// settings and detail screens so all three screens match.
    /// </summary>
    public void SetLogoutButton(bool showLogout)
    {
        switchBtnObj.SetActive(!showLogout);
        logoutBtnObj.SetActive(showLogout);

        SettingManager.Instance.SetLogoutButtonInSetting(showLogout);
        DetailManager.Instance.SetLogoutButtonInDetail(showLogout);
    }

    public void RefreshScrollFroFav()
    {
        // Redraws only the cells currently on screen in all three scrolls. It does not rebuild
        // their lists or jump the scroll position.
        liveScroll.scroller.RefreshActiveCellViews();
        movieScroll.scroller.RefreshActiveCellViews();
        seriesScroll.scroller.RefreshActiveCellViews();
    }

    #region PLAY_PAUSE_PLAYER
    public void Pause_Play_BackPlayer(int action)
    {
        
    }
    #endregion


    #region PUBLIC-BUTTONS
    /// <summary>
    /// Empties all three lists and reloads the scrollers so no stale cells remain. It does not hide
    /// the live or movie detail panels.
    /// </summary>
    public void ResetDeshBoard()
    {
        liveScroll.allLive.Clear();
        liveScroll.scroller.ReloadData();

        movieScroll.allMovie.Clear();
        movieScroll.scroller.ReloadData();

        seriesScroll.allSeries.Clear();
        seriesScroll.scroller.ReloadData();

        // Setting None makes the next tab press take the fill path rather than the open-detail
        // path.
        currentOpenMedia = currentMediaType.None;

        // Clearing the last ids forces a fresh API request even if the first item after a reload
        // has the same stream id as before.
        lastLId = nName = nPlot = nxName = nxPlot = string.Empty;
        lastMId = mTitle = mPlot = mType = string.Empty;
        lastCId = ncName = ncPlot = nxcName = nxcPlot = string.Empty;

        liveScroll.gameObject.SetActive(false);
        movieScroll.gameObject.SetActive(false);
        seriesScroll.gameObject.SetActive(false);

        for (int i = 0; i < dataScrollButtons.Count; i++) 
        {
            // Gives every tab button the unselected material. ChangeButtonSprite later marks one
            // of them as selected.
            dataScrollButtons[i].image.material = screenManager.theme2Mat;
        }
    }

    public void SetDataOnDeshBoard()
    {
        Debug.Log("Set DeshBoard");

        // The reset must come first. Otherwise currentOpenMedia might still be LiveTv, and
        // Button_LiveTv would open the detail screen instead of filling the scroll.
        ResetDeshBoard();

        // The loader stays on until Button_LiveTv finds no channels or GetLiveInfo finishes its
        // request.
        ScreenLoader.IsActive(true);

        if(screenManager.isReBrand)
        {
            headerObjectLogo.sprite = screenManager.reBrandAppLogo;
        }

        screenManager.SetActiveScreen(screenManager.deshBoardScreen);
        Button_LiveTv();
    }

    public void Button_LiveTv()
    {
        // A second press on the open tab goes to the first channel of the first category, not the
        // first item in the scroll. The scroll list is sorted by added, while the category list
        // keeps its own order.
        if (currentOpenMedia == currentMediaType.LiveTv)
        {
            Pause_Play_BackPlayer(0);

            if (dataFetchManager.categorizedLive.Count > 0 && dataFetchManager.categorizedLive[0].content.Count > 0)
            {
                // Uses category_id if it is set, otherwise the first entry of categories. The
                // result is checked against the parental lock before anything opens.
                string catId = string.Empty;

                if (!string.IsNullOrEmpty(dataFetchManager.categorizedLive[0].content[0].category_id))
                {
                    catId = dataFetchManager.categorizedLive[0].content[0].category_id;
                }
                else if (dataFetchManager.categorizedLive[0].content[0].categories.Count > 0)
                {
                    catId = dataFetchManager.categorizedLive[0].content[0].categories[0].ToString();
                }

                // For a locked category, DetailManager gets the parental variant and no channel
                // content, and the method stops before OnLiveMediaButtonClick.
                if (SettingManager.Instance.IsCategoryLocked(catId))
                {
                    detailManager.OnLiveMediaButtonClickForParental();
                    detailManager.ResetPlayerSound();
                    detailManager.SetContentBtnScroll("-1");
                    return;
                }

                detailManager.OnLiveMediaButtonClick(dataFetchManager.categorizedLive[0].content[0]);
                detailManager.ResetPlayerSound();
            }

            // Reached whether or not any category had content, so an empty category list still
            // updates the content button scroll.
            detailManager.SetContentBtnScroll("-1");
            return;
        }

        // Hides all three scrolls and highlights button 0. Only the scroll filled below is shown
        // again.
        ChangeButtonSprite(0);
        // Keeps the 50 items with the highest added value, highest first. For example, 120
        // channels become 50, and an empty source gives an empty list.
        liveScroll.allLive = dataFetchManager.liveContents.OrderByDescending(item => item.added).Take(50).ToList();
        liveScroll.scroller.ReloadData(0);

        bool liveIsLoaded = liveScroll.allLive.Count > 0;

        MS_DetailObj.SetActive(false);
        LC_DetailObj.SetActive(liveIsLoaded);
        dataNotFound.text = "No LiveTv Channel Found";
        dataNotFound.gameObject.SetActive(!liveIsLoaded);
        liveScroll.gameObject.SetActive(liveIsLoaded);
        // Unlike the other tabs, live goes back to None when empty. That way a later press runs
        // the fill path again instead of the open-detail path.
        currentOpenMedia = liveIsLoaded ? currentMediaType.LiveTv : currentMediaType.None;

        // With channels present, GetLiveInfo turns the loader off when it finishes. With none, it
        // is turned off here, since no request will do so.
        if (liveIsLoaded)
        {
            GetLiveInfo(liveScroll.allLive[0]);
        }
        else
        {
            ScreenLoader.IsActive(false);
        }
    }

    public void Button_Movies()
    {
        // Same open-detail path as live, but for movies. If no movie category has content, a popup
        // offers to fetch the open playlist's data again.
        if (currentOpenMedia == currentMediaType.Movies)
        {
            Pause_Play_BackPlayer(0);

            if (dataFetchManager.categorizedMovie.Count > 0 && dataFetchManager.categorizedMovie[0].content.Count > 0)
            {
                string catId = string.Empty;

                if (!string.IsNullOrEmpty(dataFetchManager.categorizedMovie[0].content[0].category_id))
                {
                    catId = dataFetchManager.categorizedMovie[0].content[0].category_id;
                }
                else if (dataFetchManager.categorizedMovie[0].content[0].categories.Count > 0)
                {
                    catId = dataFetchManager.categorizedMovie[0].content[0].categories[0].ToString();
                }

                if (SettingManager.Instance.IsCategoryLocked(catId))
                {
                    detailManager.OnMovieButtonClickForParental();
                    detailManager.SetContentBtnScroll("-1");
                    return;
                }

                detailManager.OnMovieButtonClick(dataFetchManager.categorizedMovie[0].content[0]);
            }
            else
            {
                // Choosing Yes calls DataFetch with the open playlist and -1. No passes a null
                // callback, so nothing further runs.
                screenManager.ShowExitPopup(
                    SettingManager.GetLocalized("Movies"),
                    SettingManager.GetLocalized("Load_Movies_Note"),
                    SettingManager.GetLocalized("Yes"),
                    SettingManager.GetLocalized("No"),
                    () => { dataFetchManager.DataFetch(ProfileManager.Instance.openPlaylist, -1); },null);

            }

            detailManager.SetContentBtnScroll("-1");
            return;
        }
        ChangeButtonSprite(1);
        movieScroll.allMovie = dataFetchManager.movieContents.OrderByDescending(item => item.added).Take(50).ToList();
        movieScroll.scroller.ReloadData(0);

        bool movieIsLoaded = movieScroll.allMovie.Count > 0;

        LC_DetailObj.SetActive(false);
        MS_DetailObj.SetActive(movieIsLoaded);
        dataNotFound.text = "No Movies Data Found";
        dataNotFound.gameObject.SetActive(!movieIsLoaded);
        movieScroll.gameObject.SetActive(movieIsLoaded);
        // Set to Movies even when the list is empty. So a second press goes to the open-detail
        // branch, where an empty category list brings up the reload popup.
        currentOpenMedia = currentMediaType.Movies;

        if (movieIsLoaded)
        {
            GetMovieInfo(movieScroll.allMovie[0]);
        }
    }

    public void Button_Series()
    {
        if (currentOpenMedia == currentMediaType.Series)
        {
            Pause_Play_BackPlayer(0);

            if (dataFetchManager.categorizedSeries.Count > 0 &&  dataFetchManager.categorizedSeries[0].content.Count > 0)
            {
                string catId = string.Empty;

                if (!string.IsNullOrEmpty(dataFetchManager.categorizedSeries[0].content[0].category_id))
                {
                    catId = dataFetchManager.categorizedSeries[0].content[0].category_id;
                }
                else if (dataFetchManager.categorizedSeries[0].content[0].categories.Count > 0)
                {
                    catId = dataFetchManager.categorizedSeries[0].content[0].categories[0].ToString();
                }

                if (SettingManager.Instance.IsCategoryLocked(catId))
                {
                    detailManager.OnSeriesButtonClickForParental();
                    detailManager.SetContentBtnScroll("-1");
                    return;
                }

                detailManager.OnSeriesButtonClick(dataFetchManager.categorizedSeries[0].content[0]);
            }
            else
            {
                screenManager.ShowExitPopup(
                    SettingManager.GetLocalized("Series"),
                    SettingManager.GetLocalized("Load_Series_Note"),
                    SettingManager.GetLocalized("Yes"),
                    SettingManager.GetLocalized("No"),
                    () => { dataFetchManager.DataFetch(ProfileManager.Instance.openPlaylist, -1); },null);

            }

            detailManager.SetContentBtnScroll("-1");
            return;
        }
        ChangeButtonSprite(2);
        // Series are ranked by last_modified instead of added. Their details come from the list
        // item itself with no request.
        seriesScroll.allSeries = dataFetchManager.seriesContents.OrderByDescending(item => item.last_modified).Take(50).ToList();
        seriesScroll.scroller.ReloadData(0);

        bool seriesIsLoaded = seriesScroll.allSeries.Count > 0;

        LC_DetailObj.SetActive(false);
        MS_DetailObj.SetActive(seriesIsLoaded);
        dataNotFound.text = "No Series Data Found";
        dataNotFound.gameObject.SetActive(!seriesIsLoaded);
        seriesScroll.gameObject.SetActive(seriesIsLoaded);
        // Like movies, this stays Series when empty, so the next press reaches the reload popup.
        currentOpenMedia = currentMediaType.Series;

        if (seriesIsLoaded)
        {
            GetSeriesInfo(seriesScroll.allSeries[0]);
        }
    }

    public void Button_CatchUp()
    {
        // Same open-detail path as the other tabs, using the catch-up categories. When there is no
        // content, no popup is offered.
        if (currentOpenMedia == currentMediaType.CatchUp)
        {
            Pause_Play_BackPlayer(0);

            if (dataFetchManager.categorizedCatchUp.Count > 0 && dataFetchManager.categorizedCatchUp[0].content.Count > 0)
            {
                string catId = string.Empty;

                if (!string.IsNullOrEmpty(dataFetchManager.categorizedCatchUp[0].content[0].category_id))
                {
                    catId = dataFetchManager.categorizedCatchUp[0].content[0].category_id;
                }
                else if (dataFetchManager.categorizedCatchUp[0].content[0].categories.Count > 0)
                {
                    catId = dataFetchManager.categorizedCatchUp[0].content[0].categories[0].ToString();
                }

                if (SettingManager.Instance.IsCategoryLocked(catId))
                {
                    detailManager.OnCatchUpButtonClickForParental();
                    detailManager.SetContentBtnScroll("-1");
                    return;
                }

                detailManager.OnCatchUpButtonClick(dataFetchManager.categorizedCatchUp[0].content[0]);
            }
            detailManager.SetContentBtnScroll("-1");
            return;
        }
        ChangeButtonSprite(3);
        // Reuses the live scroll and its allLive list, keeping only channels whose tv_archive
        // equals 1, sorted and capped the same way as live.
        liveScroll.allLive = dataFetchManager.liveContents.Where(c=>c.tv_archive == 1).OrderByDescending(item => item.added).Take(50).ToList();
        liveScroll.scroller.ReloadData(0);

        bool catchUpIsLoaded = liveScroll.allLive.Count > 0;

        MS_DetailObj.SetActive(false);
        LC_DetailObj.SetActive(catchUpIsLoaded);
        dataNotFound.text = "No CatchUp Channel Found";
        dataNotFound.gameObject.SetActive(!catchUpIsLoaded);
        liveScroll.gameObject.SetActive(catchUpIsLoaded);
        currentOpenMedia = currentMediaType.CatchUp;

        if (catchUpIsLoaded)
        {
            GetCatchUpInfo(liveScroll.allLive[0]);
        }
    }
    #endregion


    #region UTILITY
    /// <summary>
    /// Hides all scrolls first. The caller then shows only the one it filled. selectedIndex highlights
    /// the matching button; the order of dataScrollButtons must be live, movies, series, catch-up
    /// to match 0–3.
    /// </summary>
    private void ChangeButtonSprite(int selectedIndex)
    {
        liveScroll.gameObject.SetActive(false);
        movieScroll.gameObject.SetActive(false);
        seriesScroll.gameObject.SetActive(false);

        for (int i = 0; i < dataScrollButtons.Count; i++)
        {
            dataScrollButtons[i].image.material = (i == selectedIndex) ? screenManager.theme3Mat : screenManager.theme2Mat;
            dataScrollButtons[i].transform.GetChild(0).GetComponent<Image>().color = (i == selectedIndex) ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 150);
            dataScrollButtons[i].transform.GetChild(1).GetComponent<TMP_Text>().color = (i == selectedIndex) ? new Color32(255, 255, 255, 255) : new Color32(255, 255, 255, 150);
        }
    }

    /// <summary>
    /// Fills the channel header and the now/next EPG panels for one live channel. The first time an
    /// id is seen, a short EPG request is made. Repeat calls with the same id copy the cached
    /// strings back into the widgets.
    /// </summary>
    private void GetLiveInfo(LiveContentDataClass liveContent)
    {
        ScreenLoader.IsActive(true);

        //reset since there might be a case with no epg data for that channel
        if (String.IsNullOrEmpty(nName))
        {
            // Clears the panels only when the cached name is empty. A cached name stays visible
            // until the response or the error handler replaces it.
            nowImage.SetActive(false);
            nowName.text = "";
            nowPlot.text = "";
        }
        if (String.IsNullOrEmpty(nxName))
        {
            nextImage.SetActive(false);
            nextName.text = "";
            nextPlot.text = "";
        }

        PlaylistDataClass playlist = ProfileManager.Instance.openPlaylist;

        // A new stream id blanks the cache and starts a request. The same id skips the network and
        // goes to the else branch.
        if (lastLId != liveContent.stream_id)
        {
            lastLId = liveContent.stream_id;

            // Blanked before the request so the else branch cannot replay another channel's text
            // if this request returns no programs.
            nName = nPlot = nxName = nxPlot = "";
            chImage.sprite = liveSH;

            ImageCacheManager.GetImage(liveScroll.allLive[0].stream_icon, (Sprite sprite) =>
            {
                if (sprite != null)
                {
                    chImage.sprite = sprite;
                }
            });

            string apiLink = SDKTest.BuildURL_GetShortEPG(playlist, liveContent.stream_id);
            Debug.Log("ApiCall: " + apiLink);


            // The success and error callbacks both turn the loader off. The success path returns
            // early when no listings qualify.
            SDKTest.SendApiRequest(apiLink, SDKTest.RequestType.GET, null, null, null, (response) =>
            {
                EpgResponse epgResponse = JsonUtility.FromJson<EpgResponse>(response);
                long now = DateTimeOffset.Now.ToUnixTimeSeconds();

                // Keeps programs that are airing now or start later, ordered by start. For
                // example, at now=1000 the listings 800–900, 900–1100 and 1100–1200 give now
                // 900–1100 and next 1100–1200. If nothing is airing, the first future program is
                // shown as now.
                var currentPrograms = epgResponse.epg_listings
                                    .Where(e => (now >= e.start_timestamp && now <= e.stop_timestamp) || e.start_timestamp > now)
                                    .OrderBy(e => e.start_timestamp)
                                    .ToList();

                if (currentPrograms.Count() == 0)
                {
                    ScreenLoader.IsActive(false);
                    return;
                }

                // EPG titles and descriptions arrive Base64-encoded, and are decoded as UTF-8
                // before being cached and shown.
                nName = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[0].title));

                nPlot = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[0].description));

                // With only one qualifying program, the next fields stay empty, so the next panel
                // is not turned on below.
                if (currentPrograms.Count() > 1)
                {
                    nxName = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[1].title));

                    nxPlot = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[1].description));
                }

                if (!string.IsNullOrEmpty(nName))
                {
                    nowImage.SetActive(true);
                    nowName.text = nName;
                    nowPlot.text = nPlot;
                }
                if (!string.IsNullOrEmpty(nxName))
                {
                    nextImage.SetActive(true);
                    nextName.text = nxName;
                    nextPlot.text = nxPlot;
                }

                ScreenLoader.IsActive(false);
            }
            , (error) =>
            {
                Debug.LogError(error);

                // Clearing the id means choosing the same channel again retries the request
                // instead of replaying an empty cache.
                lastLId = "";
                nowImage.SetActive(false); nowName.text = nowPlot.text = "";
                nextImage.SetActive(false); nextName.text = nextPlot.text = "";

                ScreenLoader.IsActive(false);
            }, true);
        }
        else
        {
            // Cache hit: the loader turned on at the top is turned off right away, because no
            // request is pending.
            ScreenLoader.IsActive(false);
            if (!string.IsNullOrEmpty(nName))
            {
                nowImage.SetActive(true);
                nowName.text = nName;
                nowPlot.text = nPlot;
            }
            if (!string.IsNullOrEmpty(nxName))
            {
                nextImage.SetActive(true);
                nextName.text = nxName;
                nextPlot.text = nxPlot;
            }
            Debug.Log("Same Live stream_id, skipping API call.");
        }

        // Set synchronously on both paths, so the number and name appear before the EPG response
        // arrives.
        chNum.text = liveContent.num.ToString();
        chName.text = liveContent.name;
    }

    /// <summary>
    /// Shows movie title, plot and a "release | genre | duration" line. VOD info is requested only
    /// when the stream id differs from lastMId.
    /// </summary>
    private void GetMovieInfo(MovieContentDataClass movieContent)
    {
        ScreenLoader.IsActive(true);

        PlaylistDataClass playlist = ProfileManager.Instance.openPlaylist;

        if (lastMId != movieContent.stream_id)
        {
            lastMId = movieContent.stream_id;

            string apiLink = SDKTest.BuildURL_GetVodInfo(playlist, movieContent.stream_id);
            Debug.Log("ApiCall: " + apiLink);

            SDKTest.SendApiRequest(apiLink, SDKTest.RequestType.GET, null, null, null, (response) =>
            {
                MovieInfoDataClass detail = JsonUtility.FromJson<MovieInfoDataClass>(response);

                // For playlist types "1" and "5", the title comes from the VOD info response. For
                // any other type, the list item's name is used.
                mTitle = ((playlist.type == "1") || (playlist.type == "5")) ? detail.info.name : movieContent.name;

                mPlot = detail.info.plot;

                // mType is rebuilt only when a duration is present. Otherwise it keeps the value
                // from an earlier movie, and that value is then shown.
                if (!string.IsNullOrEmpty(detail.info.duration))
                {
                    TimeSpan timeSpan;
                    // A duration that fails to parse shows as "00h 00m". For example, "01:45:00"
                    // gives "01h 45m". Hours excludes whole days, so "1.02:00:00" gives "02h 00m".
                    timeSpan = TimeSpan.TryParse(detail.info.duration, out timeSpan) ? timeSpan : TimeSpan.Zero;
                    string formattedTime = $"{timeSpan.Hours:D2}h {timeSpan.Minutes:D2}m";
                    mType = detail.info.releasedate + " | " + detail.info.genre + " | " + formattedTime;
                }

                movieName.text = mTitle;
                moviePlot.text = mPlot;
                movieType.text = mType;

                ScreenLoader.IsActive(false);
            }
            , (error) =>
            {
                Debug.LogError(error);
                // Resets the id so the next selection of this movie requests again, and blanks the
                // three movie labels.
                lastMId = "";
                movieName.text = moviePlot.text = movieType.text = "";

                ScreenLoader.IsActive(false);
            }, true);
        }
        else
        {
            // Cache hit: the cached title, plot and type line are restored without a request.
            ScreenLoader.IsActive(false);
            movieName.text = mTitle;
            moviePlot.text = mPlot;
            movieType.text = mType;
            Debug.Log("Same Movie stream_id, skipping API call.");
        }
    }

    /// <summary>
    /// Series details are taken directly from the list item with no request and no caching. They
    /// reuse the movie labels, which Button_Series shows through MS_DetailObj.
    /// </summary>
    private void GetSeriesInfo(SeriesContentDataClass seriesContent)
    {
        movieName.text = seriesContent.name;
        moviePlot.text = seriesContent.plot;
        movieType.text = seriesContent.releaseDate + " | " + seriesContent.genre;
    }

    /// <summary>
    /// Works the same way as GetLiveInfo, but uses the catch-up cache fields and lastCId. Switching
    /// between the live and catch-up tabs therefore never replays the other tab's EPG text.
    /// </summary>
    private void GetCatchUpInfo(LiveContentDataClass catchUpContent)
    {
        ScreenLoader.IsActive(true);

        //reset since there might be a case with no epg data for that channel
        if (String.IsNullOrEmpty(ncName))
        {
            nowImage.SetActive(false);
            nowName.text = "";
            nowPlot.text = "";
        }
        if (String.IsNullOrEmpty(nxcName))
        {
            nextImage.SetActive(false);
            nextName.text = "";
            nextPlot.text = "";
        }

        PlaylistDataClass playlist = ProfileManager.Instance.openPlaylist;

        // A new catch-up id clears the catch-up cache and requests its short EPG. A repeated id
        // replays the cache in the else branch.
        if (lastCId != catchUpContent.stream_id)
        {
            lastCId = catchUpContent.stream_id;

            ncName = ncPlot = nxcName = nxcPlot = "";
            chImage.sprite = liveSH;

            ImageCacheManager.GetImage(liveScroll.allLive[0].stream_icon, (Sprite sprite) =>
            {
                if (sprite != null)
                {
                    chImage.sprite = sprite;
                }
            });

            string apiLink = SDKTest.BuildURL_GetShortEPG(playlist, catchUpContent.stream_id);
            Debug.Log("ApiCall: " + apiLink);


            SDKTest.SendApiRequest(apiLink, SDKTest.RequestType.GET, null, null, null, (response) =>
            {
                EpgResponse epgResponse = JsonUtility.FromJson<EpgResponse>(response);
                long now = DateTimeOffset.Now.ToUnixTimeSeconds();

                // Same filter as live: the first entry is the program airing now or the next one
                // to start, and the second is the one after it.
                var currentPrograms = epgResponse.epg_listings
                                    .Where(e => (now >= e.start_timestamp && now <= e.stop_timestamp) || e.start_timestamp > now)
                                    .OrderBy(e => e.start_timestamp)
                                    .ToList();

                if (currentPrograms.Count() == 0)
                {
                    ScreenLoader.IsActive(false);
                    return;
                }

                ncName = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[0].title));

                ncPlot = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[0].description));

                if (currentPrograms.Count() > 1)
                {
                    nxcName = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[1].title));

                    nxcPlot = Encoding.UTF8.GetString(Convert.FromBase64String(currentPrograms[1].description));
                }

                if (!string.IsNullOrEmpty(ncName))
                {
                    nowImage.SetActive(true);
                    nowName.text = ncName;
                    nowPlot.text = ncPlot;
                }
                if (!string.IsNullOrEmpty(nxcName))
                {
                    nextImage.SetActive(true);
                    nextName.text = nxcName;
                    nextPlot.text = nxcPlot;
                }

                ScreenLoader.IsActive(false);
            }
            , (error) =>
            {
                Debug.LogError(error);

                // Clearing lastCId lets the same channel be requested again after a failed call.
                lastCId = "";
                nowImage.SetActive(false); nowName.text = nowPlot.text = "";
                nextImage.SetActive(false); nextName.text = nextPlot.text = "";

                ScreenLoader.IsActive(false);
            }, true);
        }
        else
        {
            ScreenLoader.IsActive(false);
            if (!string.IsNullOrEmpty(ncName))
            {
                nowImage.SetActive(true);
                nowName.text = ncName;
                nowPlot.text = ncPlot;
            }
            if (!string.IsNullOrEmpty(nxcName))
            {
                nextImage.SetActive(true);
                nextName.text = nxcName;
                nextPlot.text = nxcPlot;
            }
            Debug.Log("Same Live stream_id, skipping API call.");
        }

        chNum.text = catchUpContent.num.ToString();
        chName.text = catchUpContent.name;
    }

    /// <summary>
    /// Returns the first non-null link, checking in this order: mkv, m3u8, ts, mp4, avi, divx. If
    /// all are null, it returns an empty string. The ?? operator skips only null, so an
    /// empty-string mkv would be returned ahead of a set m3u8.
    /// </summary>
    private string GetAvailableURL(LinksClass urlList)
    {
        return
                urlList.mkv ?? urlList.m3u8 ?? urlList.ts ?? urlList.mp4 ?? urlList.avi ?? urlList.divx ?? "";
    }
    #endregion


    #region BACK-CALL
    public void CheckBackCall()
    {
        // The exit prompt appears only while the dashboard is active and the announcement screen
        // is not. On any other screen, the back press does nothing here.
        if (screenManager.deshBoardScreen.activeInHierarchy && !screenManager.announcementScreen.activeInHierarchy)
        {
            screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Note"), SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"), () =>
            {
                Debug.Log("Application Quit");
                Application.Quit();
            }, null);
        }
    }
    #endregion


    #region ON-APPLICATION-PAUSE-RESUME
    private void OnApplicationPause(bool pauseStatus)
    {
    }
    #endregion
}
