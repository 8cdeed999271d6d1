/*
 * Loads a playlist's catalogue into memory and groups it into category lists for the dashboard.
 * DataFetch picks a path by playlist type: Xstream and OneStream read live, movie and series
 * sections from LocalDB, fetch only missing sections and save them, while M3U handles live
 * channels from a parsed playlist file. Each fetch method first applies requested or daily cache
 * clearing, then groups data in a finally block, so cached, fetched and partial data all reach the
 * same grouping step. Callback requests become awaitable tasks through TaskCompletionSource, and
 * PlayerPrefs keeps per-playlist update dates and first-fetch marks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using DG.Tweening;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

public class DataFetchManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so other components can read it from their own Start; a second instance in the
    /// scene would overwrite the first.
    /// </summary>
    public static DataFetchManager Instance { get; private set; }

    /// <summary>
    /// Raw lists per section. Fetch methods replace these lists with new objects rather than
    /// filling them, so a caller holding an earlier reference keeps the old data; read them through
    /// the properties after a fetch.
    /// </summary>
    [field: Header("Data Containers")]
    public List<CategoryDataClass> liveCategories { get; private set; } = new List<CategoryDataClass>();
    public List<LiveContentDataClass> liveContents { get; private set; } = new List<LiveContentDataClass>();
    public List<CategoryDataClass> movieCategories { get; private set; } = new List<CategoryDataClass>();
    public List<MovieContentDataClass> movieContents { get; private set; } = new List<MovieContentDataClass>();
    public List<CategoryDataClass> seriesCategories { get; private set; } = new List<CategoryDataClass>();
    public List<SeriesContentDataClass> seriesContents { get; private set; } = new List<SeriesContentDataClass>();

    /// <summary>
    /// Built from the raw lists at the end of each fetch. Each holds three leading
    /// pseudo-categories, All ("-1"), Recently Added ("-2") and Favorite ("-3"), followed by the
    /// non-empty real categories. For M3U only categorizedLive is rebuilt; the others stay as
    /// DataFetch cleared them.
    /// </summary>
    [field: Header("Categorized Content")]
    public List<Categorized<LiveContentDataClass>> categorizedLive { get; private set; } = new List<Categorized<LiveContentDataClass>>();
    public List<Categorized<MovieContentDataClass>> categorizedMovie { get; private set; } = new List<Categorized<MovieContentDataClass>>();
    public List<Categorized<SeriesContentDataClass>> categorizedSeries { get; private set; } = new List<Categorized<SeriesContentDataClass>>();
    /// <summary>
    /// Catch-up reuses the live categories but holds only streams whose tv_archive equals 1, newest
    /// first by added.
    /// </summary>
    public List<Categorized<LiveContentDataClass>> categorizedCatchUp { get; private set; } = new List<Categorized<LiveContentDataClass>>();


    /// <summary>
    /// Its sprite is replaced with the rebrand logo in DataFetch when ScreenManager reports a
    /// rebrand.
    /// </summary>
    [Header("Re-Brand Component")]
    [SerializeField]private Image dataFatchScreenLogo;

    /// <summary>
    /// One loader per section plus one for M3U; each is reset before a fetch and has its parent
    /// hidden when its section is already cached.
    /// </summary>
    [Header("UI Loaders")]
    [SerializeField] private LoaderUI liveLoaderUI;
    [SerializeField] private LoaderUI movieLoaderUI;
    [SerializeField] private LoaderUI seriesLoaderUI;
    [SerializeField] private LoaderUI m3uLoaderUI;

    /// <summary>
    /// The popup asks whether to load a section on a playlist's first fetch; startIn and skip get
    /// fresh listeners each time it opens.
    /// </summary>
    [Header("Skip Popup")]
    [SerializeField] private GameObject skipPopup;
    [SerializeField] private TMP_Text popupTypeText;
    [SerializeField] private TMP_Text startButtonText;
    [SerializeField] private Button skip;
    [SerializeField] private Button startIn;

    private ScreenManager screenManager;
    private DeshBoardManager deshBoardManager;
    private DetailManager detailManager;
    /// <summary>
    /// Manager references are read from their singletons in Start, so DataFetch must not run before
    /// Start has run.
    /// </summary>
    private LocalDB purpleDB;

    /// <summary>
    /// The playlist being fetched; the URL builders and the OneStream token step read from it, so
    /// DataFetch must set it before any fetch method runs.
    /// </summary>
    private PlaylistDataClass loadPlaylist;
    /// <summary>
    /// Decoded reseller-code settings from the last type "5" fetch; null when that validation
    /// failed.
    /// </summary>
    [HideInInspector]
    public CodeDataParse codeData;

    /// <summary>
    /// Prefix for the PlayerPrefs key; the playlist id is appended, e.g. playlist 7 uses
    /// "LastUpdateDate7".
    /// </summary>
    private const string LastUpdateKey = "LastUpdateDate";

    // ==================================================
    // INITIALIZATION
    // ==================================================

    private void Awake()
    {
        Instance = this; 
    }

    private void Start()
    {
        // Looked up in Start rather than Awake because Unity runs every scene object's Awake
        // before any Start, so these singletons are set by now.
        screenManager = ScreenManager.Instance;
        deshBoardManager = DeshBoardManager.Instance;
        detailManager = DetailManager.Instance;
        purpleDB = LocalDB.Instance;
    }

    // ==================================================
    // UI Messaging & Utilities
    // ==================================================

    private void DataFetchToast(string message)
    {
        // Every toast in this class goes through here with a three second duration.
        ToastMessage.ShowToast(message, 3f);
    }

    /// <summary>
    /// Empties all ten lists in place. DataFetch calls it first so data from a previously loaded
    /// playlist cannot mix into the new grouping.
    /// </summary>
    public void ClearDataLists()
    {
        liveCategories.Clear();
        liveContents.Clear();
        
        movieCategories.Clear();
        movieContents.Clear();
        
        seriesCategories.Clear();
        seriesContents.Clear();
        
        categorizedLive.Clear();
        categorizedMovie.Clear();
        categorizedSeries.Clear();
        categorizedCatchUp.Clear();
    }

    // ==================================================
    // DATA FETCHING ENTRY POINTS
    // ==================================================

    public void DataFetch(PlaylistDataClass playlist, int dataClear)
    {
        // Entry point for loading a playlist. dataClear is handed unchanged to ClearDatabase
        // inside the chosen fetch method. The fetch runs asynchronously and this method returns
        // before data arrives; the dashboard is filled later by ShowData or, for M3U, by autoplay.
        ClearDataLists();
        loadPlaylist = playlist;
        ScreenLoader.IsActive(true);

        // The logout button is shown when the playlist carries an activation device code; the
        // reseller path below may turn it on as well.
        deshBoardManager.SetLogoutButton(!string.IsNullOrEmpty(loadPlaylist.activateDeviceCode));

        if (screenManager.isReBrand)
        {
            dataFatchScreenLogo.sprite = screenManager.reBrandAppLogo;
        }

        // type is compared as a string; type "5" first resolves a reseller code and then reuses
        // the Xstream path with loadPlaylist's credentials.
        switch (loadPlaylist.type)
        {
            case "1": // Xstream
                DataFetch_Xstream(dataClear);
                break;
            case "2": // M3U URL
                DataFetch_M3U(dataClear);
                break;
            case "4": // OneStream
                DataFetch_Onestream(dataClear);
                break;
            case "5": // Reseller Code
                ValidateLoginWithCode(loadPlaylist.reseller_code, result =>
                {
                    Debug.Log(result);
                    codeData = result;
                    if (codeData != null)
                    {
                        // multi_profile is compared with the string "false". With a single
                        // profile, the logout button is shown unless SDKTest.HasPurpleLogin
                        // reports a login.
                        if(codeData.app_conf.multi_profile == "false")
                        {
                            if (!SDKTest.HasPurpleLogin()) deshBoardManager.SetLogoutButton(true);
                        }
                        // Only the "Xstream" and "MacKey" modes start a fetch, and both use the
                        // Xstream API.
                        switch (codeData.app_mode)
                        {
                            case "Xstream":
                            case "MacKey":
                                DataFetch_Xstream(dataClear);
                                break;
                        }
                    }
                    else
                    {
                        // An invalid code or failed request hides the loader and asks SDKTest to
                        // remove the last playlist.
                        ScreenLoader.IsActive(false);
                        SDKTest.RemoveLastPlaylist();
                    }
                });
                break;
        }
    }

    // ==================================================
    // XSTREAM DATA FETCHING
    // ==================================================

    async private Task DataFetch_Xstream(int dataClear)
    {
        // Xstream fetch. Each section is read from LocalDB first and counts as present only when
        // both its categories and its contents are non-empty. Live is fetched whenever missing;
        // movies and series are fetched when missing, but on a playlist's first fetch only after
        // the skip popup resolves true. Each section is saved to LocalDB right after it arrives,
        // before the next section is requested.
        await Task.Yield(); // allow UI to render properly
        Debug.Log("Xstream Data-Fetch");

        string playlistId = loadPlaylist.local_id.ToString();
        bool userCanceled = false;
        bool showSkipPopup = false;

        // The playlist is marked as fetched before any data arrives, so the skip popup appears
        // only on the first attempt, even if that attempt fails or is skipped.
        if (!IsDataFatched(playlistId))
        {
            showSkipPopup = true;
            DataFatched(playlistId);
        }

        try
        {
            ResetLoaders();
            // Clearing runs before the daily check and before the DB reads, so sections deleted
            // here are seen as missing and fetched again below.
            ClearDatabase(playlistId, dataClear);
            CheckForDailyUpdate(playlistId);

            // --- Live Data ---
            liveCategories = await GetCategoryDataFromDB(playlistId, "live");
            liveContents = await GetContentDataFromDB<LiveContentDataClass>(playlistId, "live");
            // Example: 12 cached categories with 0 cached streams count as missing, so both
            // categories and streams are requested again.
            bool hasLive = liveCategories != null && liveCategories.Count > 0 && liveContents != null && liveContents.Count > 0;
            liveLoaderUI.SetParentActive(!hasLive);

            // --- Movie Data ---
            movieCategories = await GetCategoryDataFromDB(playlistId, "movie");
            movieContents = await GetContentDataFromDB<MovieContentDataClass>(playlistId, "movie");
            bool hasMovies = movieCategories != null && movieCategories.Count > 0 && movieContents != null && movieContents.Count > 0;
            movieLoaderUI.SetParentActive(!hasMovies);

            // --- Series Data ---
            seriesCategories = await GetCategoryDataFromDB(playlistId, "series");
            seriesContents = await GetContentDataFromDB<SeriesContentDataClass>(playlistId, "series");
            bool hasSeries = seriesCategories != null && seriesCategories.Count > 0 && seriesContents != null && seriesContents.Count > 0;
            seriesLoaderUI.SetParentActive(!hasSeries);

            // With everything cached, this return still runs the finally block, which builds the
            // categorized lists and schedules ShowData; the data fetch screen is not shown.
            if (hasLive && hasMovies && hasSeries)
            {
                return;
            }

            // The global loader gives way to the data fetch screen with its per-section loaders
            // only when something must be downloaded.
            ScreenLoader.IsActive(false);
            screenManager.SetActiveScreen(screenManager.dataFetchScreen);


            // ============================================================
            // FETCH LIVE IF NEEDED
            // ============================================================
            if (!hasLive)
            {
                Debug.Log("➡️ Live DB empty — fetching from API");
                liveLoaderUI.ShowLoader();

                // Categories and streams are requested one after the other; a failed request
                // throws out of the await into the catch, skipping the saves and every later
                // section.
                liveCategories = await GetApiData<List<CategoryDataClass>>(XstreamApiUrl("get_live_categories"));
                liveContents = await GetApiData<List<LiveContentDataClass>>(XstreamApiUrl("get_live_streams"));

                purpleDB.SaveCategoryDB(playlistId, "live", liveCategories);
                purpleDB.SaveLiveContentDB(playlistId, liveContents, 500);
                liveLoaderUI.ShowComplete();
            }

            // ============================================================
            // FETCH MOVIES IF NEEDED
            // ============================================================
            if ((showSkipPopup && !hasMovies && await ShowSkipPopup(SettingManager.GetLocalized("Movies"))) ||
                (!showSkipPopup && !hasMovies))
            {
                // The condition above short-circuits: the popup opens only on a first fetch with
                // movies missing; on later fetches missing movies load without asking, and cached
                // movies skip both branches. A skip leaves the movie lists as read from the DB.
                Debug.Log("➡️ Movie DB empty — fetching from API");
                movieLoaderUI.ShowLoader();

                movieCategories = await GetApiData<List<CategoryDataClass>>(XstreamApiUrl("get_vod_categories"));
                movieContents = await GetApiData<List<MovieContentDataClass>>(XstreamApiUrl("get_vod_streams"));

                purpleDB.SaveCategoryDB(playlistId, "movie", movieCategories);
                purpleDB.SaveMovieContentDB(playlistId, movieContents, 500);
                movieLoaderUI.ShowComplete();
            }


            // ============================================================
            // FETCH SERIES IF NEEDED
            // ============================================================
            if ((showSkipPopup && !hasSeries && await ShowSkipPopup(SettingManager.GetLocalized("Series"))) ||
                (!showSkipPopup && !hasSeries))
            {
                // Same rule as movies; this popup opens only after the movie decision and download
                // have finished, since each await completes before the next condition is tested.
                Debug.Log("➡️ Series DB empty — fetching from API");
                seriesLoaderUI.ShowLoader();

                seriesCategories = await GetApiData<List<CategoryDataClass>>(XstreamApiUrl("get_series_categories"));
                seriesContents = await GetApiData<List<SeriesContentDataClass>>(XstreamApiUrl("get_series"));

                purpleDB.SaveCategoryDB(playlistId, "series", seriesCategories);
                purpleDB.SaveSeriesContentDB(playlistId, seriesContents, 500);
                seriesLoaderUI.ShowComplete();
            }
        }
        catch (System.Exception ex)
        {
            // Any failed request or deserialization lands here; the sections loaded so far still
            // go through the finally block.
            Debug.LogError($"❌ Error while fetching Xstream data: {ex}");
            DataFetchToast(SettingManager.GetLocalized("Something_Wrong"));
        }
        finally
        {
            if (!userCanceled)
            {
                Debug.Log("✅ All XStream Data Get completed:->\n" +
                $"Category: Live-{liveCategories.Count} || Movie-{movieCategories.Count} || Series-{seriesCategories.Count}     "+
                $"Content: Live-{liveContents.Count} || Movie-{movieContents.Count} || Series-{seriesContents.Count}");
                
                // Xstream items match categories by category_id, Recently Added sorts by the added
                // string, and Favorite compares stream_id with stored favorites.
                categorizedLive = GetCategorizedContent(
                    liveCategories,
                    liveContents,
                    c => c.category_id,
                    c => c.added,
                    c => c.stream_id
                );

                categorizedMovie = GetCategorizedContent(
                    movieCategories,
                    movieContents,
                    c => c.category_id,
                    c => c.added,
                    c => c.stream_id
                );

                // Series use last_modified for recency and series_id for the favorite match.
                categorizedSeries = GetCategorizedContent(
                    seriesCategories,
                    seriesContents,
                    c => c.category_id,
                    c => c.last_modified,
                    c => c.series_id
                );

                // Example: 300 live streams with 40 having tv_archive 1 give a 40-item All entry;
                // the list is sorted newest first before grouping, and Where keeps that order in
                // every catch-up category.
                List<LiveContentDataClass> tvArchiveList = liveContents
                    .Where(c => c.tv_archive == 1)
                    .OrderByDescending(item => item.added)
                    .ToList();

                categorizedCatchUp = GetCategorizedContent(
                    liveCategories,
                    tvArchiveList,
                    c => c.category_id,
                    c => c.added,
                    c => c.stream_id
                );

                // Invoke finds the method by name, so renaming ShowData breaks this call without a
                // compile error; the dashboard is filled one second later.
                Invoke("ShowData", 1f);
            }
        }
    }

    // ==================================================
    // M3U DATA FETCHING
    // ==================================================

    private async void DataFetch_M3U(int dataClear)
    {
        // M3U fetch covers live channels only. The LocalDB cache is used when both live lists are
        // non-empty; otherwise the file at m3u_url is downloaded, parsed by GetM3UApiData and
        // saved. Unlike the other paths, the finally block groups by stream_type against
        // category_name and autoplays a channel instead of calling ShowData.
        Debug.Log("M3U Data-Fetch");
        string playlistId = loadPlaylist.local_id.ToString();
        bool userCanceled = false;
        try
        {
            ResetLoaders();
            ClearDatabase(playlistId, dataClear);
            CheckForDailyUpdate(playlistId);

            liveCategories = purpleDB.GetCategoryDB(playlistId, "live");
            liveContents = purpleDB.GetLiveContentDB(playlistId);
            bool hasLive = liveCategories != null && liveCategories.Count > 0 && liveContents != null && liveContents.Count > 0;
            m3uLoaderUI.SetParentActive(!hasLive);
            // Returning here still runs the finally block, which groups and autoplays the cached
            // channels.
            if (hasLive) return;

            ScreenLoader.IsActive(false);
            screenManager.SetActiveScreen(screenManager.dataFetchScreen);

            if (!hasLive)
            {
                Debug.Log("➡️ M3U DB empty — fetching from API");
                m3uLoaderUI.ShowLoader();

                (liveCategories, liveContents) = await GetM3UApiData(loadPlaylist.m3u_url);

                // Parsed M3U channels are stored under the live section like any other live
                // content.
                purpleDB.SaveCategoryDB(playlistId, "live", liveCategories);
                purpleDB.SaveLiveContentDB(playlistId, liveContents, 500);
                m3uLoaderUI.ShowComplete();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"❌ Error while fetching Xstream data: {ex}");
        }
        finally
        {
            if (!userCanceled)
            {
                Debug.Log($"✅ All M3U Data Get completed:-> LiveCategory-{liveCategories.Count} || LiveContent-{liveContents.Count}");
                
                // Groups by the stream's stream_type, which ParseM3uData fills with the group
                // title, and matches it to category_name; categories with no streams are dropped.
                categorizedLive = liveCategories.Select(category => new Categorized<LiveContentDataClass>
                {
                    category = category,
                    content = liveContents.Where(c => c.stream_type == category.category_name).ToList()
                }).Where(c => c.content.Count > 0).ToList();

                categorizedLive.Insert(0, new Categorized<LiveContentDataClass>
                {
                    category = new CategoryDataClass
                    {
                        category_id = "-1",
                        category_name = "All",
                        parent_id = 0,
                    },
                    content = new List<LiveContentDataClass>(liveContents)
                });

                // Recently Added here is the first 50 streams in list order, not a sorted list,
                // since ParseM3uData sets no added value.
                categorizedLive.Insert(1, new Categorized<LiveContentDataClass>
                {
                    category = new CategoryDataClass
                    {
                        category_id = "-2",
                        category_name = "Recently Added",
                        parent_id = 0,
                    },
                    content = liveContents.Take(50).ToList()
                });

                // Favorites match on stream_id, which for parsed M3U streams holds the link taken
                // from the line after #EXTINF.
                categorizedLive.Insert(2, new Categorized<LiveContentDataClass>
                {
                    category = new CategoryDataClass
                    {
                        category_id = "-3",
                        category_name = "Favorite",
                        parent_id = 0,
                    },
                    content = liveContents
                    .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => c.stream_id == f.content_id))
                    .ToList()
                });

                ScreenLoader.IsActive(true);
                deshBoardManager.Pause_Play_BackPlayer(0);
                // Autoplays the first item of "All"; a playlist that gave no streams goes back to
                // the playlist list with a message instead.
                if (liveContents.Count > 0)
                {
                    // categorizedLive[0] is the All entry inserted above, so this plays the first
                    // stream in liveContents; "-1" is the All category id used to scroll the
                    // category buttons.
                    detailManager.OnLiveMediaButtonClick(categorizedLive[0].content[0]);
                    detailManager.SetContentBtnScroll("-1");
                }
                else
                {
                    ScreenLoader.IsActive(false);
                    DataFetchToast(SettingManager.GetLocalized("Something_Wrong"));
                    screenManager.SetActiveScreen(screenManager.playlistScreen);
                }
            }
        }
    }

    // ==================================================
    // ONESTREAM DATA FETCHING
    // ==================================================

    private async void DataFetch_Onestream(int dataClear)
    {
        // OneStream fetch. A missing auth token is obtained first and stored on loadPlaylist, so
        // later fetches with the same playlist object reuse it. The rest follows the Xstream path,
        // but reads LocalDB directly and unwraps each API list from the content field of the
        // CategoryContent, LiveContent, MovieContent and SeriesContent envelopes.
        Debug.Log("Onestream Data-Fetch");

        if (string.IsNullOrEmpty(loadPlaylist.auth_token))
        {
            var (success, token) = await ValidateOneStream();
            if (success)
            {
                Debug.Log("Auth token received");
                // OneStreamApiUrl reads auth_token from loadPlaylist, so the token must be stored
                // here before any content request is built.
                loadPlaylist.auth_token = token;
            }
            else
            {
                Debug.LogError("Failed to get auth token.");
                DataFetchToast(SettingManager.GetLocalized("Something_Wrong"));
            }
        }


        string playlistId = loadPlaylist.local_id.ToString();
        bool userCanceled = false;
        bool showSkipPopup = false;

        // Same first-fetch rule as the Xstream path: the id is stored before loading, so the popup
        // appears only once per playlist.
        if (!IsDataFatched(playlistId))
        {
            showSkipPopup = true;
            DataFatched(playlistId);
        }
        try
        {
            ResetLoaders();
            ClearDatabase(playlistId, dataClear);
            CheckForDailyUpdate(playlistId);

            // --- Live Data ---
            liveCategories = purpleDB.GetCategoryDB(playlistId, "live");
            liveContents = purpleDB.GetLiveContentDB(playlistId);
            bool hasLive = liveCategories != null && liveCategories.Count > 0 && liveContents != null && liveContents.Count > 0;
            liveLoaderUI.SetParentActive(!hasLive);

            // --- Movie Data ---
            movieCategories = purpleDB.GetCategoryDB(playlistId, "movie");
            movieContents = purpleDB.GetMovieContentDB(playlistId);
            bool hasMovies = movieCategories != null && movieCategories.Count > 0 && movieContents != null && movieContents.Count > 0;
            movieLoaderUI.SetParentActive(!hasMovies);

            // --- Series Data ---
            seriesCategories = purpleDB.GetCategoryDB(playlistId, "series");
            seriesContents = purpleDB.GetSeriesContentDB(playlistId);
            bool hasSeries = seriesCategories != null && seriesCategories.Count > 0 && seriesContents != null && seriesContents.Count > 0;
            seriesLoaderUI.SetParentActive(!hasSeries);

            // As in the Xstream path, this return still runs the finally block, which groups the
            // cached data and schedules ShowData.
            if (hasLive && hasMovies && hasSeries)
            {
                return;
            }

            ScreenLoader.IsActive(false);
            screenManager.SetActiveScreen(screenManager.dataFetchScreen);

            // ============================================================
            // FETCH LIVE IF NEEDED
            // ============================================================
            if (!hasLive)
            {
                Debug.Log("➡️ Live DB empty — fetching from API");

                liveLoaderUI.ShowLoader();
                var liveCate = await GetApiData<CategoryContent>(OneStreamApiUrl("categories", "live"));
                var liveCon = await GetApiData<LiveContent>($"{OneStreamApiUrl("content", "live")}&category_id=all");
                liveCategories = liveCate.content;
                liveContents = liveCon.content;

                purpleDB.SaveCategoryDB(playlistId, "live", liveCategories);
                purpleDB.SaveLiveContentDB(playlistId, liveContents, 500);
                liveLoaderUI.ShowComplete();
            }

            // ============================================================
            // FETCH MOVIES IF NEEDED
            // ============================================================
            if ((showSkipPopup && !hasMovies && await ShowSkipPopup(SettingManager.GetLocalized("Movies"))) ||
                (!showSkipPopup && !hasMovies))
            {
                Debug.Log("➡️ Movie DB empty — fetching from API");
                movieLoaderUI.ShowLoader();

                var movieCate = await GetApiData<CategoryContent>(OneStreamApiUrl("categories", "vod"));
                var movieCon = await GetApiData<MovieContent>(OneStreamApiUrl("content", "vod"));
                movieCategories = movieCate.content;
                movieContents = movieCon.content;

                purpleDB.SaveCategoryDB(playlistId, "movie", movieCategories);
                purpleDB.SaveMovieContentDB(playlistId, movieContents, 500);
                movieLoaderUI.ShowComplete();
            }

            // ============================================================
            // FETCH SERIES IF NEEDED
            // ============================================================
            if ((showSkipPopup && !hasSeries && await ShowSkipPopup(SettingManager.GetLocalized("Series"))) ||
                (!showSkipPopup && !hasSeries))
            {
                Debug.Log("➡️ Series DB empty — fetching from API");
                seriesLoaderUI.ShowLoader();

                var seriesCate = await GetApiData<CategoryContent>(OneStreamApiUrl("categories", "series"));
                var seriesCon = await GetApiData<SeriesContent>($"{OneStreamApiUrl("content", "series")}&category_id=all");
                seriesCategories = seriesCate.content;
                seriesContents = seriesCon.content;

                purpleDB.SaveCategoryDB(playlistId, "series", seriesCategories);
                purpleDB.SaveSeriesContentDB(playlistId, seriesContents, 500);
                seriesLoaderUI.ShowComplete();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError($"❌ Error while fetching Xstream data: {ex}");
            DataFetchToast(SettingManager.GetLocalized("Something_Wrong"));
        }
        finally
        {
            if (!userCanceled)
            {
                Debug.Log("✅ All OneStream Data Get completed:->\n" +
                $"Category: Live-{liveCategories.Count} || Movie-{movieCategories.Count} || Series-{seriesCategories.Count}\n" +
                $"Content: Live-{liveContents.Count} || Movie-{movieContents.Count} || Series-{seriesContents.Count}");
                
                // OneStream items list their category ids in categories; only the first one is
                // used, and an item with none gets "-99", so unless a category has that id it
                // appears only in All, Recently Added and Favorite.
                categorizedLive = GetCategorizedContent(
                    liveCategories,
                    liveContents,
                    c => c.categories != null && c.categories.Count > 0 ? c.categories[0].ToString() : "-99",
                    c => c.added,
                    c => c.stream_id
                );

                categorizedMovie = GetCategorizedContent(
                    movieCategories,
                    movieContents,
                    c => c.categories != null && c.categories.Count > 0 ? c.categories[0].ToString() : "-99",
                    c => c.added,
                    c => c.stream_id
                );

                categorizedSeries = GetCategorizedContent(
                    seriesCategories,
                    seriesContents,
                    c => c.categories != null && c.categories.Count > 0 ? c.categories[0].ToString() : "-99",
                    c => c.last_modified,
                    c => c.series_id
                );

                List<LiveContentDataClass> tvArchiveList = liveContents
                    .Where(c => c.tv_archive == 1)
                    .OrderByDescending(item => item.added)
                    .ToList();

                categorizedCatchUp = GetCategorizedContent(
                    liveCategories,
                    tvArchiveList,
                    c => c.categories != null && c.categories.Count > 0 ? c.categories[0].ToString() : "-99",
                    c => c.added,
                    c => c.stream_id
                );

                Invoke("ShowData", 1f);
            }
        }
    }

    /// <summary>
    /// Checks Xstream credentials: a GET with them in the query comes first, and a POST with them
    /// as form fields to the same endpoint is tried only when the GET fails, in which case the
    /// POST's outcome is returned.
    /// </summary>
    private async Task<bool> ValidateXstream()
    {
        // Step 1: Try GET with query string (Most Players)
        string url_1 = loadPlaylist.dns + "/player_api.php?username=" + Uri.EscapeDataString(loadPlaylist.username) + "&password=" + Uri.EscapeDataString(loadPlaylist.password);
        // Only the path is logged, so the query holding the password stays out of the log.
        Debug.Log("ApiCall: " + loadPlaylist.dns + "/player_api.php");
        bool success = await TrySendRequest(url_1, SDKTest.RequestType.GET, null);
        if (success) return success;

        // Step 2: Try POST with formdata
        WWWForm form = new WWWForm();
        form.AddField("username", loadPlaylist.username);
        form.AddField("password", loadPlaylist.password);
        string url_2 = loadPlaylist.dns + "/player_api.php";
        Debug.Log("ApiCall: "+ url_2);
        return await TrySendRequest(url_2, SDKTest.RequestType.POST, form);
    }

    /// <summary>
    /// Adapts SDKTest's callback request into a Task&lt;bool&gt;: the success callback resolves
    /// true after passing the body to ProcessResponse, the error callback resolves false, and
    /// TrySetResult keeps a second callback from throwing.
    /// </summary>
    private Task<bool> TrySendRequest(string url, SDKTest.RequestType type, WWWForm formData)
    {
        var tcs = new TaskCompletionSource<bool>();

        SDKTest.SendApiRequest(
            url,
            type,
            null,
            null,
            formData,
            success: response =>
            {
                ProcessResponse(response);
                tcs.TrySetResult(true);
            },
            error: error =>
            {
                Debug.LogError("XstreamValidation_Error: " + error);
                tcs.TrySetResult(false);
            },
            RawResponse: true
        );

        return tcs.Task;
    }

    /// <summary>
    /// True only for a parsable body whose user_info has auth 1 and status "Active"; a missing
    /// user_info makes the ?. comparison false, and a parse exception returns false.
    /// </summary>
    private bool ProcessResponse(string json)
    {
        Debug.Log("json_For_ValidateXstream ==> " + json);
        try
        {
            UserInfoRoot data = JsonUtility.FromJson<UserInfoRoot>(json);
            return data != null && data.user_info?.auth == 1 && data.user_info.status == "Active";
        }
        catch (Exception ex)
        {
            Debug.Log("false: " + ex);
            return false;
        }
    }

    /// <summary>
    /// Exchanges username and password, sent as form fields, for an auth token. These callbacks
    /// never fault the task: failures give (false, string.Empty).
    /// </summary>
    private Task<(bool, string)> ValidateOneStream()
    {
        var tcs = new TaskCompletionSource<(bool, string)>();

        WWWForm form = new WWWForm();
        form.AddField("username", loadPlaylist.username);
        form.AddField("password", loadPlaylist.password);
        string api = $"{loadPlaylist.dns}/play/b2c/v1/auth";
        Debug.Log("ApiCall: "+api);
        SDKTest.SendApiRequest(
            api,
            SDKTest.RequestType.POST,
            null,
            null,
            form,
            success: response =>
            {
                // A response without "auth_token" fails as the error path does.
                try
                {
                    var json = JObject.Parse(response);
                    string token = json["auth_token"].ToString();
                    tcs.TrySetResult((true, token));
                }
                catch (Exception)
                {
                    tcs.TrySetResult((false, string.Empty));
                }
            },
            error: error =>
            {
                tcs.TrySetResult((false, string.Empty));
            },
            RawResponse: true
        );

        return tcs.Task;
    }

    /// <summary>
    /// Resolves a reseller code by appending it to the app API endpoint. A body containing "App not
    /// found" counts as invalid and shows a toast. Otherwise the body goes through
    /// SDKTest.DecodeToken four times, each pass taking the previous output, and the result is read
    /// as JSON into CodeDataParse.
    /// </summary>
    private void ValidateLoginWithCode(string code, Action<CodeDataParse> callback)
    {
        Debug.Log("LoginWithCode DataFetch");
        string api = screenManager.endPointData.endpoint.app_api_endpoint + code;
        Debug.Log("ApiCall: " + api);

        SDKTest.SendApiRequest(
            url: api,
            type: SDKTest.RequestType.GET,
            success: response =>
            {
                // Checked on the raw response, before any decoding.
                if (response.Contains("App not found"))
                {
                    Debug.LogError("CodeValidation_GetError: " + response);
                    DataFetchToast(SettingManager.GetLocalized("Code_Not_Valid"));
                    callback?.Invoke(null);
                    return;
                }

                string decodeCode = response;
                CodeDataParse parsedCodeData = null;
                try
                {
                    for (int i = 0; i < 4; i++)
                    {
                        decodeCode = SDKTest.DecodeToken(decodeCode);
                    }
                    Debug.Log("DecodeResponse: " + decodeCode);
                    parsedCodeData = JsonUtility.FromJson<CodeDataParse>(decodeCode);
                }
                catch (Exception ex)
                {
                    // Malformed text counts as a failure: the callback gets null.
                    Debug.LogError("LogingWithCode: " + ex.Message);
                }
                callback?.Invoke(parsedCodeData);
            },
            error: error =>
            {
                Debug.LogError("LogingWithCode: " + error);
                callback?.Invoke(null);
            },
            RawResponse: false
        );
    }

    // ==================================================
    // UTILITY & DATABASE HELPERS
    // ==================================================

    private void ResetLoaders()
    {
        // Each fetch path calls this first, so no loader carries state from an earlier fetch.
        liveLoaderUI.Reset();
        movieLoaderUI.Reset();
        seriesLoaderUI.Reset();
        m3uLoaderUI.Reset();
    }

    /// <summary>
    /// dataClear selects what to delete for this playlist: 0 = all sections, 1 = live, 2 = movies, 3 =
    /// series. Any other value, e.g. -1, deletes nothing, so the DB cache is used as is.
    /// </summary>
    private void ClearDatabase(string playlistId, int dataClear)
    {
        // Each case deletes a section's categories and contents together, which keeps the
        // both-lists-non-empty check in the fetch methods consistent.
        switch (dataClear)
        {
            case 0:
                purpleDB.DeleteCategoryDB(playlistId, "live");
                purpleDB.DeleteLiveContentDB(playlistId);
                purpleDB.DeleteCategoryDB(playlistId, "movie");
                purpleDB.DeleteMovieContentDB(playlistId);
                purpleDB.DeleteCategoryDB(playlistId, "series");
                purpleDB.DeleteSeriesContentDB(playlistId);
                break;
            case 1:
                purpleDB.DeleteCategoryDB(playlistId, "live");
                purpleDB.DeleteLiveContentDB(playlistId);
                break;
            case 2:
                purpleDB.DeleteCategoryDB(playlistId, "movie");
                purpleDB.DeleteMovieContentDB(playlistId);
                break;
            case 3:
                purpleDB.DeleteCategoryDB(playlistId, "series");
                purpleDB.DeleteSeriesContentDB(playlistId);
                break;
        }
    }

    /// <summary>
    /// Runs at most once per UTC calendar day for each playlist, since the key holds its id. It
    /// clears the sections whose auto-update setting is 1.
    /// </summary>
    private void CheckForDailyUpdate(string playlistId)
    {
        // An absent key gives "", which never equals a date, so the first check for a playlist
        // counts as a new day.
        string lastDate = PlayerPrefs.GetString(LastUpdateKey + playlistId, "");
        string now = DateTime.UtcNow.ToString("yyyy-MM-dd");

        // The dates are compared for equality only, so any change, including a device clock moved
        // back, counts as a new day.
        if (lastDate != now)
        {
            Debug.Log("New Day Arrived");
            // Each setting equal to 1 deletes only its own section; with only AutoUpdateMovie on,
            // live and series stay cached and movies are fetched again.
            if (SettingManager.AutoUpdateChannel == 1) ClearDatabase(playlistId, 1);
            if (SettingManager.AutoUpdateMovie == 1) ClearDatabase(playlistId, 2);
            if (SettingManager.AutoUpdateSeries == 1) ClearDatabase(playlistId, 3);
            // The date is stored even when no setting is on, so turning one on later takes effect
            // from the next UTC day.
            PlayerPrefs.SetString(LastUpdateKey + playlistId, now);
            PlayerPrefs.Save();
        }
        else
        {
            Debug.Log("Running old Day");
        }
    }

    /// <summary>
    /// Wraps the synchronous LocalDB read in an already completed task, so awaiting it returns at
    /// once without yielding.
    /// </summary>
    Task<List<CategoryDataClass>> GetCategoryDataFromDB(string playlistID, string contentType)
    {
        var tcs = new TaskCompletionSource<List<CategoryDataClass>>();

        List<CategoryDataClass> dataFromDB = purpleDB.GetCategoryDB(playlistID, contentType);

        tcs.SetResult(dataFromDB);

        return tcs.Task;
    }

    /// <summary>
    /// T must match contentType: LiveContentDataClass for "live", MovieContentDataClass for
    /// "movie", SeriesContentDataClass for "series". A mismatch on a non-null list throws
    /// InvalidCastException at the cast, and an unknown type throws ArgumentException; both come
    /// back as a faulted task that rethrows at the await.
    /// </summary>
    Task<List<T>> GetContentDataFromDB<T>(string playlistId, string contentType)
    {
        try
        {
            object contents = contentType switch
            {
                "live"   => (object)purpleDB.GetLiveContentDB(playlistId),
                "movie"  => (object)purpleDB.GetMovieContentDB(playlistId),
                "series" => (object)purpleDB.GetSeriesContentDB(playlistId),
                _ => throw new ArgumentException("Unsupported content type: " + contentType)
            };

            return Task.FromResult((List<T>)contents);
        }
        catch (Exception ex)
        {
            return Task.FromException<List<T>>(ex);
        }
    }

    /// <summary>
    /// Shows the popup for one section and returns a task: true when Start is pressed or the 10
    /// second countdown ends, false when Skip is pressed. Listeners are removed before adding, so
    /// handlers from earlier popups cannot resolve this task, and the IsCompleted checks let only
    /// the first of click or timeout close the popup.
    /// </summary>
    private Task<bool> ShowSkipPopup(string type)
    {
        var tcs = new TaskCompletionSource<bool>();

        popupTypeText.text = type;
        skipPopup.SetActive(true);

        // The panel's first child scales from zero to full size over 0.25 seconds with an
        // overshoot ease.
        skipPopup.transform.GetChild(0).transform.localScale = Vector3.zero;
        skipPopup.transform.GetChild(0).transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        
        // The 10 here is also passed to the countdown below; change both together.
        startButtonText.text = $"{SettingManager.GetLocalized("StartIn")} {10}";

        startIn.onClick.RemoveAllListeners();
        skip.onClick.RemoveAllListeners();

        startIn.onClick.AddListener(() =>
        {
            if (!tcs.Task.IsCompleted)
            {
                CloseSkipPopup();     // Close popup
                tcs.TrySetResult(true); // Start in popup is clicked
            }
        });

        skip.onClick.AddListener(() =>
        {
            if (!tcs.Task.IsCompleted)
            {
                CloseSkipPopup();      // Close popup
                tcs.TrySetResult(false); // Skip is clicked
            }
        });

        StartCoroutine(SkipCountdownCoroutine(10, tcs));

        return tcs.Task;
    }

    /// <summary>
    /// Counts down once per second from seconds to 1, stopping early once a button has resolved the
    /// task. With 10, the text shows 10 down to 1 over about ten seconds, then the popup closes and
    /// resolves true.
    /// </summary>
    private IEnumerator SkipCountdownCoroutine(int seconds, TaskCompletionSource<bool> tcs)
    {
        for (int remaining = seconds; remaining > 0 && !tcs.Task.IsCompleted; remaining--)
        {
            startButtonText.text = $"Start in {remaining}";
            yield return new WaitForSeconds(1f);
        }

        if (!tcs.Task.IsCompleted)
        {
            CloseSkipPopup(); // Close after timeout
            tcs.TrySetResult(true); // Timeout = treat as start
        }
    }

    private void CloseSkipPopup()
    {
        skipPopup.SetActive(false);
    }

    /// <summary>
    /// Wraps a GET in a Task&lt;T&gt; deserialized with Newtonsoft. The error callback faults the
    /// task with the error text as its message, so awaiting callers jump to their catch blocks.
    /// </summary>
    private Task<T> GetApiData<T>(string url) // API Fetch Get Data
    {
        var tcs = new TaskCompletionSource<T>();
        // Logs only the part before '?', so Xstream credentials and the OneStream token in the
        // query are not written to the log.
        Debug.Log(url?.Split('?')[0]);

        SDKTest.SendApiRequest(
            url: url,
            type: SDKTest.RequestType.GET,
            success: response =>
            {
                // The network callback completes the task; a body that does not deserialize fails
                // it as the error path does.
                try
                {
                    T result = JsonConvert.DeserializeObject<T>(response);
                    tcs.SetResult(result);
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            },
            error: error =>
            {
                Debug.LogError(error);
                tcs.SetException(new Exception(error));
            },
            RawResponse: false
        );

        return tcs.Task;
    }

    /// <summary>
    /// Builds the category list shown for one section. Real categories keep their input order, and
    /// only those with at least one matching item stay; All, Recently Added and Favorite are then
    /// inserted at indexes 0, 1 and 2. Example: 3 categories where one has no items give 2 real
    /// entries plus 3 pseudo entries, 5 in all, with All first.
    /// </summary>
    private List<Categorized<TContent>> GetCategorizedContent<TContent>(
        List<CategoryDataClass> categories,
        List<TContent> contents,
        Func<TContent, string> getCategoryId,
        Func<TContent, string> getSortTimestamp,
        Func<TContent, string> getContentId)
    {
        var allCategorized = categories.Select(category => new Categorized<TContent>
        {
            category = category,
            content = contents.Where(c => getCategoryId(c) == category.category_id).ToList()
        }).Where(c => c.content.Count > 0).ToList();

        allCategorized.Insert(0, new Categorized<TContent>
        {
            category = new CategoryDataClass
            {
                category_id = "-1",
                category_name = "All",
                parent_id = 0,
            },
            content = new List<TContent>(contents)
        });

        // Orders descending by the timestamp string and keeps at most 50 items, so a section of 30
        // items lists all 30.
        allCategorized.Insert(1, new Categorized<TContent>
        {
            category = new CategoryDataClass
            {
                category_id = "-2",
                category_name = "Recently Added",
                parent_id = 0,
            },
            content = contents.OrderByDescending(getSortTimestamp).Take(50).ToList()
        });

        // An item is a favorite when its id equals any content_id in FavHisManager's
        // favoriteFromDB; the favorites are scanned once for each item.
        allCategorized.Insert(2, new Categorized<TContent>
        {
            category = new CategoryDataClass
            {
                category_id = "-3",
                category_name = "Favorite",
                parent_id = 0,
            },
            content = contents
            .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => getContentId(c) == f.content_id))
            .ToList()
        });
        return allCategorized;
    }

    /// <summary>
    /// Called by name through Invoke from the Xstream and OneStream paths.
    /// </summary>
    private void ShowData()
    {
        deshBoardManager.SetDataOnDeshBoard();
    }

    #region Data Fatch Playlist Save/Remove/Have?
    /// <summary>
    /// Records a playlist id once; a repeat call leaves the stored list unchanged.
    /// </summary>
    void DataFatched(string playlistId)
    {
        var list = GetDataFatchedPlaylistID();

        if (!list.Contains(playlistId))
        {
            list.Add(playlistId);
            SaveDataFatchedPlaylistID(list);
        }
    }
    public bool IsDataFatched(string playlistId)
    {
        return GetDataFatchedPlaylistID().Contains(playlistId);
    }

    /// <summary>
    /// Unity's JsonUtility cannot serialize a bare list, so the ids are wrapped in an object before
    /// saving under "DataFatchedPlaylist".
    /// </summary>
    static void SaveDataFatchedPlaylistID(List<string> list)
    {
        Wrapper wrapper = new Wrapper { playlistIds = list };
        string json = JsonUtility.ToJson(wrapper);
        PlayerPrefs.SetString("DataFatchedPlaylist", json);
        PlayerPrefs.Save();
    }
    /// <summary>
    /// A missing key yields "{}", which parses to a wrapper; the ?? gives an empty list when the
    /// wrapper or its list is null.
    /// </summary>
    static List<string> GetDataFatchedPlaylistID()
    {
        string json = PlayerPrefs.GetString("DataFatchedPlaylist", "{}");
        Wrapper wrapper = JsonUtility.FromJson<Wrapper>(json);
        return wrapper?.playlistIds ?? new List<string>();
    }

    /// <summary>
    /// Removing an id makes the next fetch of that playlist count as a first fetch again, so the
    /// skip popup returns for missing movies and series.
    /// </summary>
    public void RemoveDataFatchedPlaylistID(string playlistID)
    {
        var list = GetDataFatchedPlaylistID();
        if (list.Contains(playlistID))
        {
            list.Remove(playlistID);
            SaveDataFatchedPlaylistID(list);
        }
    }

    [Serializable]
    private class Wrapper
    {
        public List<string> playlistIds = new List<string>();
    }
    #endregion

    /// <summary>
    /// Newtonsoft envelopes for OneStream endpoints that return their list under a content field.
    /// </summary>
    [Serializable]
    public class CategoryContent
    {
        public List<CategoryDataClass> content;
    }

    [Serializable]
    public class LiveContent
    {
        public List<LiveContentDataClass> content;
    }

    [Serializable]
    public class MovieContent
    {
        public List<MovieContentDataClass> content;
    }

     [Serializable]
    public class SeriesContent
    {
        public List<SeriesContentDataClass> content;
    }

    /// <summary>
    /// Example: action "get_live_streams" gives dns +
    /// "/player_api.php?username=…&amp;password=…&amp;action=get_live_streams"; username and
    /// password are escaped, action is appended as is.
    /// </summary>
    private string XstreamApiUrl(string action)
    {
        // Credentials go in the query string.
        return loadPlaylist.dns + "/player_api.php?username=" + Uri.EscapeDataString(loadPlaylist.username) + "&password=" + Uri.EscapeDataString(loadPlaylist.password) + "&action=" + action;
    }

    /// <summary>
    /// Example: ("content", "vod") gives dns + "/play/b2c/v1/content/vod?token=" + auth_token;
    /// callers add further parameters with &amp;.
    /// </summary>
    private string OneStreamApiUrl(string action, string mediaType)
    {
        return loadPlaylist.dns + "/play/b2c/v1/" + action + "/" + mediaType + "?token=" + loadPlaylist.auth_token;
    }

    /// <summary>
    /// Downloads an M3U file and parses it with ParseM3uData inside the success callback; a parse
    /// exception or request error faults the task. Being static, it depends only on its url
    /// argument.
    /// </summary>
    internal static Task<(List<CategoryDataClass> Categories, List<LiveContentDataClass> Streams)> GetM3UApiData(string url)
    {
        var tcs = new TaskCompletionSource<(List<CategoryDataClass>, List<LiveContentDataClass>)>();

        Debug.Log("ApiCall: " + url?.Split('?')[0]);

        SDKTest.SendApiRequest(
            url: url,
            type: SDKTest.RequestType.GET,
            success: response =>
            {
               try
                {
                    var (categories, streams) = ParseM3uData(response);
                    tcs.SetResult((categories, streams));
                }
                catch (Exception ex)
                {
                    tcs.SetException(ex);
                }
            },
            error: error =>
            {
                Debug.LogError(error);
                tcs.SetException(new Exception(error));
            },
            RawResponse: false
        );

        return tcs.Task;
    }

    /// <summary>
    /// Reads #EXTINF entries into categories and streams. Each #EXTINF line supplies logo, group
    /// and title, and the next line is taken as the link unless it starts with "#". Categories are
    /// created in order of first appearance with ids "1", "2" and so on.
    /// </summary>
    internal static (List<CategoryDataClass> Categories, List<LiveContentDataClass> Streams) ParseM3uData(string res)
    {
        var categories = new List<CategoryDataClass>();
        var streams = new List<LiveContentDataClass>();

        // Splitting on both '\n' and '\r' with empty entries removed handles LF and CRLF files
        // alike, and blank lines never count as the line after #EXTINF.
        var lines = res.Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();

            if (line.StartsWith("#EXTINF"))
            {
                // When an attribute is absent the match fails and Groups[1].Value is empty, so the
                // logo or group becomes an empty string.
                string logoUrl = Regex.Match(line, @"tvg-logo=""([^""]+)""").Groups[1].Value;
                string groupTitle = Regex.Match(line, @"group-title=""([^""]+)""").Groups[1].Value;
                // The title is all the text after the first comma outside the quoted attributes,
                // e.g. "#EXTINF:-1 group-title=\"News, Local\",A, B" yields "A, B".
                Match titleMatch = Regex.Match(line, @"^(?:[^"",]|""[^""]*"")*,(.*)$");
                string title = titleMatch.Success ? titleMatch.Groups[1].Value.Trim() : "";
                // An #EXTINF followed by another tag or by the end of the file gets an empty link.
                string link = (i + 1 < lines.Length && !lines[i + 1].Trim().StartsWith("#")) ? lines[i + 1].Trim() : "";

                // Entries without a title are dropped entirely and create no category.
                if (!string.IsNullOrEmpty(title))
                {
                    // Example: groups News, Sports, News create categories "1" News and "2"
                    // Sports, and the third stream gets category_id "1".
                    if (categories.Where(c => c.category_name == groupTitle).ToList().Count == 0)
                    {
                        var newCategory = new CategoryDataClass
                        {
                            category_id = (categories.Count + 1).ToString(),
                            category_name = groupTitle
                        };
                        categories.Add(newCategory);
                    }

                    // num is the 1-based position among kept streams, and stream_id holds the
                    // link, which the Favorite match uses as the id.
                    streams.Add(new LiveContentDataClass
                    {
                        num = streams.Count + 1,
                        name = title,
                        stream_id = link,
                        stream_icon = logoUrl,
                        stream_type = groupTitle,
                        category_id = categories.Find(c => c.category_name == groupTitle).category_id
                    });
                }
            }
        }

        return (categories, streams);
    }
}
