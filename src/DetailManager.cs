using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using EnhancedUI.EnhancedScroller;
using LibVLCSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// DetailManager
/// Core UI/logic manager for a “detail” screen shown when browsing content
/// (Live TV / Movies / Series / Catch-Up). It coordinates UI visibility,
/// category and content switching, player triggering (embedded & fullscreen),
/// EPG/catch-up navigation, and back-navigation behavior.
///
/// High level:
///  - Singleton access via DetailManager.Instance (set in Awake).
///  - Keeps mode flags (isLive/isMovies/isSeries/isCatchup) which drive
///    which UI/data paths are shown and how actions are interpreted.
///  - Caches the currently-open content (e.g. openLiveContent, openMovieContent)
///    so the player can play the correct stream when the detail view triggers it.
///  - Handles navigation between categories and the inner content list, updating
///    visible lists and highlighting the selection.
///  - Applies parental control / password checks before auto-selecting the first
///    content item for a locked category.
///  - Shows/hides player controls (mute, fullscreen, fav) and wires them to the
///    appropriate player (embedded VLCPlayerExample or a fullscreen player).
///  - Asynchronously fetches EPG/metadata via SDKTest and populates UI (program titles/times).
///  - Timers to update EPG progress bars and trigger program switches at end-of-program.
///  - Provides a "jump" scrolling helper to focus a particular content entry.
///  - Back navigation handles multiple contexts (player fullscreen → detail view → screen manager)
///    and supports Android TV remote specifics.
///  - Provides favorite, mute, and playback interactions that affect UI and player state.
///  - Also contains search filtering logic for the currently visible category list.
///
/// Important runtime data/caches:
///  - dataFetch: the global data store with categorized content lists.
///  - openCategoryOnDetail, openLiveContent, openMovieContent, openSeriesContent, openCatchUpContent
///  - openCategoryOnFS: set when a fullscreen player opens so the correct category scroller is restored after exit.
///  - livePlayerVolume: cached mute state restored when leaving fullscreen.
///  - a list of seasons and a pool of pre-created season buttons to avoid allocations.
/// </summary>
public class DetailManager : MonoBehaviour
{
    public static DetailManager Instance { get; private set; }

    // Total areas covered: UI visibility, category and content navigation, parental checks,
    // player triggering (embedded + fullscreen), EPG/catch-up UI, favorites and back/exit flow.
    // It is the central controller for the detail screen and the user flows that open/play content.

    #region Fields

    // The central data store for all content (populated elsewhere)
    private DataFetchManager dataFetch;

    // Global screen manager used for toggling screens and handling popups
    private ScreenManager screenManager;

    // Profile manager holds the currently selected playlist/profile
    private ProfileManager profileManager;

    // State flags to determine the current content type being shown
    [HideInInspector] public bool isLive, isMovies, isSeries, isCatchup;

    // Stores name of current openCategory on detail screen (survives lists refresh)
    public string openCategoryOnDetail;

    // Cached current open content avoid re-assignment when re-selecting the same item
    public LiveContentDataClass openLiveContent;
    public MovieContentDataClass openMovieContent { get; private set; }
    public SeriesContentDataClass openSeriesContent { get; private set; }
    public LiveContentDataClass openCatchUpContent { get; private set; }

    // Season list and pooled UI buttons 
    private readonly List<AllSeasons> allSeasonsList = new List<AllSeasons>();
    private readonly List<Button> createdSeasonBtnPool = new List<Button>();

    [SerializeField] private GameObject detailObj;
    [SerializeField] private CanvasGroup detailCanvasGroup;

    #endregion

    #region Header Top

    [Header("Top")] [SerializeField] private GameObject backButtonOnDetailManager;
    [SerializeField] private Image headerObjectLogo;
    [SerializeField] private TMP_Text headerText;
    [SerializeField] private GameObject switchBtnObj, logoutBtnObj;

    #endregion

    #region All Available Category

    [Space(20)]
    [Header("Content Scroll")]
    [SerializeField] private TMP_Text allCategoryButton;
    [SerializeField] private TMP_InputField searchInput;
    public DetailContentBtnController contentBtnScroll;
    [SerializeField] private TMP_Text emptyError;

    [Space(20)]
    [Header("All Category Panel")]
    public GameObject allCategoryPanel;
    [SerializeField] private CategoryBtnController categoryScroll;

    #endregion

    #region Content Locked

    [Space(20)]
    [Header("Locked")] [SerializeField] private GameObject lockedObject;
    [SerializeField] private TMP_Text lockMsg1;
    [SerializeField] private TMP_Text lockMsg2;

    #endregion

    #region Live Tv

    [Space(20)]
    [Header("Live Detail")]
    [SerializeField] private GameObject liveDetailObject;
    [SerializeField] private Sprite liveSH;
    [SerializeField] private Texture splash;
    [SerializeField] private Image chImage;
    [SerializeField] private TMP_Text chNumber, chName, chProName, chRemainingTime;

    [SerializeField] private GameObject unMuteImageLive;
    [SerializeField] private GameObject unFavImageLive;
    [SerializeField] private VLCPlayerExample livePlayer; // Your existing Windows/Android setup, not using vlc for iOS because this plugin only has release build.
    [SerializeField] private VLCPlayer livePlayer_iOS; // for ios
    [SerializeField] private CustomVLCPlayerController livePlayer_iOS_Controller; // Custom vlc player controller UI for external player

    [SerializeField] private GameObject epgDetailObj;
    [SerializeField] private TMP_Text nowProName, nowProDuration;
    [SerializeField] private Slider nowProSeek;
    [SerializeField] private TMP_Text nowProPlot;
    [SerializeField] private TMP_Text nextProName, nextProDuration;

    [SerializeField] private GameObject noEpgFoundObj;

    [HideInInspector] public bool livePlayerVolume = true;

    public FSLiveTvPlayer fsLiveTvPlayer; // Full Screen Player component

    #endregion

    #region Movies

    [Space(20)]
    [Header("Movie Detail")]
    [SerializeField] private GameObject movieDetailObject;
    [SerializeField] private TMP_Text movieName;
    [SerializeField] private Image movieRateingImage;
    [SerializeField] private TMP_Text movieRateingText;
    [SerializeField] private TMP_Text movieType;
    [SerializeField] private TMP_Text movieDuration;
    [SerializeField] private TMP_Text moviePlot;
    [SerializeField] private Image movieImage;
    [SerializeField] private Image movieBackDropImage;

    [SerializeField] private GameObject unFavImageMovie;

    private MovieInfoDataClass movieInfo;
    public FSMoviePlayer fsMoviePlayer; // Full Screen Player component

    #endregion

    #region Series

    [Space(20)]
    [Header("Series Detail")]
    [SerializeField] private GameObject seriesDetailObject;
    [SerializeField] private TMP_Text seriesName;
    [SerializeField] private Image seriesRateingImage;
    [SerializeField] private TMP_Text seriesRateingText;

    [SerializeField] private GameObject unFavImageSeries;
    [SerializeField] private TMP_Text seriesType;
    [SerializeField] private TMP_Text seasonCount;
    [SerializeField] private TMP_Text seriesPlot;
    [SerializeField] private Image seriesImage;
    [SerializeField] private Image seriesBackDropImage;

    private RootData seriesInfo;
    [SerializeField] private GameObject playSeriesTrailer;

    // Season Layout & Scrollers
    [Header("Season Button & Episode")]
    [SerializeField] private CanvasGroup seasonsCanvasGroup;
    [SerializeField] private RectTransform seasonBtnRect;
    [SerializeField] private GameObject seasonBtnPrefab;
    [SerializeField] private EpisodeBtnController episodeBtnController;
    [SerializeField] private GameObject noSeriesDataFound;

    public FSSeriesPlayer fsSeriesPlayer; // Full Screen Player component

    #endregion

    #region Catch Up

    [Space(20)]
    [Header("Catchup Detail")]
    [SerializeField] private GameObject catchUpDetailObject;
    [SerializeField] private CatchUpDateBtnController catchUpDateScroll;
    [SerializeField] private CatchUpDetailBtnController catchUpDetailScroll;

    private List<EpgGroup> groupedEpg;
    [HideInInspector] public int selectedDate;

    #endregion
    
    #region Web Player For Non Playable Stream To Vlc Player

    [Space(20)]
    [Header("Web-Player")]
    [SerializeField] private RectTransform webPlayerTransform;
    [SerializeField] private WebPlayer webPlayerPrefab;
    private WebPlayer currentWebPlayer;
    
    #endregion

    #region Catchecce to prevent backend hit repeted as content was already open.

    private LiveContentDataClass previousLive = null;
    bool startTimer = false;
    private DateTime startTime; // UTC based start time
    private DateTime stopTime; // UTC based end time
    private MovieContentDataClass previousMovie = null;
    private SeriesContentDataClass previousSeries = null;
    private LiveContentDataClass previousCatchUp = null;

    private bool wasPlayingBeforePause; // Tracks if the player was playing before pause.

    #endregion

    #region Unity

    /// <summary>
    /// Awake to initialize.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Get other Manager References
        dataFetch = DataFetchManager.Instance;
        screenManager = ScreenManager.Instance;
        profileManager = ProfileManager.Instance;

