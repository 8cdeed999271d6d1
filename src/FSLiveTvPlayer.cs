/*
 * Drives the full-screen live TV view. SetFullScreenPlayer builds a stream address from the open
 * playlist profile, opens it in the non-iOS VLC player and, for most profile types, requests
 * program listings through GetEPGDetail. The listing callback fills in the program texts and the
 * UTC start and stop times. UpdateEpgTime reads those times on each FixedUpdate to move the seek
 * bar, and requests new listings once the program ends. Overlays for the channel list, tracks,
 * program list and category panel replace the controller, and ReadyToBack closes them one at a
 * time. A frame check hashes a downsampled copy of the video and reopens the channel when the
 * picture stops changing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DG.Tweening;
using LibVLCSharp;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class FSLiveTvPlayer : MonoBehaviour
{
    /// <summary>
    /// Channel currently shown. Its stream_id decides whether a late listing answer still applies,
    /// and RestartStream reopens this channel.
    /// </summary>
    [HideInInspector]
    public LiveContentDataClass openLiveContentForFSPlayer;

    [Header("Detail")]
    [SerializeField]
    private TMP_Text chNameText;
    [SerializeField]
    private TMP_Text proNameText;
    [SerializeField]
    private TMP_Text proTimeText;
    [SerializeField]
    private TMP_Text proPlotText;
    [SerializeField]
    private GameObject noEpgFound;
    [SerializeField]
    private Slider seekBar;
    [SerializeField]
    private Image unFavImage;

    [Header("Category Content Scroll")]
    [SerializeField]
    private GameObject contentBtnScrollObj;
    public DetailContentBtnController contentBtnScroll;
    [SerializeField]
    private TMP_Text emptyError;
    [SerializeField]
    private TMP_Text allCategoryButtonText;
    [SerializeField]
    private CanvasGroup contentCanvacGroup;


    [Header("EpgList Scroll")]
    [SerializeField]
    private GameObject epgListScrollObj;
    [SerializeField]
    private EpgListScrollController epgListScroll;

    [Header("Video Player")]
    [SerializeField]
    private GameObject controllerObj;
    [SerializeField]
    private Texture splash;

    // Android / Non-iOS is VLCPlayerExample
    [SerializeField]
    private VLCPlayerExample VLCPlayer;
    [SerializeField]
    private RawImage videoRawImage;

    // iOS build is VLCPlayer
    [SerializeField]
    private VLCPlayer VLCPlayer_iOS;
    [SerializeField]
    private CustomVLCPlayerController VLCPlayer_iOS_Controller;
    [SerializeField]
    private RawImage videoRawImage_iOS;

    [Header("Other Control")]
    [SerializeField]
    private TMP_Text aspectRationText;
    [SerializeField]
    private GameObject trackGroup;


    /// <summary>
    /// Set in Start from the singleton. ChangeCategoryOnFS and SetContentScrollOnFS read
    /// categorizedLive through it, so they rely on Start having run.
    /// </summary>
    DataFetchManager dataFetch;
    /// <summary>
    /// Category id of the list that Button_List shows, matched against category_id in
    /// categorizedLive.
    /// </summary>
    public string openCategoryOnFS = string.Empty;
    /// <summary>
    /// Current and upcoming listings of the open channel, earliest first. Button_Epgs refuses to
    /// open the list while this is empty.
    /// </summary>
    List<EpgDataClass> oneWeekEpgs = new List<EpgDataClass>();
    /// <summary>
    /// Gates UpdateEpgTime; the seek bar moves only while this is true.
    /// </summary>
    bool startTimer = false;
    /// <summary>
    /// Start and stop of the first listing, kept in UTC because they are compared with
    /// DateTime.UtcNow.
    /// </summary>
    DateTime startTime;
    DateTime stopTime;

    /// <summary>
    /// Mode the next aspect press applies: 0 Fit, 1 Zoom, 2 Fill.
    /// </summary>
    int aspectMode = 0;

    /// <summary>
    /// Tiny copy of the video frame that the frame check reads back from the GPU.
    /// </summary>
    private RenderTexture downsampleRT;
    private int lastHash;
    /// <summary>
    /// Time.time of the last hash change; the stall test measures from here.
    /// </summary>
    private float lastFrameTime;

    private void Start()
    {
        dataFetch = DataFetchManager.Instance;
        // A stream the VLC player cannot open plays in the web player instead.
        VLCPlayer.mediaPlayer.EncounteredError += (sender, e) => DetailManager.Instance.PlayOnWebPlayer(VLCPlayer.mediaPlayer.Media.Mrl, chNameText.text);
    }

    void FSLiveToast(string message)
    {
        ToastMessage.ShowToast(message, 2f);
    }

    /// <summary>
    /// Progress is refreshed on the fixed timestep rather than once per rendered frame.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateEpgTime();
    }

    /// <summary>
    /// Returns true only while the controller is showing. Otherwise it closes the first open
    /// overlay, checking the channel list, then tracks, then the program list, brings the
    /// controller back and returns false.
    /// </summary>
    public bool ReadyToBack()
    {
        if (controllerObj.activeInHierarchy)
        {
            return true;
        }else if (!controllerObj.activeInHierarchy)
        {
            if (contentBtnScrollObj.activeInHierarchy)
            {
                // The category panel closes on its own and the channel list under it stays open;
                // the list's canvas group becomes interactable again.
                if (DetailManager.Instance.allCategoryPanel.activeInHierarchy)
                {
                    DetailManager.Instance.allCategoryPanel.SetActive(false);
                    contentCanvacGroup.interactable = true;
                    return false;
                }
                else
                {
                    contentBtnScrollObj.SetActive(false);
                    controllerObj.SetActive(true);
                }
            }
            else if (trackGroup.activeInHierarchy)
            {
                trackGroup.SetActive(false);
                controllerObj.SetActive(true);
            }
            else if (epgListScrollObj.activeInHierarchy)
            {
                epgListScrollObj.SetActive(false);
                controllerObj.SetActive(true);
            }
        }

        return false;
    }

    /// <summary>
    /// Resets the texts and seek bar, shows the splash until video arrives, opens the new stream
    /// and then loads its listings.
    /// </summary>
    public void SetFullScreenPlayer(LiveContentDataClass liveContent)
    {
        // ----------------------Android / NotIos -------------------------
        VLCPlayer.gameObject.SetActive(true);
        VLCPlayer_iOS.gameObject.SetActive(false);
        // ---------------------------------------------------------------

        this.openLiveContentForFSPlayer = liveContent;

        chNameText.text = "";
        proNameText.text = "";
        proTimeText.text = "";
        proPlotText.text = "";
        seekBar.value = 0;

        // The unfav image is visible while the channel is not a favorite; Button_Fav_Unfav flips
        // it the same way.
        unFavImage.enabled = !FavHisManager.Instance.IsFavorite("livetv", openLiveContentForFSPlayer.stream_id);

        // Shows the program area right away; the listing callback or error path hides it again if
        // nothing is found.
        IsDataAvailable(true);
        // Cleared after IsDataAvailable turned it on, so the progress timer does not run against
        // the previous channel's times while the new listings load.
        startTimer = false;

        chNameText.text = liveContent.name;

        // Stops the previous channel before the next one opens, and the splash replaces its last
        // frame on screen.
        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<RawImage>().texture = splash;

        var profile = ProfileManager.Instance.openPlaylist;
        string playUrl = "";
        // StreamFormat 0 selects MPEG-TS; any other value selects HLS (.m3u8).
        string extension = SettingManager.StreamFormat == 0 ? "ts" : "m3u8";

        if (profile.type == "1" || profile.type == "5")
        {
            // Builds dns/live/username/password/stream_id.extension; for example, stream 42 with
            // format 0 ends in /42.ts.
            playUrl = profile.dns + "/live/" + profile.username + "/" + profile.password + "/" + liveContent.stream_id + "." + extension;
        }
        else if (profile.type == "2")
        {
            // For this profile type, stream_id already holds the full address.
            playUrl = liveContent.stream_id;
        }
        else if (profile.type == "4")
        {
            // Prefers the m3u8 link and falls back to ts when m3u8 is null or empty. A null links
            // object gives null, which the empty check below skips.
            playUrl = string.IsNullOrEmpty(liveContent.links?.m3u8) ? liveContent.links?.ts : liveContent.links?.m3u8;
        }

        Debug.Log("PlayLive: " + MaskPassword(playUrl, profile.password));

        // An unknown profile type or a missing link leaves playUrl empty, so nothing is opened,
        // but listings are still requested.
        if (!string.IsNullOrEmpty(playUrl))
        {
            VLCPlayer.Open(playUrl);
        }

        // Full volume when DetailManager's livePlayerVolume flag is set, otherwise muted.
        VLCPlayer.SetVolume(DetailManager.Instance.livePlayerVolume ? 100 : 0);

        // No listings are requested for this type; the no-EPG view shows and the timer stays off.
        if (profile.type == "2")
        {
            IsDataAvailable(false);
            return;
        }

        // get epg detail
        GetEPGDetail(liveContent.stream_id);
    }

    static string MaskPassword(string url, string password)
    {
        if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(password))
        {
            return url;
        }
        return url.Replace(password, "***");
    }

    /// <summary>
    /// Requests listings for a stream and, on success, shows the one airing now or starting soonest
    /// and starts the progress timer. UpdateEpgTime calls this again when that listing ends.
    /// </summary>
    void GetEPGDetail(string currentStreamId)
    {
        var url = SDKTest.BuildURL_GetEPG(ProfileManager.Instance.openPlaylist, currentStreamId);
        SDKTest.SendApiRequest(url, SDKTest.RequestType.GET, null, null, null, response =>
        {
            // A late answer for a channel no longer shown, or after leaving full screen, is dropped.
            if (currentStreamId != openLiveContentForFSPlayer.stream_id || !gameObject.activeInHierarchy)
                return;
            // JsonUtility maps JSON fields onto EpgResponse by name.
            var epgResponse = JsonUtility.FromJson<EpgResponse>(response);
            long now = DateTimeOffset.Now.ToUnixTimeSeconds();
            long oneWeekLater = now + (7 * 24 * 60 * 60); // 7 days in seconds

            // Keeps listings airing at this second plus those starting within the next week,
            // earliest first. Index 0 is therefore the current program, or the next one if nothing
            // airs now.
            oneWeekEpgs = epgResponse.epg_listings
                .Where(e => (now >= e.start_timestamp && now <= e.stop_timestamp) ||
                            (e.start_timestamp > now && e.start_timestamp <= oneWeekLater)) // Future range
                .OrderBy(e => e.start_timestamp)
                .ToList();

            // With nothing in range, the bar is filled and the no-EPG notice shows.
            if (oneWeekEpgs.Count == 0)
            {
                IsDataAvailable(false);
                return;
            }

            // Title and description arrive as Base64 text and are decoded as UTF-8; text that is
            // not valid Base64 makes Convert throw a FormatException.
            proNameText.text = Encoding.UTF8.GetString(Convert.FromBase64String(oneWeekEpgs[0].title));
            proTimeText.text = GetFormattedTime(oneWeekEpgs[0].start_timestamp) + " - " + GetFormattedTime(oneWeekEpgs[0].stop_timestamp);
            proPlotText.text = Encoding.UTF8.GetString(Convert.FromBase64String(oneWeekEpgs[0].description));

            // Stored in UTC to match UpdateEpgTime; only the displayed times are converted to
            // local time.
            startTime = DateTimeOffset.FromUnixTimeSeconds(oneWeekEpgs[0].start_timestamp).UtcDateTime;
            stopTime = DateTimeOffset.FromUnixTimeSeconds(oneWeekEpgs[0].stop_timestamp).UtcDateTime;
            startTimer = true;

            // This also sets startTimer again.
            IsDataAvailable(true);
        }, error =>
        {
            // On a failed request, the program area is hidden and the bar is filled.
            Debug.LogError(error);
            IsDataAvailable(false);
        });
    }

    /// <summary>
    /// Uses device local time on a 12-hour clock; for example, 14:05 local shows as 02:05 PM, with
    /// the AM/PM text taken from the current culture.
    /// </summary>
    static string GetFormattedTime(long unixTimestamp)
    {
        DateTime localTime = ConvertUnixTimestamp(unixTimestamp);
        return localTime.ToString("hh:mm tt"); // 12-hour format with AM/PM
    }

    static DateTime ConvertUnixTimestamp(long unixTimestamp)
    {
        DateTime utcTime = DateTimeOffset.FromUnixTimeSeconds(unixTimestamp).UtcDateTime;
        return utcTime.ToLocalTime(); // Convert to device's local time
    }

    /// <summary>
    /// Sets the bar to the elapsed fraction of the program; for example, a 20:00 to 21:00 program
    /// at 20:15 gives 900 / 3600 = 0.25. Before the start the bar stays at 0. At or after the stop,
    /// the bar fills, fresh listings are requested, and the timer stops until they arrive.
    /// </summary>
    void UpdateEpgTime()
    {
        if (startTimer)
        {
            DateTime now = DateTime.UtcNow;
            if (now >= stopTime)
            {
                seekBar.value = seekBar.maxValue;

                GetEPGDetail(openLiveContentForFSPlayer.stream_id);

                // Keeps this branch from sending another request on every fixed step.
                startTimer = false;
                return;
            }
            else if (now < startTime)
            {
                seekBar.value = 0;
                return;
            }

            float secondsPro = (float)(now - startTime).TotalSeconds;

            seekBar.value = secondsPro / (float)(stopTime - startTime).TotalSeconds;
        }
    }

    /// <summary>
    /// Switches between the program details and the no-EPG notice, and turns the progress timer on
    /// or off with them. Without data, the bar is shown full.
    /// </summary>
    void IsDataAvailable(bool dataAvailable)
    {
        proNameText.transform.parent.gameObject.SetActive(dataAvailable);
        proPlotText.gameObject.SetActive(dataAvailable);
        noEpgFound.SetActive(!dataAvailable);
        startTimer = dataAvailable;
        if (!dataAvailable)
        {
            seekBar.value = 1;
        }
    }

    /// <summary>
    /// Steps to the next or previous category with wraparound and reloads the channel list. With 5
    /// categories, next from index 4 gives 0, and previous from 0 gives (0 - 1 + 5) % 5 = 4. If the
    /// open id is not found, FindIndex gives -1 and next lands on index 0. With no categories,
    /// nothing happens.
    /// </summary>
    public void ChangeCategoryOnFS(bool isNext)
    {
        if (dataFetch.categorizedLive.Count > 0)
        {
            int currentIndex = dataFetch.categorizedLive.FindIndex(c => c.category.category_id == openCategoryOnFS);
            int nextIndex = isNext ? (currentIndex + 1) % dataFetch.categorizedLive.Count : (currentIndex - 1 + dataFetch.categorizedLive.Count) % dataFetch.categorizedLive.Count;

            var selectedCategory = dataFetch.categorizedLive[nextIndex];

            openCategoryOnFS = selectedCategory.category.category_id;
            allCategoryButtonText.text = selectedCategory.category.category_name;

            contentBtnScroll.liveCategoryContent = selectedCategory.content;
            contentBtnScroll.scroller.ReloadData();
        }
    }

    public void SetContentScrollOnFS(string catId)
    {
        openCategoryOnFS = catId;

        var selectedCategory = dataFetch.categorizedLive.FirstOrDefault(c => c.category.category_id == catId);
        allCategoryButtonText.text = selectedCategory.category.category_name;

        contentBtnScroll.liveCategoryContent = selectedCategory.content;
        contentBtnScroll.scroller.ReloadData();

        // The empty message shows only when the chosen category has no channels.
        emptyError.text = contentBtnScroll.liveCategoryContent.Count > 0 ? "" : "No favorite channels found";

        // Picking a category from the panel returns straight to the channel list.
        DetailManager.Instance.allCategoryPanel.SetActive(false);
        contentCanvacGroup.interactable = true;
    }


    /// <summary>
    /// Opens the channel list on the category last shown and hides the controller.
    /// </summary>
    public void Button_List()
    {
        contentBtnScrollObj.SetActive(true);
        SetContentScrollOnFS(openCategoryOnFS);
        controllerObj.SetActive(false);
    }

    public void Button_Record()
    {
        FSLiveToast("Coming soon...");
    }

    public void Button_Lock()
    {
        FSLiveToast("Coming soon...");
    }

    /// <summary>
    /// ReadyToBack closes this group again.
    /// </summary>
    public void Button_Track()
    {
        trackGroup.SetActive(true);
        controllerObj.SetActive(false);
    }

    public void Button_Reminder()
    {
        FSLiveToast("Coming soon...");
    }

    public void Button_Time()
    {
        FSLiveToast("Coming soon...");
    }

    /// <summary>
    /// Cycles Fit, Zoom, Fill on each press; aspectMode holds the mode the next press applies, and the
    /// label hides after 2 seconds.
    /// </summary>
    public void Button_aspectRatio()
    {
        // Cancels any pending hide, so the label stays for a full 2 seconds after the latest
        // press.
        CancelInvoke("OffText");
        // Get the AspectRatioFitter component
        AspectRatioFitter aspectFitter = videoRawImage.GetComponent<AspectRatioFitter>();
        // Every mode starts from a full-parent stretch at scale 1.
        RectTransform rectTransform = videoRawImage.GetComponent<RectTransform>();

        // Disable the AspectRatioFitter to apply manual changes
        aspectFitter.enabled = false;

        // Reset RectTransform
        rectTransform.anchorMin = new Vector2(0, 0);
        rectTransform.anchorMax = new Vector2(1, 1);
        rectTransform.offsetMin = new Vector2(0, 0);
        rectTransform.offsetMax = new Vector2(0, 0);
        rectTransform.localScale = new Vector3(1, 1, 1);

        // Step 1: Fit the video within the parent
        if (aspectMode == 0)
        {
            // FitInParent keeps a 16:9 box inside the parent, leaving bars when the parent has
            // another shape.
            aspectFitter.enabled = true;
            aspectFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
            aspectFitter.aspectRatio = (float)16 / 9;

            aspectMode = 1;
            aspectRationText.text = "Fit";
            Debug.Log("Fit");
        }
        // Step 2: Zoom to fill the parent (Crop edges if needed)
        else if (aspectMode == 1)
        {
            rectTransform.anchorMin = new Vector2(0, 0);
            rectTransform.anchorMax = new Vector2(1, 1);
            // Scales the stretched image by 10% about its pivot, so its edges spill past the
            // parent.
            rectTransform.localScale = new Vector3(1.1f, 1.1f, 1.1f); // Slight zoom for cropping

            aspectMode = 2;
            aspectRationText.text = "Zoom";
            Debug.Log("Zoom");
        }
        // Step 3: Stretch to fill the parent completely
        else if (aspectMode == 2)
        {
            // Fill keeps the reset layout: fitter off, image stretched to the parent whatever the
            // video's shape.
            aspectMode = 0;
            aspectRationText.text = "Fill";
            Debug.Log("fill");
        }

        aspectRationText.gameObject.SetActive(true);
        Invoke("OffText", 2);
    }

    void OffText()
    {
        aspectRationText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Toggles the open channel's favorite state and updates the passed image. Visible list cells
    /// are refreshed so their favorite marks match. Result strings other than added, removed or
    /// error-prefixed are ignored.
    /// </summary>
    public void Button_Fav_Unfav(Image unfav)
    {
        FavHisManager.Instance.ToggleFavorite("livetv", openLiveContentForFSPlayer.stream_id, result =>
        {
            if (result == "added")
            {
                unfav.enabled = false;
                contentBtnScroll.scroller.RefreshActiveCellViews();
                FSLiveToast(SettingManager.GetLocalized("Favorite_Added"));
                Debug.Log("✅ Favorite added and refreshed.");
            }
            else if (result == "removed")
            {
                unfav.enabled = true;
                contentBtnScroll.scroller.RefreshActiveCellViews();
                FSLiveToast(SettingManager.GetLocalized("Favorite_Removed"));
                Debug.Log("❌ Favorite removed and refreshed.");
            }
            else if (result.StartsWith("error"))
            {
                Debug.LogError(result);
            }
        });
    }

    /// <summary>
    /// Opens the program list with the stored listings. With none, it shows a toast and the
    /// controller stays up.
    /// </summary>
    public void Button_Epgs()
    {
        if (oneWeekEpgs.Count == 0)
        {
            FSLiveToast(SettingManager.GetLocalized("No_Epg_Info_Available"));
            return;
        }
        epgListScrollObj.SetActive(true);
        epgListScroll.currentChannelAllEpgs = oneWeekEpgs;
        epgListScroll.scroller.ReloadData();
        controllerObj.SetActive(false);
    }

    /// <summary>
    /// Creates an 8x8 target and checks the video every 10 seconds, starting 10 seconds from now.
    /// Resetting lastFrameTime starts the stall window now.
    /// </summary>
    private void StartFrameChech()
    {
        downsampleRT = new RenderTexture(8, 8, 0, RenderTextureFormat.ARGB32);
        downsampleRT.Create();
        lastFrameTime = Time.time;
        InvokeRepeating(nameof(CheckFrame), 10f, 10f);
    }

    /// <summary>
    /// Stops the checks and releases the target; OnReadback drops any answer that arrives after
    /// this.
    /// </summary>
    private void StopFrameChech()
    {
        CancelInvoke(nameof(CheckFrame));
        if (downsampleRT != null)
        {
            downsampleRT.Release();
            downsampleRT = null;
        }
    }

    /// <summary>
    /// Skips the check while the video texture is missing or not created. Otherwise, Blit scales
    /// the frame into the 8x8 target and an asynchronous GPU readback delivers its pixels to
    /// OnReadback.
    /// </summary>
    void CheckFrame()
    {
        if (VLCPlayer.texture == null || !VLCPlayer.texture.IsCreated())
        {
            Debug.LogWarning("Video RT not ready");
            return;
        }

        // 1) Copy & downsample
        Graphics.Blit(VLCPlayer.texture, downsampleRT);

        // Request array
        AsyncGPUReadback.Request(
          downsampleRT,
          0,
          TextureFormat.RGBA32,
          OnReadback
        );
    }

    private void OnReadback(AsyncGPUReadbackRequest req)
    {
        if (req.hasError)
        {
            Debug.LogWarning("GPU readback failed");
            return;
        }
        // The player was left, and its texture released, before this readback came back.
        if (downsampleRT == null)
            return;

        var data = req.GetData<Color32>(0);
        int w = downsampleRT.width, h = downsampleRT.height;

        // For 8x8 this gives x and y from 2 to 5, a centre block of 4 x 4 = 16 pixels, leaving out
        // the outer ring.
        int xMin = w / 4, yMin = h / 4;
        int xMax = 3 * w / 4, yMax = 3 * h / 4;

        // compute the center hash
        int hash = 17;
        for (int y = yMin; y < yMax; y++)
            for (int x = xMin; x < xMax; x++)
            {
                // Pixels arrive row by row, so row y starts at y * w.
                int idx = y * w + x;
                // Overflow wraps here, since C# arithmetic is unchecked by default; the value is
                // only compared for change.
                hash = hash * 31 + data[idx].GetHashCode();
            }

        // update your last-change timestamp
        if (hash != lastHash)
        {
            lastHash = hash;
            // The stall test below counts from this moment. Because checks run every 10 seconds, a
            // frozen picture restarts on the first check more than 30 seconds after its last
            // change.
            lastFrameTime = Time.time;
        }

        // restart if stalled
        if (Time.time - lastFrameTime > 30f)
            RestartStream();
    }

    /// <summary>
    /// Reopens the channel only while the device reports network reachability; otherwise the next
    /// check tries again. The hash and clock are reset so the reopened stream gets a fresh 30
    /// seconds.
    /// </summary>
    private void RestartStream()
    {
        if (IsInternetAvailable())
        {
            SetFullScreenPlayer(openLiveContentForFSPlayer);
            lastHash = 0;
            lastFrameTime = Time.time;
        }
    }
    bool IsInternetAvailable()
    {
        // This reports only whether a network route exists, not whether the stream server answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Stops playback and clears the texts. Clearing startTimer stops UpdateEpgTime from moving the
    /// bar or requesting listings.
    /// </summary>
    public void BackFromFullScreen()
    {
        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<RawImage>().texture = splash;

        startTimer = false;
        chNameText.text = "";
        proNameText.text = "";
        proTimeText.text = "";
        proPlotText.text = "";
        seekBar.value = 0;
    }

    /// <summary>
    /// Records at pause whether video was playing, so returning to the foreground resumes only
    /// playback that the pause stopped.
    /// </summary>
    private bool wasPlayingBeforePause;

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // App going into background
            wasPlayingBeforePause = VLCPlayer != null && VLCPlayer.IsPlaying;
            if (wasPlayingBeforePause)
            {
                VLCPlayer.Pause();
            }
        }
        else
        {
            // App returning to foreground
            if (wasPlayingBeforePause)
            {
                VLCPlayer.Play();
            }
        }
    }
}