        // For search input field
        searchInput.onValueChanged.AddListener(OnSearchTextChanged);
        // Listening to both value changes and end-of-edit means the list also updates when input
        // ends without a typed change, such as when a TV keyboard is dismissed.
        searchInput.onEndEdit.AddListener(OnSearchTextChanged);
    }

    /// <summary>
    /// Handles Android TV back key input (for example, when using a remote).
    /// </summary>
    void Update()
    {
        // Backcall from tv remote
        if (SDKTest.IsAndroidTV() && Input.GetKeyDown(KeyCode.Escape)) CheckBackCall();
    }

    /// <summary>
    /// Shows or hides login/logout buttons based on whether a user is logged in.
    /// </summary>
    public void SetLogoutButtonInDetail(bool showLogout)
    {
        switchBtnObj.SetActive(!showLogout);
        logoutBtnObj.SetActive(showLogout);
        if (screenManager.isReBrand)
            headerObjectLogo.sprite = screenManager.reBrandAppLogo;
    }

    /// <summary>
    /// Small helper to show a short toast message.
    /// </summary>
    private void DetailToast(string message)
    {
        ToastMessage.ShowToast(message, 2f);
    }

    /// <summary>
    /// Called every fixed update.
    /// Handles switching to the next EPG when the current one ends.
    /// </summary>
    private void FixedUpdate()
    {
        // EPG Time Calculation For Switch To Next
        UpdateEpgTime();
    }

    #endregion
    
    #region All Available Category

    /// <summary>
    /// Opens the all-category panel with animation.
    /// </summary>
    public void Button_OpenAllCategoryPanel()
    {
        #region Live

        // Reload Data
        if (isLive && dataFetch.categorizedLive[2]?.category?.category_id == "-3")
        {
            // The category at index 2 with id "-3" is rebuilt from the favorites store on each
            // open, so favorites toggled elsewhere show up in its list and count.
            dataFetch.categorizedLive[2].content = dataFetch.liveContents
                .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "livetv" && c.stream_id == f.content_id))
                .ToList();
            CreateCategory<LiveContentDataClass>(dataFetch.categorizedLive);
        }

        #endregion

        else

            #region Movies

            // Reload
            if (isMovies && dataFetch.categorizedMovie[2]?.category?.category_id == "-3")
            {
                dataFetch.categorizedMovie[2].content = dataFetch.movieContents
                    .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "movie" && c.stream_id == f.content_id))
                    .ToList();
                CreateCategory<MovieContentDataClass>(dataFetch.categorizedMovie);
            }

            #endregion

            else
                #region Series

                if (isSeries && dataFetch.categorizedSeries[2]?.category?.category_id == "-3")
            {
                dataFetch.categorizedSeries[2].content = dataFetch.seriesContents
                    .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "series" && c.series_id == f.content_id))
                    .ToList();
                CreateCategory<SeriesContentDataClass>(dataFetch.categorizedSeries);
            }

            #endregion

            else

                #region Catch Up

                if (isCatchup && dataFetch.categorizedCatchUp[2]?.category?.category_id == "-3")
                {
                    // Catch-up keeps only favorite channels with tv_archive == 1, and matches them
                    // against "livetv" favorites rather than a separate type.
                    dataFetch.categorizedCatchUp[2].content = dataFetch.liveContents
                        .Where(c => c.tv_archive == 1 && FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "livetv" && c.stream_id == f.content_id))
                        .ToList();
                    CreateCategory<LiveContentDataClass>(dataFetch.categorizedCatchUp);
                }

        #endregion

        // The detail view is made non-interactive while the panel is open. SetContentBtnScroll and
        // the TV back handler restore it.
        detailCanvasGroup.interactable = false;
        allCategoryPanel.SetActive(true);
        // The panel's second child grows from zero to full size with an overshoot ease.
        allCategoryPanel.transform.GetChild(1).transform.localScale = Vector3.zero;
        allCategoryPanel.transform.GetChild(1).transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        categoryScroll.scroller.RefreshActiveCellViews();
    }

    /// <summary>
    /// Moves selection to the previous or next category and loads its content.
    /// </summary>
    public void Button_Next_Previous_Category(bool isNext)
    {
        // Clear the search input field
        searchInput.text = "";

        if (isLive && dataFetch.categorizedLive.Count > 0) Navigate_Live(isNext);
        else if (isMovies && dataFetch.categorizedMovie.Count > 0) Navigate_Movie(isNext);
        else if (isSeries && dataFetch.categorizedSeries.Count > 0) Navigate_Series(isNext);
        else if (isCatchup && dataFetch.categorizedCatchUp.Count > 0) Navidate_Catchup(isNext);
    }

    /// <summary>
    /// Changes the selected category for live TV.
    /// </summary>
    private void Navigate_Live(bool isNext)
    {
        Categorized<LiveContentDataClass> categorizedLive = new();

        // Reload Favorite
        if (dataFetch.categorizedLive[2]?.category?.category_id == "-3")
        {
            dataFetch.categorizedLive[2].content = dataFetch.liveContents
                .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "livetv" && c.stream_id == f.content_id))
                .ToList();
        }

        int index = dataFetch.categorizedLive.FindIndex(c => c.category.category_id == openCategoryOnDetail);
        // Wraps in both directions. With 5 categories, next from index 4 gives 0 and previous from
        // index 0 gives (0 - 1 + 5) % 5 = 4. If the open category is not in the list, FindIndex
        // returns -1, so next lands on 0 and previous on 3.
        int newIndex = isNext ? (index + 1) % dataFetch.categorizedLive.Count : (index - 1 + dataFetch.categorizedLive.Count) % dataFetch.categorizedLive.Count;

        categorizedLive = dataFetch.categorizedLive[newIndex];

        #region Parental Control

        // The whole category is checked first. Nothing changes, including the open category, until
        // the password is accepted.
        if (SettingManager.Instance.IsCategoryLocked(categorizedLive.category.category_id))
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() =>
            {
                void DoJump()
                {
                    openCategoryOnDetail = categorizedLive.category.category_id;
                    allCategoryButton.text = categorizedLive.category.category_name;
                    contentBtnScroll.liveCategoryContent = categorizedLive.content;
                    contentBtnScroll.scroller.ReloadData();
                    if (contentBtnScroll.liveCategoryContent.Count > 0)
                    {
                        OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                }
                DoJump();
            });
            return;
        }

        #endregion

        openCategoryOnDetail = categorizedLive.category.category_id;
        allCategoryButton.text = categorizedLive.category.category_name;
        contentBtnScroll.liveCategoryContent = categorizedLive.content;
        contentBtnScroll.scroller.ReloadData();
        if (contentBtnScroll.liveCategoryContent.Count > 0)
        {
            #region Parental Control

            // A category lock can be keyed by the item's own category_id, or by its first entry in
            // categories when category_id is empty. An empty id is what goes to IsCategoryLocked
            // when neither exists.
            string currentCatId = string.Empty;
            if (!string.IsNullOrEmpty(contentBtnScroll.liveCategoryContent[0].category_id))
            {
                currentCatId = contentBtnScroll.liveCategoryContent[0].category_id;
            }
            else if (contentBtnScroll.liveCategoryContent[0].categories.Count > 0)
            {
                currentCatId = contentBtnScroll.liveCategoryContent[0].categories[0].ToString();
            }
            if (SettingManager.Instance.IsCategoryLocked(currentCatId))
            {
                SettingManager.Instance.OpenParentalPasswordPopup(() =>
                {
                    void DoJump()
                    {
                        OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                });
                return;
            }

            #endregion

            OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
            contentBtnScroll.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// Changes the selected category for movies.
    /// </summary>
    private void Navigate_Movie(bool isNext)
    {
        Categorized<MovieContentDataClass> categorizedMovie = new();

        // Reload Favorite
        if (dataFetch.categorizedMovie[2]?.category?.category_id == "-3")
        {
            dataFetch.categorizedMovie[2].content = dataFetch.movieContents
                .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "movie" && c.stream_id == f.content_id))
                .ToList();
        }

        int index = dataFetch.categorizedMovie.FindIndex(c => c.category.category_id == openCategoryOnDetail);
        int newIndex = isNext ? (index + 1) % dataFetch.categorizedMovie.Count : (index - 1 + dataFetch.categorizedMovie.Count) % dataFetch.categorizedMovie.Count;

        categorizedMovie = dataFetch.categorizedMovie[newIndex];

        #region Parental Control

        if (SettingManager.Instance.IsCategoryLocked(categorizedMovie.category.category_id))
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() =>
            {
                void DoJump()
                {
                    openCategoryOnDetail = categorizedMovie.category.category_id;
                    allCategoryButton.text = categorizedMovie.category.category_name;
                    contentBtnScroll.movieCategoryContent = categorizedMovie.content;
                    contentBtnScroll.scroller.ReloadData();
                    if (contentBtnScroll.movieCategoryContent.Count > 0)
                    {
                        OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                }
                DoJump();
            });
            return;
        }

        #endregion

        openCategoryOnDetail = categorizedMovie.category.category_id;
        allCategoryButton.text = categorizedMovie.category.category_name;
        contentBtnScroll.movieCategoryContent = categorizedMovie.content;
        contentBtnScroll.scroller.ReloadData();
        if (contentBtnScroll.movieCategoryContent.Count > 0)
        {
            #region Parental Control

            string currentCatId = string.Empty;
            if (!string.IsNullOrEmpty(contentBtnScroll.movieCategoryContent[0].category_id))
            {
                currentCatId = contentBtnScroll.movieCategoryContent[0].category_id;
            }
            else if (contentBtnScroll.movieCategoryContent[0].categories.Count > 0)
            {
                currentCatId = contentBtnScroll.movieCategoryContent[0].categories[0].ToString();
            }
            if (SettingManager.Instance.IsCategoryLocked(currentCatId))
            {
                SettingManager.Instance.OpenParentalPasswordPopup(() =>
                {
                    void DoJump()
                    {
                        OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                });
                return;
            }

            #endregion

            OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
            contentBtnScroll.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// Changes the selected category for series.
    /// </summary>
    private void Navigate_Series(bool isNext)
    {
        Categorized<SeriesContentDataClass> categorizedSeries = new();

        // Reload Favorite
        if (dataFetch.categorizedSeries[2]?.category?.category_id == "-3")
        {
            dataFetch.categorizedSeries[2].content = dataFetch.seriesContents
                .Where(c => FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "series" && c.series_id == f.content_id))
                .ToList();
        }

        int index = dataFetch.categorizedSeries.FindIndex(c => c.category.category_id == openCategoryOnDetail);
        int newIndex = isNext ? (index + 1) % dataFetch.categorizedSeries.Count : (index - 1 + dataFetch.categorizedSeries.Count) % dataFetch.categorizedSeries.Count;

        categorizedSeries = dataFetch.categorizedSeries[newIndex];

        #region Parental Control

        if (SettingManager.Instance.IsCategoryLocked(categorizedSeries.category.category_id))
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() =>
            {
                void DoJump()
                {
                    openCategoryOnDetail = categorizedSeries.category.category_id;
                    allCategoryButton.text = categorizedSeries.category.category_name;
                    contentBtnScroll.seriesCategoryContent = categorizedSeries.content;
                    contentBtnScroll.scroller.ReloadData();
                    if (contentBtnScroll.seriesCategoryContent.Count > 0)
                    {
                        OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                }
                DoJump();
            });
            return;
        }

        #endregion

        openCategoryOnDetail = categorizedSeries.category.category_id;
        allCategoryButton.text = categorizedSeries.category.category_name;
        contentBtnScroll.seriesCategoryContent = categorizedSeries.content;
        contentBtnScroll.scroller.ReloadData();
        if (contentBtnScroll.seriesCategoryContent.Count > 0)
        {
            #region Parental Control

            string currentCatId = string.Empty;
            if (!string.IsNullOrEmpty(contentBtnScroll.seriesCategoryContent[0].category_id))
            {
                currentCatId = contentBtnScroll.seriesCategoryContent[0].category_id;
            }
            else if (contentBtnScroll.seriesCategoryContent[0].categories.Count > 0)
            {
                currentCatId = contentBtnScroll.seriesCategoryContent[0].categories[0].ToString();
            }
            if (SettingManager.Instance.IsCategoryLocked(currentCatId))
            {
                SettingManager.Instance.OpenParentalPasswordPopup(() =>
                {
                    void DoJump()
                    {
                        OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                });
                return;
            }

            #endregion

            OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
            contentBtnScroll.scroller.RefreshActiveCellViews();
        }
    }

    /// <summary>
    /// Changes the selected category for catch-up.
    /// </summary>
    private void Navidate_Catchup(bool isNext)
    {
        Categorized<LiveContentDataClass> categorizedCatchup = new();

        // Reload Favorite
        if (dataFetch.categorizedCatchUp[2]?.category?.category_id == "-3")
        {
            dataFetch.categorizedCatchUp[2].content = dataFetch.liveContents
                .Where(c => c.tv_archive == 1 && FavHisManager.Instance.favoriteFromDB.Any(f => f.content_type == "livetv" && c.stream_id == f.content_id))
                .ToList();
        }

        int index = dataFetch.categorizedCatchUp.FindIndex(c => c.category.category_id == openCategoryOnDetail);
        int newIndex = isNext ? (index + 1) % dataFetch.categorizedCatchUp.Count : (index - 1 + dataFetch.categorizedCatchUp.Count) % dataFetch.categorizedCatchUp.Count;

        categorizedCatchup = dataFetch.categorizedCatchUp[newIndex];

        #region Parental Control

        if (SettingManager.Instance.IsCategoryLocked(categorizedCatchup.category.category_id))
        {
            SettingManager.Instance.OpenParentalPasswordPopup(() =>
            {
                void DoJump()
                {
                    openCategoryOnDetail = categorizedCatchup.category.category_id;
                    allCategoryButton.text = categorizedCatchup.category.category_name;
                    contentBtnScroll.catchUpCategoryContent = categorizedCatchup.content;
                    contentBtnScroll.scroller.ReloadData();
                    if (contentBtnScroll.catchUpCategoryContent.Count > 0)
                    {
                        OnCatchUpButtonClick(contentBtnScroll.catchUpCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                }
                DoJump();
            });
            return;
        }

        #endregion

        openCategoryOnDetail = categorizedCatchup.category.category_id;
        allCategoryButton.text = categorizedCatchup.category.category_name;
        contentBtnScroll.catchUpCategoryContent = categorizedCatchup.content;
        contentBtnScroll.scroller.ReloadData();
        if (contentBtnScroll.catchUpCategoryContent.Count > 0)
        {
            #region Parental Control

            string currentCatId = string.Empty;
            if (!string.IsNullOrEmpty(contentBtnScroll.catchUpCategoryContent[0].category_id))
            {
                currentCatId = contentBtnScroll.catchUpCategoryContent[0].category_id;
            }
            else if (contentBtnScroll.catchUpCategoryContent[0].categories.Count > 0)
            {
                currentCatId = contentBtnScroll.catchUpCategoryContent[0].categories[0].ToString();
            }
            if (SettingManager.Instance.IsCategoryLocked(currentCatId))
            {
                SettingManager.Instance.OpenParentalPasswordPopup(() =>
                {
                    void DoJump()
                    {
                        OnCatchUpButtonClick(contentBtnScroll.catchUpCategoryContent[0]);
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                });
                return;
            }

            #endregion

            OnCatchUpButtonClick(contentBtnScroll.catchUpCategoryContent[0]);
            contentBtnScroll.scroller.RefreshActiveCellViews();
        }
    }

    #endregion

    #region Content Scroll

    /// <summary>
    /// Shows the list for the selected category and resets the search box.
    /// </summary>
    public void SetContentBtnScroll(string catId)
    {
        // Stores current selected category id
        openCategoryOnDetail = catId;

        // Clear the search input field
        searchInput.text = "";

        if (isLive)
        {
            var selectedCategory = dataFetch.categorizedLive.FirstOrDefault(c => c.category.category_id == openCategoryOnDetail);
            allCategoryButton.text = selectedCategory.category.category_name;
            contentBtnScroll.liveCategoryContent = selectedCategory.content;
            searchInput.placeholder.GetComponent<TMP_Text>().text = SettingManager.GetLocalized("Search_Channels");
        }
        else if (isMovies)
        {
            var selectedCategory = dataFetch.categorizedMovie.FirstOrDefault(c => c.category.category_id == openCategoryOnDetail);
            allCategoryButton.text = selectedCategory.category.category_name;
            contentBtnScroll.movieCategoryContent = selectedCategory.content;
            searchInput.placeholder.GetComponent<TMP_Text>().text = SettingManager.GetLocalized("Search_Movies");
        }
        else if (isSeries)
        {
            var selectedCategory = dataFetch.categorizedSeries.FirstOrDefault(c => c.category.category_id == openCategoryOnDetail);
            allCategoryButton.text = selectedCategory.category.category_name;
            contentBtnScroll.seriesCategoryContent = selectedCategory.content;
            searchInput.placeholder.GetComponent<TMP_Text>().text = SettingManager.GetLocalized("Search_Series");
        }
        else if (isCatchup)
        {
            var selectedCategory = dataFetch.categorizedCatchUp.FirstOrDefault(c => c.category.category_id == openCategoryOnDetail);
            allCategoryButton.text = selectedCategory.category.category_name;
            contentBtnScroll.catchUpCategoryContent = selectedCategory.content;
            searchInput.placeholder.GetComponent<TMP_Text>().text = SettingManager.GetLocalized("Search_Channels");
        }

        detailCanvasGroup.interactable = true;
        contentBtnScroll.scroller.ReloadData();
        contentBtnScroll.scroller.RefreshActiveCellViews();
        allCategoryPanel.SetActive(false);
    }

    /// <summary>
    /// Copies the current category list into the category scroller.
    /// </summary>
    private void CreateCategory<T>(List<Categorized<T>> categorizedList)
    {
        // Extract category data from Categorized (only CategoryDataClass)
        List<CategoryDataClass> categoryList = new();
        for (int i = 0; i < categorizedList.Count; i++)
        {
            CategoryDataClass categorizedData = categorizedList[i].category;
            // This writes the count onto the shared category object, not a copy, so the value
            // stays on the category stored in dataFetch.
            categorizedData.contentCount = categorizedList[i].content.Count;
            categoryList.Add(categorizedData);
        }
        
        categoryScroll.allCategory = categoryList;
        categoryScroll.scroller.ReloadData();
    }

    #endregion

    #region End Call

    /// <summary>
    /// Reloads content for the new category and starts it (used by category scroller).
    /// </summary>
    public void AfterChangeCategoryFromAllCategoryPanel()
    {
        if (isLive)
        {
            Debug.Log("Live Category Changed");

            emptyError.text = contentBtnScroll.liveCategoryContent.Count > 0 ? "" : "No favorite channels found";
            if (contentBtnScroll.liveCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.liveCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.liveCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.liveCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.liveCategoryContent[0].categories[0].ToString();
                }
                // The password is asked only when the first item's category differs from the open
                // category. Opening the locked category itself is assumed to have been handled by
                // the caller.
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    SettingManager.Instance.OpenParentalPasswordPopup(() =>
                    {
                        void DoJump()
                        {
                            OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
                            contentBtnScroll.scroller.RefreshActiveCellViews();
                        }
                        DoJump();
                    });
                    return;
                }

                #endregion

                OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
            }
        }
        else if (isMovies)
        {
            Debug.Log("Movie Category Changed");

            emptyError.text = contentBtnScroll.movieCategoryContent.Count > 0 ? "" : "No favorite movies found";
            if (contentBtnScroll.movieCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.movieCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.movieCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.movieCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.movieCategoryContent[0].categories[0].ToString();
                }
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    SettingManager.Instance.OpenParentalPasswordPopup(() =>
                    {
                        void DoJump()
                        {
                            OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
                            contentBtnScroll.scroller.RefreshActiveCellViews();
                        }
                        DoJump();
                    });
                    return;
                }

                #endregion

                OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
            }
        }
        else if (isSeries)
        {
            Debug.Log("Series Category Changed");

            emptyError.text = contentBtnScroll.seriesCategoryContent.Count > 0 ? "" : "No favorite series found";
            if (contentBtnScroll.seriesCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.seriesCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.seriesCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.seriesCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.seriesCategoryContent[0].categories[0].ToString();
                }
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    SettingManager.Instance.OpenParentalPasswordPopup(() =>
                    {
                        void DoJump()
                        {
                            OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
                            contentBtnScroll.scroller.RefreshActiveCellViews();
                        }
                        DoJump();
                    });
                    return;
                }

                #endregion

                OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
            }
        }
        else if (isCatchup)
        {
            Debug.Log("CatchUp Category Changed");

            emptyError.text = contentBtnScroll.catchUpCategoryContent.Count > 0 ? "" : "No favorite catchup found";
            if (contentBtnScroll.catchUpCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.catchUpCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.catchUpCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.catchUpCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.catchUpCategoryContent[0].categories[0].ToString();
                }
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    SettingManager.Instance.OpenParentalPasswordPopup(() =>
                    {
                        void DoJump()
                        {
                            OnCatchUpButtonClick(contentBtnScroll.catchUpCategoryContent[0]);
                            contentBtnScroll.scroller.RefreshActiveCellViews();
                        }
                        DoJump();
                    });
                    return;
                }

                #endregion

                OnCatchUpButtonClick(contentBtnScroll.catchUpCategoryContent[0]);
            }
        }
        contentBtnScroll.scroller.RefreshActiveCellViews();
    }

    /// <summary>
    /// Selecting the first item after a parent-control check inside a category.
    /// </summary>
    public void AfterSetParentalCategoryFromSetting()
    {
        if (isLive)
        {
            Debug.Log("After Set Parental LiveCategory From Setting");
            if (contentBtnScroll.liveCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.liveCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.liveCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.liveCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.liveCategoryContent[0].categories[0].ToString();
                }
                // When the first item is locked, the view shows the lock panel without opening a
                // password prompt.
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    void DoJump()
                    {
                        OnLiveMediaButtonClickForParental();
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                    return;
                }

                #endregion

                OnLiveMediaButtonClick(contentBtnScroll.liveCategoryContent[0]);
            }
        }
        else if (isMovies)
        {
            Debug.Log("After Set Parental MovieCategory From Setting");
            if (contentBtnScroll.movieCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.movieCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.movieCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.movieCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.movieCategoryContent[0].categories[0].ToString();
                }
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    void DoJump()
                    {
                        OnMovieButtonClickForParental();
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                    return;
                }

                #endregion

                OnMovieButtonClick(contentBtnScroll.movieCategoryContent[0]);
            }
        }
        else if (isSeries)
        {
            Debug.Log("After Set Parental SeriesCategory From Setting");
            if (contentBtnScroll.seriesCategoryContent.Count > 0)
            {
                #region Parental Control

                string currentCatId = string.Empty;
                if (!string.IsNullOrEmpty(contentBtnScroll.seriesCategoryContent[0].category_id))
                {
                    currentCatId = contentBtnScroll.seriesCategoryContent[0].category_id;
                }
                else if (contentBtnScroll.seriesCategoryContent[0].categories.Count > 0)
                {
                    currentCatId = contentBtnScroll.seriesCategoryContent[0].categories[0].ToString();
                }
                if (SettingManager.Instance.IsCategoryLocked(currentCatId) && openCategoryOnDetail != currentCatId)
                {
                    void DoJump()
                    {
                        OnSeriesButtonClickForParental();
                        contentBtnScroll.scroller.RefreshActiveCellViews();
                    }
                    DoJump();
                    return;
                }

                #endregion

                OnSeriesButtonClick(contentBtnScroll.seriesCategoryContent[0]);
            }
        }

        contentBtnScroll.scroller.RefreshActiveCellViews();
    }

    #endregion

    #region Scroller Jump

    /// <summary>
    /// Moves the scroller so the given item is visible (without animation).
    /// </summary>
    public void ScrollJump(string id)
    {
        // FindIndex gives -1 when the id is not in the current list, and that value goes to the
        // scroller unchanged.
        int index = 0;
        // Find the index of the item with the matching stream_id
        if (isLive)
            index = contentBtnScroll.liveCategoryContent.FindIndex(c => c.stream_id == id);
        else if (isMovies)
            index = contentBtnScroll.movieCategoryContent.FindIndex(c => c.stream_id == id);
        else if (isSeries)
            index = contentBtnScroll.seriesCategoryContent.FindIndex(c => c.series_id == id);
        else if (isCatchup)
            index = contentBtnScroll.catchUpCategoryContent.FindIndex(c => c.stream_id == id);

        // Jump to the correct index immediately (no animation)
        contentBtnScroll.scroller.JumpToDataIndex(
            index,
            1f,
            1f,
            false,
            EnhancedScroller.TweenType.immediate, // No smooth transition
            2f,
            null,
            EnhancedScroller.LoopJumpDirectionEnum.Closest,
            false
        );
        Debug.Log($"ScrollJump → Jumped to index {index} (ID: {id})");
    }

    #endregion
    
    #region Search input

    /// <summary>
    /// Filters the current category list when the user types in the search box.
    /// </summary>
    private void OnSearchTextChanged(string text)
    {
        emptyError.text = "";

        string query = text.Trim().ToLower();

        // An empty or whitespace-only query reloads the full category. That call also clears the
        // search text again.
        if (string.IsNullOrEmpty(query))
        {
            Debug.Log("Search Empty");

            // Restore original list if search is empty or input is cleared
            SetContentBtnScroll(openCategoryOnDetail);
            return;
        }

        if (isLive)
        {
            var categorized = dataFetch.categorizedLive.Find(c => c.category.category_id == openCategoryOnDetail);
            var filtered = FilterContent(categorized.content, query, item => item.name);
            // A new list is assigned, so the filtered view never shares a list object with the
            // stored category content.
            contentBtnScroll.liveCategoryContent = new List<LiveContentDataClass>(filtered);
            emptyError.text = filtered.Count == 0 ? SettingManager.GetLocalized("No_LiveTV_Found") : "";
            contentBtnScroll.scroller.ReloadData();
        }
        else if (isMovies)
        {
            var categorized = dataFetch.categorizedMovie.Find(c => c.category.category_id == openCategoryOnDetail);
            var filtered = FilterContent(categorized.content, query, item => item.name);
            contentBtnScroll.movieCategoryContent = new List<MovieContentDataClass>(filtered);
            emptyError.text = filtered.Count == 0 ? SettingManager.GetLocalized("No_Movies_Found") : "";
            contentBtnScroll.scroller.ReloadData();
        }
        else if (isSeries)
        {
            var categorized = dataFetch.categorizedSeries.Find(c => c.category.category_id == openCategoryOnDetail);
            var filtered = FilterContent(categorized.content, query, item => item.name);
            contentBtnScroll.seriesCategoryContent = new List<SeriesContentDataClass>(filtered);
            emptyError.text = filtered.Count == 0 ? SettingManager.GetLocalized("No_Series_Found") : "";
            contentBtnScroll.scroller.ReloadData();
        }
        else if (isCatchup)
        {
            var categorized = dataFetch.categorizedCatchUp.Find(c => c.category.category_id == openCategoryOnDetail);
            var filtered = FilterContent(categorized.content, query, item => item.name);
            contentBtnScroll.catchUpCategoryContent = new List<LiveContentDataClass>(filtered);
            emptyError.text = filtered.Count == 0 ? SettingManager.GetLocalized("No_CatchUp_Found") : "";
            contentBtnScroll.scroller.ReloadData();
        }
    }

    /// <summary>
    /// Returns only the items whose name contains the search text.
    /// </summary>
    private List<T> FilterContent<T>(List<T> contentList, string query, System.Func<T, string> nameSelector)
    {
        return contentList
            .Where(item =>
            {
                var name = nameSelector(item);
                // Items with a null or empty name never match. Matching is a case-insensitive
                // substring test, so "new" matches "News 24".
                return !string.IsNullOrEmpty(name) && name.ToLower().Contains(query);
            })
            .ToList();
    }

    /// <summary>
    /// Clears search text and shows the full list again.
    /// </summary>
    public void Button_CloseOnSearch()
    {
        searchInput.text = "";
        emptyError.text = "";
        SetContentBtnScroll(openCategoryOnDetail);
    }

    #endregion

    #region Live Tv

    /// <summary>
    /// Opens the Live TV detail view without starting a player (used for parental lock screens).
    /// </summary>
    public void OnLiveMediaButtonClickForParental()
    {
        // A locked item never reaches the EPG timer or the player, and clearing previousLive makes
        // the next real click load fully.
        startTimer = false;
        isLive = true;
        isMovies = isSeries = isCatchup = false;

        previousLive = null;
        openLiveContent = null;

        PlaylistDataClass currentPlaylist = profileManager.openPlaylist;
        // Type "2" playlists use a different header text; every other type shows the Live TV
        // header.
        headerText.text = (currentPlaylist.type != "2") ? SettingManager.GetLocalized("Live_Tv") : SettingManager.GetLocalized("M3U_Playlist");

        lockedObject.SetActive(true);

        liveDetailObject.SetActive(false);
        movieDetailObject.SetActive(false);
        seriesDetailObject.SetActive(false);
        catchUpDetailObject.SetActive(false);

        screenManager.SetActiveScreen(screenManager.detailScreen);
    }

    /// <summary>
    /// Selects a live channel and starts playback.
    /// </summary>
    public void OnLiveMediaButtonClick(LiveContentDataClass liveContent)
    {
        // This is a reference comparison, so re-selecting the same object does nothing. Callers
        // that need a full reload of the same channel must first clear previousLive, as
        // BackFromFSLiveTvPlayer and the EPG error path do.
        if (previousLive == liveContent) return; // Prevent multiple calls
        previousLive = liveContent;

        startTimer = false;
        isLive = true;
        isMovies = isSeries = isCatchup = false;

        openLiveContent = liveContent;

        ScreenLoader.IsActive(true);
        PlaylistDataClass currentPlaylist = profileManager.openPlaylist;

        // Set Header Text
        headerText.text = (currentPlaylist.type != "2") ? SettingManager.GetLocalized("Live_Tv") : SettingManager.GetLocalized("M3U_Playlist");

        // Set Texts
        chImage.sprite = liveSH;

        chNumber.color = screenManager.theme3Color;

        chNumber.text = openLiveContent.num.ToString();
        chName.text = openLiveContent.name;
        chName.GetComponent<MarqueeText>().UpdateScrollSetup();
        chProName.text = "";
        chRemainingTime.text = "";

        nowProSeek.value = 0;

        // Enable Video Player
        livePlayer.gameObject.SetActive(true);
        // Stop any ongoing playback
        livePlayer.Stop();
        // The splash texture covers the previous channel's last frame until the new stream
        // renders.
        livePlayer.gameObject.GetComponent<RawImage>().texture = splash;

        // Hide EPG Detail
        epgDetailObj.SetActive(false);
        noEpgFoundObj.SetActive(false);

        unFavImageLive.SetActive(!FavHisManager.Instance.IsFavorite("livetv", openLiveContent.stream_id));

        // Load Channel Image
        ImageCacheManager.GetImage(openLiveContent.stream_icon, (sprite) =>
        {
            if (sprite != null)
            {
                chImage.sprite = sprite;
            }
        });

        // Switching screens only when needed avoids re-running the screen transition on every
        // channel change inside the detail view.
        if (!screenManager.detailScreen.activeInHierarchy)
            screenManager.SetActiveScreen(screenManager.detailScreen);

        // Open Live Tv Content
        if (!liveDetailObject.activeInHierarchy)
        {
            liveDetailObject.SetActive(true);
            movieDetailObject.SetActive(false);
            seriesDetailObject.SetActive(false);
            catchUpDetailObject.SetActive(false);
            lockedObject.SetActive(false);

            // Jump To Selected Channel
            ScrollJump(liveContent.stream_id);
        }

        // StreamFormat 0 selects the "ts" container; any other value selects "m3u8".
        string format = (SettingManager.StreamFormat == 0) ? "ts" : "m3u8";
        string openUrl = "";
        // The playlist type decides where the stream URL comes from. Types "1" and "5" build it
        // from the account fields, "2" uses stream_id itself as the URL, and "4" uses the links
        // object.
        if (currentPlaylist.type == "1" || currentPlaylist.type == "5") // Xtream Account
        {
            openUrl = $"{currentPlaylist.dns}/live/{currentPlaylist.username}/{currentPlaylist.password}/{openLiveContent.stream_id}.{format}";
        }
        else if (currentPlaylist.type == "2") // M3u Playlist [no epg found]
        {
            openUrl = openLiveContent.stream_id;
        }
        else if (currentPlaylist.type == "4") // Stalker Portal
        {
            // Prefers the m3u8 link and falls back to ts only when m3u8 is null or empty.
            openUrl = string.IsNullOrEmpty(openLiveContent.links?.m3u8) ? openLiveContent.links?.ts : openLiveContent.links?.m3u8;
        }
        // When no URL can be built, the player keeps the splash texture and nothing is opened.
        if (!string.IsNullOrEmpty(openUrl))
        {
            livePlayer.Open(openUrl);
        }        

        // Applies the remembered mute state to every newly opened channel, so muting survives
        // channel changes.
        livePlayer.SetVolume(livePlayerVolume ? 100 : 0);
        Debug.Log($"PlayLive: {openUrl}");

        // Check if EPG is available
        if (currentPlaylist.type == "2")
        {
            ScreenLoader.IsActive(false);
            noEpgFoundObj.SetActive(true);
            return;
        }

        // Fetch EPG for selected live
        GetEPGDetail(openLiveContent.stream_id);
    }

    /// <summary>
    /// Loads EPG data (now/next program info) for the selected live channel.
    /// </summary>
    private void GetEPGDetail(string currentStreamId)
    {
        // Api Call URL
        string apiUrl = SDKTest.BuildURL_GetShortEPG(profileManager.openPlaylist, currentStreamId);
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.GET,
            null, null, null,
            (response) =>
            {
                // Get Response
                EpgResponse epgResponse = JsonUtility.FromJson<EpgResponse>(response);
                long now = DateTimeOffset.Now.ToUnixTimeSeconds();

                // Get filtered & ordered EPG list
                var epgList = epgResponse.epg_listings
                    .Where(e => (now >= e.start_timestamp && now <= e.stop_timestamp) || e.start_timestamp > now)
                    .OrderBy(e => e.start_timestamp)
                    .ToList();

                Debug.Log($"Get EPG Response Success (EPG Count: {epgList.Count()})");

                // If no valid EPG found, hide UI and return
                if (epgList.Count() == 0)
                {
                    ScreenLoader.IsActive(false);
                    noEpgFoundObj.SetActive(true);
                    return;
                }

                // Update UI with EPG Data
                chProName.text = nowProName.text = Encoding.UTF8.GetString(Convert.FromBase64String(epgList[0].title));

                nowProDuration.text = $"{GetFormattedTime(epgList[0].start_timestamp)} - {GetFormattedTime(epgList[0].stop_timestamp)}";
                string description = Encoding.UTF8.GetString(Convert.FromBase64String(epgList[0].description));
                // Descriptions are cut to their first 300 characters before display.
                if (description.Length > 300)
                    description = description.Substring(0, 300);

                nowProPlot.text = description;

                // Update Program Time
                startTime = DateTimeOffset.FromUnixTimeSeconds(epgList[0].start_timestamp).UtcDateTime;
                stopTime = DateTimeOffset.FromUnixTimeSeconds(epgList[0].stop_timestamp).UtcDateTime;

                startTimer = true;

                // Update "Next Program" if available, else clear the previous channel's
                if (epgList.Count() > 1)
                {
                    nextProName.text = Encoding.UTF8.GetString(Convert.FromBase64String(epgList[1].title));
                    nextProDuration.text = $"{GetFormattedTime(epgList[1].start_timestamp)} - {GetFormattedTime(epgList[1].stop_timestamp)}";
                }
                else
                {
                    nextProName.text = nextProDuration.text = "";
                }

                screenManager.SetContent_ForceRebuild(epgDetailObj.GetComponent<RectTransform>());

                // Show EPG UI
                epgDetailObj.SetActive(true);
                noEpgFoundObj.SetActive(false);

                ScreenLoader.IsActive(false);
            },
            (error) =>
            {
                // Clearing the guard lets the user click the same channel again to retry the EPG
                // request after a failure.
                previousLive = null;
                ScreenLoader.IsActive(false);
                Debug.LogError(error);
            },
            true
        );
    }

    /// <summary>
    /// Converts Unix time to a simple "hh:mm" string.
    /// </summary>
    private static string GetFormattedTime(long unixTimestamp)
    {
        DateTime date = ConvertUnixTimestamp(unixTimestamp);
        // "hh" is the 12-hour clock with no AM/PM marker, so 13:05 local time shows as "01:05".
        return date.ToString("hh:mm");
    }

    /// <summary>
    /// Converts a Unix timestamp into local DateTime (start, end EPG).
    /// </summary>
    private static DateTime ConvertUnixTimestamp(long unixTimestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(unixTimestamp).UtcDateTime.ToLocalTime();
    }

    /// <summary>
    /// Moves to the next program when the current EPG ends.
    /// </summary>
    private void UpdateEpgTime()
    {
        // Progress only runs while the live panel is visible and an EPG entry is loaded.
        // Fullscreen, parental and back flows turn startTimer off to stop it.
        if (screenManager.detailScreen.activeInHierarchy && liveDetailObject.activeInHierarchy && startTimer)
        {
            DateTime currentTime = DateTime.UtcNow;

            // If current time exceeds stop time then update nextpro as current and get new nextpro.
            if (currentTime >= stopTime)
            {
                Debug.Log("Next Program Start");
                nowProSeek.value = nowProSeek.maxValue;
                GetEPGDetail(openLiveContent.stream_id);
                // The timer stays off until GetEPGDetail succeeds and turns it back on. Without
                // this, every FixedUpdate after the program ends would send another EPG request.
                startTimer = false;
                return;
            }

            // If current time before starttime than set seek value to 0.
            if (currentTime < startTime)
            {
                nowProSeek.value = 0f;
                return;
            }

            // For programme still running, update progress and timer
            float elapsedSeconds = (float)(currentTime - startTime).TotalSeconds;
            // The slider value is a 0 to 1 fraction of the program length. For a program from
            // 20:00 to 21:00 viewed at 20:15, the value is 900 / 3600 = 0.25.
            nowProSeek.value = elapsedSeconds / (float)(stopTime - startTime).TotalSeconds;

            float remainingMinutes = (float)(stopTime - currentTime).TotalMinutes;
            // Rounds up, so 14.2 minutes left shows as "~15 min" and the label never shows 0 while
            // the program is still running.
            chRemainingTime.text = string.Format("~{0} min", Mathf.CeilToInt(remainingMinutes));
        }
    }

    /// <summary>
    /// Toggles mute/unmute for live playback.
    /// </summary>
    public void Button_Mute_Unmute_Live()
    {
        if (unMuteImageLive.activeInHierarchy)
        {
            unMuteImageLive.SetActive(false);
            livePlayerVolume = false;
            // The mute flag is stored so later channel opens and the return from fullscreen apply
            // the same volume.
            livePlayer.mediaPlayer.SetVolume(0);
        }
        else
        {
            unMuteImageLive.SetActive(true);
            livePlayerVolume = true;
            livePlayer.mediaPlayer.SetVolume(100);
        }
    }

    
    /// <summary>
    /// Restores full volume and the unmuted icon. The null-conditional calls allow this before the
    /// player has a media player.
    /// </summary>
    public void ResetPlayerSound()
    {
        unMuteImageLive.SetActive(true);
        livePlayerVolume = true;
        this.livePlayer?.mediaPlayer?.SetVolume(100);
    }
    /// <summary>
    /// Opens the fullscreen Live TV player overlay and stops the small player.
    /// </summary>
    public void Button_FullScreen()
    {
        Debug.Log("On Click LiveTv Full Screen Button");

        startTimer = false;
        // The second check also catches a player the first line has just paused, so the small
        // player always ends up stopped before the overlay opens.
        if (livePlayer.mediaPlayer != null && livePlayer.IsPlaying)
            livePlayer.Pause();
        if (livePlayer.mediaPlayer != null && !livePlayer.IsPlaying)
            livePlayer.Stop();

        // Disable Ui Object
        liveDetailObject.SetActive(false);

        // Calculate the target and hidden positions based on screen height
        float screenHeight = Screen.height;
        RectTransform fsPlayerRect = fsLiveTvPlayer.GetComponent<RectTransform>();

        // Set initial hidden position (below the screen)
        fsPlayerRect.anchoredPosition = new Vector2(0, -screenHeight);
        fsLiveTvPlayer.gameObject.SetActive(true);

        // Animate the panel to bring it up from below the screen
        fsPlayerRect.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

        // Stored before the overlay takes over, so BackFromFSLiveTvPlayer can restore this
        // category even if the fullscreen player changes channel.
        fsLiveTvPlayer.openCategoryOnFS = openCategoryOnDetail;
        fsLiveTvPlayer.SetFullScreenPlayer(openLiveContent);
        detailObj.SetActive(false);
    }

    /// <summary>
    /// Returns from the Live TV fullscreen overlay to the regular detail view and resumes playback.
    /// </summary>
    public void BackFromFSLiveTvPlayer()
    {
        Debug.Log("Back From LiveTv Full Screen");

        // Cleared so OnLiveMediaButtonClick below reloads even when fullscreen returns the same
        // channel object.
        previousLive = null;
        fsLiveTvPlayer.BackFromFullScreen();
        fsLiveTvPlayer.gameObject.SetActive(false);

        // Reload Scroll
        SetContentBtnScroll(fsLiveTvPlayer.openCategoryOnFS);
        // Reopens whatever channel the fullscreen player last had, which may differ from the one
        // it was opened with.
        OnLiveMediaButtonClick(fsLiveTvPlayer.openLiveContentForFSPlayer);
        contentBtnScroll.scroller.RefreshActiveCellViews();

        // Leaves OS fullscreen mode, if the fullscreen player entered it, before the regular
        // layout returns.
        if (Screen.fullScreen) Screen.fullScreen = false;

        detailObj.SetActive(true);
    }

    /// <summary>
    /// Toggles favorite state for the current Live TV item and shows a toast.
    /// </summary>
    public void Button_FavOnLiveTv(GameObject unfav)
    {
        // The icon toggle, list refresh and toast happen only inside the callback, after the
        // favorite store answers. Results other than "added", "removed" or an "error" prefix
        // change nothing.
        FavHisManager.Instance.ToggleFavorite("livetv", openLiveContent.stream_id, (result) =>
        {
            if (result == "added")
            {
                unfav.SetActive(false);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Added"));
                Debug.Log("✅ Favorite added and refreshed.");
            }
            else if (result == "removed")
            {
                unfav.SetActive(true);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Removed"));
                Debug.Log("❌ Favorite removed and refreshed.");
            }
            else if (result.StartsWith("error"))
            {
                Debug.LogError(result);
            }
        });
    }

    #endregion

    #region Movies

    /// <summary>
    /// Opens Movies detail view without starting it (used for parental lock screens).
    /// </summary>
    public void OnMovieButtonClickForParental()
    {
        isMovies = true;
        isLive = isSeries = isCatchup = false;

        previousMovie = null;
        openMovieContent = null;

        headerText.text = SettingManager.GetLocalized("Movies");

        lockedObject.SetActive(true);

        liveDetailObject.SetActive(false);
        movieDetailObject.SetActive(false);
        seriesDetailObject.SetActive(false);
        catchUpDetailObject.SetActive(false);

        screenManager.SetActiveScreen(screenManager.detailScreen);
    }

    /// <summary>
    /// Fetches metadata for a movie (title, plot, poster, rating) and updates the UI.
    /// After details, switches to the Movies panel.
    /// </summary>
    public void OnMovieButtonClick(MovieContentDataClass movieContent)
    {
        if (previousMovie == movieContent) return; // Prevent multiple calls
        previousMovie = movieContent;

        isMovies = true;
        isLive = isSeries = isCatchup = false;

        openMovieContent = movieContent;
        ScreenLoader.IsActive(true);

        // Set Header Text
        headerText.text = SettingManager.GetLocalized("Movies");

        movieName.text = openMovieContent.name;

        // The rating block is shown only above 0, and fill is rating / 5, so 3.5 fills 0.7 of the
        // stars.
        movieRateingImage.transform.parent.gameObject.SetActive(openMovieContent.rating_5based > 0);
        movieRateingImage.fillAmount = openMovieContent.rating_5based / 5.0f;
        movieRateingText.text = openMovieContent.rating_5based.ToString();

        // Reset
        movieType.text = "";
        movieDuration.text = "";
        moviePlot.text = "";
        // Hide Backdrop, Set Backdrop in Fit To Fill Area, then show backdrop
        movieImage.enabled = false;
        movieBackDropImage.enabled = false;

        unFavImageMovie.SetActive(!FavHisManager.Instance.IsFavorite("movie", openMovieContent.stream_id));

        // Load Movie Icon
        ImageCacheManager.GetImage(openMovieContent.stream_icon, (sprite) =>
        {
            if (sprite != null)
            {
                movieImage.sprite = sprite;
                movieImage.enabled = true;
            }
        });

        if (!screenManager.detailScreen.activeInHierarchy)
            screenManager.SetActiveScreen(screenManager.detailScreen);

        if (!movieDetailObject.activeInHierarchy)
        {
            liveDetailObject.SetActive(false);
            movieDetailObject.SetActive(true);
            seriesDetailObject.SetActive(false);
            catchUpDetailObject.SetActive(false);
            lockedObject.SetActive(false);
        }

        // Api Call URL
        string apiUrl = SDKTest.BuildURL_GetVodInfo(profileManager.openPlaylist, openMovieContent.stream_id);
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.GET,
            null, null, null,
            (response) =>
            {
                Debug.Log("Get Movie Info Response Successfully");
                movieInfo = JsonUtility.FromJson<MovieInfoDataClass>(response);

                // Prepare content
                var details = new[] { movieInfo.info.releasedate, movieInfo.info.genre }.Where(s => !string.IsNullOrEmpty(s));
                movieType.text = string.Join(" | ", details);

                // Format Duration
                if (!string.IsNullOrEmpty(movieInfo.info.duration))
                {
                    // A value such as "01:45:00" shows as "01h 45m". Text that does not parse
                    // shows "00h 00m". Hours exclude whole days, so "1.02:00:00" shows "02h 00m".
                    TimeSpan duration = TimeSpan.TryParse(movieInfo.info.duration, out var durationResult) ? durationResult : TimeSpan.Zero;
                    string formatted = $"{duration.Hours:D2}h {duration.Minutes:D2}m";
                    movieDuration.text = formatted ?? "";
                }

                moviePlot.text = movieInfo.info.plot;

                // Load Movie BackDrop
                if (!string.IsNullOrEmpty(movieInfo.info.backdrop))
                {
                    ImageCacheManager.GetImage(movieInfo.info.backdrop, (sprite) =>
                    {
                        if (sprite != null)
                        {
                            movieBackDropImage.sprite = sprite;
                            movieBackDropImage.enabled = true;
                            FitImageToFill(movieBackDropImage);
                        }
                    });
                }

                ScreenLoader.IsActive(false);
            },
            (error) =>
            {
                // Clearing previousMovie lets the same movie be clicked again to retry. Clearing
                // movieInfo makes the trailer button report no trailer.
                previousMovie = null;
                movieInfo = null;
                Debug.LogError(error);

                ScreenLoader.IsActive(false);
                moviePlot.text = movieType.text = "";
            },
            true
        );
    }

    /// <summary>
    /// Opens the fullscreen movie player with the current movie.
    /// </summary>
    public void Button_Play()
    {
        if (isMovies)
        {
            Debug.Log("On Click Movie Play Button");
            ScreenLoader.IsActive(true);
            // Disable Ui Object
            movieDetailObject.SetActive(false);

            // Calculate the target and hidden positions based on screen height
            float screenHeight = Screen.height;
            RectTransform fsPlayerRect = fsMoviePlayer.GetComponent<RectTransform>();

            // Set initial hidden position (below the screen)
            fsPlayerRect.anchoredPosition = new Vector2(0, -screenHeight);
            fsMoviePlayer.gameObject.SetActive(true);

            // Animate the panel to bring it up from below the screen
            fsPlayerRect.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

            // The plot passed here is whatever the info request has filled in so far, which may
            // still be empty.
            fsMoviePlayer.SetFullScreenMoviePlayer(openMovieContent, moviePlot.text);
            detailObj.SetActive(false);
        }
    }

    /// <summary>
    /// Opens movie trailer externally in a new page in web browser, if available.
    /// </summary>
    public void Button_PlayTrailer()
    {
        if (isMovies)
        {
            Debug.Log("On Click Movie Trailer Button");
            if (movieInfo != null && !string.IsNullOrEmpty(movieInfo.info.youtube_trailer))
            {
                Application.OpenURL("https://www.youtube.com/watch?v=" + movieInfo.info.youtube_trailer);
            }
            else
            {
                DetailToast("Trailer is not available");
            }
        }
    }

    /// <summary>
    /// Toggles favorite state for the current movie and shows a toast.
    /// </summary>
    public void Button_FavOnMovie(GameObject unfav)
    {
        FavHisManager.Instance.ToggleFavorite("movie", openMovieContent.stream_id, (result) =>
        {
            if (result == "added")
            {
                unfav.SetActive(false);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Added"));
                Debug.Log("✅ Favorite added and refreshed.");
            }
            else if (result == "removed")
            {
                unfav.SetActive(true);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Removed"));
                Debug.Log("❌ Favorite removed and refreshed.");
            }
            else if (result.StartsWith("error"))
            {
                Debug.LogError(result);
            }
        });
    }

    /// <summary>
    /// Returns from the movie fullscreen overlay to the Movies detail view and resumes playback.
    /// </summary>
    public void BackFromFSMoviePlayer()
    {
        Debug.Log("Back From Full Screen Movie Player");
        fsMoviePlayer.BackFromFSMoviePlayer();
        fsMoviePlayer.gameObject.SetActive(false);
        // Movies and catch-up share this fullscreen player, so the mode flag decides which panel
        // comes back and which guard is cleared.
        if (isMovies)
        {
            previousMovie = null;
            movieDetailObject.SetActive(true);
        }
        else if (isCatchup)
        {
            previousCatchUp = null;
            catchUpDetailObject.SetActive(true);
        }

        if (Screen.fullScreen) Screen.fullScreen = false;

        detailObj.SetActive(true);
    }

    #endregion

    #region Series

    /// <summary>
    /// Opens Series detail view without starting it (used when category is locked).
    /// </summary>
    public void OnSeriesButtonClickForParental()
    {
        isSeries = true;
        isLive = isMovies = isCatchup = false;

        previousSeries = null;
        openSeriesContent = null;

        headerText.text = SettingManager.GetLocalized("Series");

        lockedObject.SetActive(true);

        liveDetailObject.SetActive(false);
        movieDetailObject.SetActive(false);
        seriesDetailObject.SetActive(false);
        catchUpDetailObject.SetActive(false);

        screenManager.SetActiveScreen(screenManager.detailScreen);
    }

    /// <summary>
    /// Loads series info, pre-parses all seasons/episodes, and updates the UI.
    /// </summary>
    public void OnSeriesButtonClick(SeriesContentDataClass seriesContent = null)
    {
        if (previousSeries == seriesContent) return; // Prevent multiple calls
        previousSeries = seriesContent;

        isSeries = true;
        isLive = isMovies = isCatchup = false;

        openSeriesContent = seriesContent;
        ScreenLoader.IsActive(true);

        // clear alpha immediately to prevent previous season buttons flash
        seasonsCanvasGroup.alpha = 0;
        noSeriesDataFound.SetActive(false);

        // Set Header Text
        headerText.text = SettingManager.GetLocalized("Series");

        seriesName.text = openSeriesContent.name;

        seriesRateingImage.transform.parent.gameObject.SetActive(openSeriesContent.rating_5based > 0);
        seriesRateingImage.fillAmount = openSeriesContent.rating_5based / 5.0f;

        seriesRateingText.gameObject.SetActive(openSeriesContent.rating_5based > 0);
        seriesRateingText.text = openSeriesContent.rating_5based.ToString();

        unFavImageSeries.SetActive(!FavHisManager.Instance.IsFavorite("series", openSeriesContent.series_id));

        seriesType.text = $"{openSeriesContent.releaseDate} | {openSeriesContent.genre}";
        seasonCount.text = "";
        seriesPlot.text = openSeriesContent.plot ?? "";

        // Hide Image before download its backdrop
        seriesImage.enabled = false;
        seriesBackDropImage.enabled = false;

        // Load Series Icon
        ImageCacheManager.GetImage(openSeriesContent.cover, (sprite) =>
        {
            if (sprite != null)
            {
                seriesImage.sprite = sprite;
                seriesImage.enabled = true;
            }
        });

        if (!screenManager.detailScreen.activeInHierarchy)
            screenManager.SetActiveScreen(screenManager.detailScreen);

        if (!seriesDetailObject.activeInHierarchy)
        {
            liveDetailObject.SetActive(false);
            movieDetailObject.SetActive(false);
            seriesDetailObject.SetActive(true);
            catchUpDetailObject.SetActive(false);
            lockedObject.SetActive(false);
        }

        // Api Call URL
        string apiUrl = SDKTest.BuildURL_GetSeriesInfo(profileManager.openPlaylist, openSeriesContent.series_id);
        Debug.Log($"ApiCall: {apiUrl}");

        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.GET,
            null, null, null,
            (response) =>
            {
                Debug.Log("Get series Info Response Successfully");
                PreseAllSeasonsData(response); // Precreate All Seasons
            },
            (error) =>
            {
                Debug.LogError(error);
                previousSeries = null;
                seriesInfo = null;
                ScreenLoader.IsActive(false);
                seriesPlot.text = seriesType.text = "";
            },
            true
        );
    }

    /// <summary>
    /// Parses the full series payload into season/episode models and creates season buttons.
    /// </summary>
    private void PreseAllSeasonsData(string response)
    {
        // Deserialize Response 
        seriesInfo = JsonConvert.DeserializeObject<RootData>(response);

        // Load Series BackDrop (use the first backdrop if given)
        playSeriesTrailer.SetActive(seriesInfo != null && !string.IsNullOrEmpty(seriesInfo.info.youtube_trailer));
        if (seriesInfo.info.backdrop_path.Count > 0 && !string.IsNullOrEmpty(seriesInfo.info.backdrop_path[0]))
        {
            ImageCacheManager.GetImage(seriesInfo.info.backdrop_path[0], (sprite) =>
            {
                if (sprite != null)
                {
                    seriesBackDropImage.sprite = sprite;
                    seriesBackDropImage.enabled = true;
                    FitImageToFill(seriesBackDropImage);
                }
            });
        }

        // Initialize the allSeasonsList
        allSeasonsList.Clear();
        foreach (var seasonToken in JObject.Parse(response)["episodes"])
        {
            AllSeasons season = new()
            {
                seasonNumber = int.Parse(seasonToken.Path.Split('.')[1]),
            };

            // Each season property holds an array of episodes; First is that array.
            foreach (var episodeToken in seasonToken.First)
            {
                // Get Each Episode Data
                EpisodeDataClass episode = new()
                {
                    id = episodeToken["id"]?.ToString(),
                    episode_num = ParseIntSafe(episodeToken["episode_num"]) ?? default,
                    title = episodeToken["title"]?.ToString(),
                    container_extension = episodeToken["container_extension"]?.ToString(),
                    added = episodeToken["added"]?.ToString(),
                    info = new()
                    {
                        movie_image = episodeToken["info"]?["movie_image"]?.ToString(),
                        releaseDate = episodeToken["info"]?["releaseDate"]?.ToString(),
                        youtube_trailer = episodeToken["info"]?["youtube_trailer"]?.ToString(),
                        plot = episodeToken["info"]?["plot"]?.ToString(),
                        cast = episodeToken["info"]?["cast"]?.ToString(),
                        rating = ParseIntSafe(episodeToken["info"]?["rating"]) ?? default,
                        rating_5based = ParseFloatSafe(episodeToken["info"]?["rating_5based"]) ?? default,
                        director = episodeToken["info"]?["director"]?.ToString(),
                        duration_secs = ParseIntSafe(episodeToken["info"]?["duration_secs"]) ?? default,
                        duration = episodeToken["info"]?["duration"]?.ToString(),
                    },
                    links = new()
                    {
                        mkv = episodeToken["links"]?["mkv"]?.ToString(),
                        m3u8 = episodeToken["links"]?["m3u8"]?.ToString(),
                        ts = episodeToken["links"]?["ts"]?.ToString(),
                        mp4 = episodeToken["links"]?["mp4"]?.ToString(),
                        avi = episodeToken["links"]?["avi"]?.ToString(),
                        divx = episodeToken["links"]?["divx"]?.ToString(),
                    },
                    season = ParseIntSafe(episodeToken["season"]) ?? default,
                    custom_sid = episodeToken["custom_sid"]?.ToString(),
                    direct_source = episodeToken["direct_source"]?.ToString()
                };

                // Add the episode to the season's episode list
                season.episodes.Add(episode);
            }

            // Add the season to the list
            allSeasonsList.Add(season);
        }

        seasonCount.text = $"{allSeasonsList.Count} season";

        // Change The Button Colors
        foreach (var btn in createdSeasonBtnPool)
            btn.GetComponent<Image>().material = screenManager.theme2Mat;

        for (int i = 0; i < allSeasonsList.Count; i++)
        {
            // Captured per iteration, so each button's listener opens its own season's episodes.
            var episodeList = allSeasonsList[i].episodes;
            Button seasonBtn;

            // The pool only grows. Buttons are created once and reused for later series; extras
            // are hidden below.
            if (i >= createdSeasonBtnPool.Count)
            {
                var newBtn = Instantiate(seasonBtnPrefab, seasonBtnRect);
                seasonBtn = newBtn.GetComponent<Button>();
                createdSeasonBtnPool.Add(seasonBtn);
            }

            // Reuse from pool
            seasonBtn = createdSeasonBtnPool[i];
            // Removing old listeners stops a reused button from also firing handlers from a
            // previous series.
            seasonBtn.onClick.RemoveAllListeners();

            // Update text
            seasonBtn.GetComponentInChildren<TMP_Text>(true).text = $"Season {allSeasonsList[i].seasonNumber}";
            // Unselected seasons use text alpha 150 out of 255; the selected one is drawn at full
            // alpha.
            seasonBtn.GetComponentInChildren<TMP_Text>(true).color = new Color32(255, 255, 255, 150);

            // Attach listener
            seasonBtn.gameObject.SetActive(true);
            seasonBtn.onClick.AddListener(() =>
            {
                // Change The Button Colors
                foreach (var btn in createdSeasonBtnPool)
                {
                    btn.GetComponent<Image>().material = screenManager.theme2Mat;
                    btn.GetComponentInChildren<TMP_Text>(true).color = new Color32(255, 255, 255, 150);
                }

                // Change Color Of Selected Season Btn
                seasonBtn.GetComponent<Image>().material = screenManager.theme3Mat;
                seasonBtn.GetComponentInChildren<TMP_Text>().color = new Color32(255, 255, 255, 255);

                OnClickSeasonBtn(episodeList);
            });
        }

        // Disable leftover buttons
        for (int i = allSeasonsList.Count; i < createdSeasonBtnPool.Count; i++)
        {
            createdSeasonBtnPool[i].gameObject.SetActive(false);
        }

        screenManager.SetContent_ForceRebuild(seasonBtnRect);

        if (allSeasonsList.Count > 0)
        {
            noSeriesDataFound.SetActive(false);
            // Clicking the first button highlights it and loads its episodes, so a season is
            // always shown when any exist.
            createdSeasonBtnPool[0].onClick.Invoke();
            seasonsCanvasGroup.alpha = 1;
        }
        else
        {
            seasonsCanvasGroup.alpha = 0;
            noSeriesDataFound.SetActive(true);
        }

        ScreenLoader.IsActive(false);
    }

    /// <summary>
    /// Tries to safely parse an integer from a JSON token (handles strings and floats).
    /// </summary>
    private int? ParseIntSafe(JToken token)
    {
        if (token == null) return null;

        try
        {
            // Any conversion error falls through to null rather than throwing into the parse loop.
            if (token.Type == JTokenType.Integer)
                return token.Value<int>();
            else if (token.Type == JTokenType.String && int.TryParse(token.Value<string>(), out int parsedInt))
                return parsedInt;
            else if (token.Type == JTokenType.Float)
                return (int)token.Value<float>(); // Convert from float
        }
        catch { }

        return null;
    }

    /// <summary>
    /// Tries to safely parse a float from a JSON token (handles strings and ints).
    /// </summary>
    private float? ParseFloatSafe(JToken token)
    {
        if (token == null) return null;

        try
        {
            if (token.Type == JTokenType.Float)
                return token.Value<float>();
            else if (token.Type == JTokenType.Integer)
                return token.Value<int>();
            else if (token.Type == JTokenType.String && float.TryParse(token.Value<string>(), out float parsedFloat))
                return parsedFloat;
        }
        catch { }

        return null;
    }

    /// <summary>
    /// Shows the episode list for the selected season.
    /// </summary>
    private void OnClickSeasonBtn(List<EpisodeDataClass> episodeList)
    {
        episodeBtnController.allEpisodes = episodeList;
        episodeBtnController.scroller.ReloadData();
    }

    /// <summary>
    /// Loads all episodes across seasons into a single playlist, starts playback at the selected episode, and switches to fullscreen series player.
    /// </summary>
    public void Button_PlaySeries(EpisodeDataClass episodeData)
    {
        // Combine all seasons' episodes into one playlist
        List<EpisodeDataClass> combinedPlaylist = new();
        for (int i = 0; i < allSeasonsList.Count; i++)
        {
            var episodes = allSeasonsList[i].episodes;
            for (int j = 0; j < episodes.Count; j++)
            {
                combinedPlaylist.Add(episodes[j]);
            }
        }

        // Now find index from the combined list
        int targetIndex = combinedPlaylist.FindIndex(e => e.season == episodeData.season && e.episode_num == episodeData.episode_num);

        if (isSeries && combinedPlaylist.Count > 0)
        {
            Debug.Log("On Click Series Play");
            // Disable Ui Object
            seriesDetailObject.SetActive(false);

            // Calculate the target and hidden positions based on screen height
            float screenHeight = Screen.height;
            RectTransform fsPlayerRect = fsSeriesPlayer.GetComponent<RectTransform>();

            // Set initial hidden position (below the screen)
            fsPlayerRect.anchoredPosition = new Vector2(0, -screenHeight);
            fsSeriesPlayer.gameObject.SetActive(true);

            // Animate the panel to bring it up from below the screen
            fsPlayerRect.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

            fsSeriesPlayer.SetFullScreenSeriesPlayer(combinedPlaylist, targetIndex);
            detailObj.SetActive(false);
        }
    }

    /// <summary>
    /// Opens series trailer externally in a new page in web browser, if available.
    /// </summary>
    public void Button_PlaySeriesTrailer()
    {
        if (isSeries)
        {
            Debug.Log("On Click Series Trailer Button");
            if (seriesInfo != null && !string.IsNullOrEmpty(seriesInfo.info.youtube_trailer))
            {
                Application.OpenURL("https://www.youtube.com/watch?v=" + seriesInfo.info.youtube_trailer);
            }
            else
            {
                DetailToast("Trailer is not available");
            }
        }
    }

    /// <summary>
    /// Toggles favorite state for the current series and shows a toast.
    /// </summary>
    public void Button_FavOnSeries(GameObject unfav)
    {
        FavHisManager.Instance.ToggleFavorite("series", openSeriesContent.series_id, (result) =>
        {
            if (result == "added")
            {
                unfav.SetActive(false);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Added"));
                Debug.Log("✅ Favorite added and refreshed.");
            }
            else if (result == "removed")
            {
                unfav.SetActive(true);

                // 🔁 Refresh current scroller
                contentBtnScroll.scroller.RefreshActiveCellViews();
                DetailToast(SettingManager.GetLocalized("Favorite_Removed"));
                Debug.Log("❌ Favorite removed and refreshed.");
            }
            else if (result.StartsWith("error"))
            {
                Debug.LogError(result);
            }
        });
    }

    /// <summary>
    /// Returns from the series fullscreen overlay to the Series detail view and resumes playback.
    /// </summary>
    public void BackFromFSSeriesPlayer()
    {
        Debug.Log("Back From Full Screen Series Player");
        fsSeriesPlayer.BackFromFSSeriesPlayer();
        fsSeriesPlayer.gameObject.SetActive(false);
        previousSeries = null;
        seriesDetailObject.SetActive(true);
        if (Screen.fullScreen) Screen.fullScreen = false;

        detailObj.SetActive(true);
    }

    #endregion

    #region Catch Up

    /// <summary>
    /// Opens Catch-Up detail view without starting it (used for parental lock screens).
    /// </summary>
    public void OnCatchUpButtonClickForParental()
    {
        isCatchup = true;
        isLive = isMovies = isSeries = false;

        previousCatchUp = null;
        openCatchUpContent = null;

        headerText.text = SettingManager.GetLocalized("Catch_Up");

        lockedObject.SetActive(true);

        liveDetailObject.SetActive(false);
        movieDetailObject.SetActive(false);
        seriesDetailObject.SetActive(false);
        catchUpDetailObject.SetActive(false);

        screenManager.SetActiveScreen(screenManager.detailScreen);
    }

    /// <summary>
    /// Prepares the Catch-Up context, loads recent EPG data, and shows date selector.
    /// </summary>
    public void OnCatchUpButtonClick(LiveContentDataClass catchUpContent)
    {
        if (previousCatchUp == catchUpContent) return; // Prevent multiple calls
        previousCatchUp = catchUpContent;

        isCatchup = true;
        isLive = isMovies = isSeries = false;

        openCatchUpContent = catchUpContent;
        ScreenLoader.IsActive(true);

        // Set Header Text
        headerText.text = SettingManager.GetLocalized("Catch_Up");

        if (!screenManager.detailScreen.activeInHierarchy)
            screenManager.SetActiveScreen(screenManager.detailScreen);

        if (!catchUpDetailObject.activeInHierarchy)
        {
            liveDetailObject.SetActive(false);
            movieDetailObject.SetActive(false);
            seriesDetailObject.SetActive(false);
            catchUpDetailObject.SetActive(true);
            lockedObject.SetActive(false);
        }

        // Api Call URL
        string apiUrl = SDKTest.BuildURL_GetEPG(profileManager.openPlaylist, openCatchUpContent.stream_id);
        Debug.Log($"ApiCall: {apiUrl}");

        // Api Request
        SDKTest.SendApiRequest(
            apiUrl,
            SDKTest.RequestType.GET,
            null, null, null,
            (response) =>
            {
                Debug.Log("Get Epg Response Successfully");
                StartCoroutine(OnSuccess(response));
            },
            (error) =>
            {
                previousCatchUp = null;
                ScreenLoader.IsActive(false);
                Debug.LogError(error);
            },
            true
        );
    }

    /// <summary>
    /// Processes EPG data for catch-up: filters entries with archive, groups by date, and feeds the UI.
    /// </summary>
    private IEnumerator OnSuccess(string response)
    {
        // Deserialize JSON response
        EpgResponse epgResponse = JsonUtility.FromJson<EpgResponse>(response);

        // Filter the data
        var filteredEpg = epgResponse.epg_listings.Where(epg => epg.has_archive == 1).ToList();

        // Group and Get Grouped Data In A Dictionary
        groupedEpg = ConvertGroupedToList(GroupEpgByDate(filteredEpg));
        // The date list appears only after a fixed one-second wait, with the loader still showing.
        yield return new WaitForSeconds(1f);

        // Format For Date Selector
        List<CatchupDate> groupedData = new();
        // dateNumber is the position in the newest-first list, the same index
        // CatchupDateButtonClick uses.
        for (int i = 0; i < groupedEpg.Count; i++)
        {
            CatchupDate catchupDate = new()
            {
                date = groupedEpg[i].date,
                dateNumber = i
            };
            groupedData.Add(catchupDate);
        }

        // Update Scroller
        catchUpDateScroll.allCatchUpDates = groupedData;

        catchUpDateScroll.scroller.ReloadData();

        // Click On First Date Btn To Show its Data; with no archived dates the list of the last
        // channel is emptied instead.
        if (groupedEpg.Count > 0)
        {
            CatchupDateButtonClick(0);
        }
        else
        {
            catchUpDetailScroll.currentDateEpgs = new List<EpgDataClass>();
            catchUpDetailScroll.scroller.ReloadData();
        }
        ScreenLoader.IsActive(false);
    }

    private List<EpgGroup> ConvertGroupedToList(Dictionary<string, List<EpgDataClass>> groupedEpgs)
    {
        // Dates are sorted newest first. A key that is not "dd-MM-yyyy", such as "Unknown", sorts
        // as DateTime.MinValue and ends up last.
        return groupedEpgs
            .OrderByDescending(kvp =>
            {
                // Convert the date string back to DateTime
                return DateTime.TryParseExact(kvp.Key, "dd-MM-yyyy", null, System.Globalization.DateTimeStyles.None, out var parsedDate)
                    ? parsedDate
                    : DateTime.MinValue; // If not parsed, assume minimum value
            })
            .Select(kvp => new EpgGroup
            {
                date = kvp.Key,
                epgs = kvp.Value
            })
            .ToList();
    }

    private Dictionary<string, List<EpgDataClass>> GroupEpgByDate(List<EpgDataClass> upcomingEpgs)
    {
        // Group by date in "dd-MM-yyyy" format
        return upcomingEpgs
            .GroupBy(epg => Extensions.TryParseUnix(epg, epg.start_timestamp.ToString(), out var localTime)
                ? localTime.Date.ToString("dd-MM-yyyy") // Unix timestamp
                : DateTime.TryParse(epg.start, out var parsedDate)
                    ? parsedDate.ToLocalTime().Date.ToString("dd-MM-yyyy") // Non-Unix string
                    : "Unknown") // Fallback for invalid dates
            .ToDictionary(
                g => g.Key,
                g => g.OrderByDescending(epg =>
                    Extensions.TryParseUnix(epg, epg.start_timestamp.ToString(), out var localTime)
                        ? localTime
                        : DateTime.TryParse(epg.start, out var parsedDate)
                            ? parsedDate.ToLocalTime()
                            : DateTime.MinValue // Fallback for invalid dates
                ).ToList()
            );
    }

    /// <summary>
    /// Handles a date button selection: stores index and refreshes the catch-up list for that date.
    /// </summary>
    public void CatchupDateButtonClick(int dateNumber)
    {
        Debug.Log($"CatchUp {groupedEpg[dateNumber].date} Date Button Click");

        selectedDate = dateNumber;
        catchUpDateScroll.scroller.RefreshActiveCellViews();

        // Each date shows its own entry list; selectedDate drives the date button highlight on
        // refresh.
        catchUpDetailScroll.currentDateEpgs = groupedEpg[dateNumber].epgs;
        catchUpDetailScroll.scroller.ReloadData();
    }

    /// <summary>
    /// Starts catch-up playback for a selected entry and opens the fullscreen player.
    /// </summary>
    public void OnClickCatchUpDetail(EpgDataClass epg)
    {
        if (isCatchup)
        {
            // Disable Ui Object
            catchUpDetailObject.SetActive(false);

            // Calculate the target and hidden positions based on screen height
            float screenHeight = Screen.height;
            // Catch-up playback reuses the movie fullscreen player, which is why back handling for
            // catch-up checks fsMoviePlayer.
            RectTransform fsPlayerRect = fsMoviePlayer.GetComponent<RectTransform>();

            // Set initial hidden position (below the screen)
            fsPlayerRect.anchoredPosition = new Vector2(0, -screenHeight);
            fsMoviePlayer.gameObject.SetActive(true);

            // Animate the panel to bring it up from below the screen
            fsPlayerRect.DOAnchorPos(Vector2.zero, 0.4f).SetEase(Ease.OutCubic);

            fsMoviePlayer.SetFullScreencatchUpPlayer(epg, openCatchUpContent.stream_id);
            detailObj.SetActive(false);
        }
    }

    #endregion

    #region Back Pressed

    /// <summary>
    /// Handles Android TV back press (or Escape key) and routes to the correct back flow.
    /// </summary>
    public void CheckBackCall()
    {
        // Back is ignored while the announcement screen is open or the detail screen is not
        // active.
        if (screenManager.detailScreen.activeInHierarchy && !screenManager.announcementScreen.activeInHierarchy)
        {
            // Turnoff Category selection panel
            if (SDKTest.IsAndroidTV() && allCategoryPanel.activeInHierarchy)
            {
                allCategoryPanel.SetActive(false);
                detailCanvasGroup.interactable = true;
                return;
            }

            // LiveTv
            if (isLive)
            {
                if (!fsLiveTvPlayer.gameObject.activeInHierarchy)
                {
                    screenManager.ShowExitPopup(
                        profileManager.openPlaylist.type != "2"
                            ? SettingManager.GetLocalized("Live_Tv")
                            : SettingManager.GetLocalized("M3U_Playlist"),
                        profileManager.openPlaylist.type != "2"
                            ? SettingManager.GetLocalized("Exit_LiveTv_Note")
                            : SettingManager.GetLocalized("Exit_M3UPlaylist_Note"),
                        SettingManager.GetLocalized("Exit"),
                        SettingManager.GetLocalized("Cancel"),
                        () =>
                        {
                            // For type "2" playlists, confirming exit from live quits the
                            // application instead of returning to the dashboard.
                            if (profileManager.openPlaylist.type != "2")
                            {
                                BackFromDetailSceen();
                            }
                            else
                            {
                                // Close Application On Android Device
                                Application.Quit();
                            }
                        });
                    return;
                }
                if (fsLiveTvPlayer.gameObject.activeInHierarchy)
                {
                    // On Android TV, the fullscreen player may consume back itself first; the exit
                    // prompt appears only once it reports ready.
                    if (SDKTest.IsAndroidTV() && !fsLiveTvPlayer.ReadyToBack()) return;

                    screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Player_Note"),
                        SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"),
                        () =>
                        {
                            BackFromFSLiveTvPlayer();
                        });
                    return;
                }
            }

            // Movies
            if (isMovies)
            {
                if (!fsMoviePlayer.gameObject.activeInHierarchy)
                {
                    // Movies, series and catch-up leave the detail view without a confirmation
                    // prompt; live asks first.
                    BackFromDetailSceen();
                    return;
                }
                if (fsMoviePlayer.gameObject.activeInHierarchy)
                {
                    if (SDKTest.IsAndroidTV() && !fsMoviePlayer.ReadyToBack()) return;

                    screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Player_Note"),
                        SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"),
                        () =>
                        {
                            BackFromFSMoviePlayer();
                        });
                    return;
                }
            }

            // Series
            if (isSeries)
            {
                if (!fsSeriesPlayer.gameObject.activeInHierarchy)
                {
                    BackFromDetailSceen();
                    return;
                }
                if (fsSeriesPlayer.gameObject.activeInHierarchy)
                {
                    if (SDKTest.IsAndroidTV() && !fsSeriesPlayer.ReadyToBack()) return;

                    screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Player_Note"),
                        SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"),
                        () =>
                        {
                            BackFromFSSeriesPlayer();
                        });
                    return;
                }
            }

            // Catch Up
            if (isCatchup)
            {
                if (!fsMoviePlayer.gameObject.activeInHierarchy)
                {
                    BackFromDetailSceen();
                    return;
                }
                if (fsMoviePlayer.gameObject.activeInHierarchy)
                {
                    if (SDKTest.IsAndroidTV() && !fsMoviePlayer.ReadyToBack()) return;

                    screenManager.ShowExitPopup(SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Exit_Player_Note"),
                        SettingManager.GetLocalized("Exit"), SettingManager.GetLocalized("Cancel"),
                        () =>
                        {
                            BackFromFSMoviePlayer();
                        });
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Leaves the detail screen and either returns to dashboard or exits player flags.
    /// If switchPlaylist is true, stays on current screen root to load another playlist.
    /// </summary>
    public void BackFromDetailSceen(bool switchPlaylist = false)
    {
        Debug.Log("Back From Detail Screen");
        headerText.text = "";

        // Stop EPG progress updates
        startTimer = false;

        // Stop playback if it's running
        if (livePlayer.mediaPlayer != null && livePlayer.IsPlaying)
            livePlayer.Stop();

        // Reset cached state
        previousLive = null;
        previousMovie = null;
        previousSeries = null;
        previousCatchUp = null;

        openLiveContent = null;
        openMovieContent = null;
        openSeriesContent = null;
        openCatchUpContent = null;

        // Close detail view unless we are switching playlists
        if (!switchPlaylist)
        {
            screenManager.SetActiveScreen(screenManager.deshBoardScreen);
            DeshBoardManager.Instance.RefreshScrollFroFav();
            // The dashboard background player resumes for live, movies and catch-up, but not for
            // series. This runs before the mode flags are reset.
            if (isLive || isMovies || isCatchup)
                DeshBoardManager.Instance.Pause_Play_BackPlayer(1);
        }

        // Reset mode flags
        isLive = isMovies = isSeries = isCatchup = false;
    }

    #endregion

    #region Web Player For Non Playable Stream To Vlc Player

    /// <summary>
    /// Plays a stream the VLC player cannot open in the web player, over the open full-screen player;
    /// the page's "exit" returns through that player's back call. A series passes its episodes instead
    /// of a URL.
    /// </summary>
    public void PlayOnWebPlayer(string url, string name, List<EpisodeDataClass> episodes = null, int index = 0)
    {
        Debug.Log("VLC Cannot Open The Stream, Play On Web-Player");
        currentWebPlayer = Instantiate(webPlayerPrefab, webPlayerTransform);
        currentWebPlayer.isLiveTv = isLive;
        currentWebPlayer.isMovie = isMovies || isCatchup;
        currentWebPlayer.isSeries = isSeries;
        currentWebPlayer.videoURL = url;
        currentWebPlayer.videoNAME = name;
        currentWebPlayer.playSeriesEpisodes = episodes;
        currentWebPlayer.currentVideoIndex = index;
    }

    #endregion

    #region External Function

    /// <summary>
    /// Scales an image so it covers the area and centers it.
    /// </summary>
    private void FitImageToFill(Image image)
    {
        // Get original sprite size
        float spriteWidth = image.sprite.rect.width;
        float spriteHeight = image.sprite.rect.height;

        // Calculate aspect ratio
        float aspectRatio = spriteWidth / spriteHeight;

        float minAspectRatio = 0;
        // Base size for 1080p
        float baseHeight = 311f;
        float baseWidth = 216f;

        // Decide which dimension to fit
        float scaleFactor;
        // The image is scaled uniformly to a 311-unit base height and centered on its anchor, so a
        // 1920x1080 backdrop becomes about 553x311.
        if (aspectRatio > minAspectRatio)
        {
            // Fit Height
            scaleFactor = baseHeight / spriteHeight;
        }
        else
        {
            // Fit Width
            scaleFactor = baseWidth / spriteWidth;
        }

        // Apply scaling and centering
        Vector2 newSize = new Vector2(spriteWidth, spriteHeight) * scaleFactor;
        image.rectTransform.sizeDelta = newSize;
        image.rectTransform.anchoredPosition = Vector2.zero; // centers the image
    }

    #endregion

    #region Pause Or Play (Live Player & Background Player in DashBoard)

    ///<summary>
    ///For live player in detail, paused if playing state or replay if paused state to call require
    ///</summary>
    public void Pause_Play_LivePlayer(int action)
    {
        // Case 0 - pause if state is playing
        if (action == 0)
        {
            if (livePlayer.mediaPlayer != null && livePlayer.IsPlaying)
            {
                livePlayer.Pause();
            }
        }
        // Case 1 - replay if state is pause
        else if (action == 1)
        {
            // Resumes only from the Paused state, so a stopped or errored player is left as it is.
            if (livePlayer.mediaPlayer != null && livePlayer.mediaPlayer.State == VLCState.Paused)
            {
                livePlayer.Play();
            }
        }
    }
    // Called when the app is paused (for example, when it goes into the background).
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Pause the player if currently playing.
            wasPlayingBeforePause = (livePlayer != null && livePlayer.IsPlaying);
            if (wasPlayingBeforePause)
            {
                livePlayer.Pause();
            }
        }
        else
        {
            // Resume playback if it was playing before the pause.
            if (wasPlayingBeforePause)
            {
                livePlayer.Play();
            }
        }
    }


    #endregion
}
