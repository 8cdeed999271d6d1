/*
 * Plays movies and catch-up recordings full screen in the non-iOS VLC player.
 * SetFullScreenMoviePlayer builds a movie address from the open playlist profile and shows a plot,
 * either passed in or fetched from the VOD info request. SetFullScreencatchUpPlayer builds a
 * timeshift address from a listing's start time and length. The opened movie or listing is kept so
 * that RestartStream can reopen it when the frame check sees the picture stop changing.
 * BackFromFSMoviePlayer stops playback, ends the frame check and forgets both.
 */
using System.Globalization;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using Unity.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class FSMoviePlayer : MonoBehaviour
{
    [Header("Detail")]
    [SerializeField]
    private TMP_Text movieName;
    [SerializeField]
    private TMP_Text movieText;
    [SerializeField]
    private TMP_Text moviePlot;

    [Header("Controller")]
    [SerializeField]
    private GameObject controllerObj;
    [SerializeField]
    private TMP_Text timeDuration;
    [SerializeField]
    private Slider seekBar;
    [SerializeField]
    private GameObject trackGroup;
    [SerializeField]
    private TMP_Text aspectRationText;

    [Header("Video Player")]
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

    /// <summary>
    /// Stream id of the open catch-up, reused by RestartStream.
    /// </summary>
    string openCatchupStreamId = string.Empty;
    /// <summary>
    /// RestartStream checks this before the catch-up listing, so the movie wins when both are set.
    /// </summary>
    MovieContentDataClass openMovieContentForFSPlayer;
    EpgDataClass openCatchupEpgData;
    /// <summary>
    /// Mode the next aspect press applies: 0 Fit, 1 Zoom, 2 Fill.
    /// </summary>
    int aspectMode = 0;

    private RenderTexture downsampleRT;
    private int lastHash;
    private float lastFrameTime;

    private void Start()
    {
        // A stream the VLC player cannot open plays in the web player instead.
        VLCPlayer.mediaPlayer.EncounteredError += (sender, e) => DetailManager.Instance.PlayOnWebPlayer(VLCPlayer.mediaPlayer.Media.Mrl, movieName.text);
    }

    /// <summary>
    /// Returns true only while the controller shows. If the track group is open, it closes that
    /// group, restores the controller and returns false.
    /// </summary>
    public bool ReadyToBack()
    {
        if (controllerObj.activeInHierarchy)
        {
            return true;
        }else if (!controllerObj.activeInHierarchy)
        {
            if (trackGroup.activeInHierarchy)
            {
                trackGroup.SetActive(false);
                controllerObj.SetActive(true);
            }
        }
        return false;
    }

    /// <summary>
    /// Resets the texts and seek bar, shows the splash, opens the movie and fills in the plot. A
    /// non-empty plot argument is used as given; an empty one triggers the VOD info request.
    /// </summary>
    public void SetFullScreenMoviePlayer(MovieContentDataClass movieContent, string plot)
    {
        // ----------------------Android / NotIos -------------------------
        VLCPlayer.gameObject.SetActive(true);
        VLCPlayer_iOS.gameObject.SetActive(false);
        // ---------------------------------------------------------------

        this.openMovieContentForFSPlayer = movieContent;

        movieName.text = "";
        movieText.text = "Movie";
        moviePlot.text = "";
        timeDuration.text = "00:00 / 00:00";
        seekBar.value = 0;

        movieName.text = movieContent.name;

        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<RawImage>().texture = splash;

        var profile = ProfileManager.Instance.openPlaylist;
        string playUrl = "";
        if (profile.type == "1" || profile.type == "5")
        {
            // Builds dns/movie/username/password/stream_id.container_extension; for example,
            // stream 7 with extension mkv ends in /7.mkv.
            playUrl = profile.dns + "/movie/" + profile.username + "/" + profile.password + "/" + movieContent.stream_id + "." + movieContent.container_extension;
        }
        else if (profile.type == "4")
        {
            // Other profile types leave playUrl empty, so nothing is opened.
            playUrl = GetAvailableURL(movieContent.links);
        }

        Debug.Log("PlayMovie: " + MaskPassword(playUrl, profile.password));

        if (!string.IsNullOrEmpty(playUrl))
        {
            VLCPlayer.Open(playUrl);
        }

        // Hides the loading screen right after Open, without waiting for video.
        ScreenLoader.IsActive(false);

        if (string.IsNullOrEmpty(plot))
        {
            var movieInfoUrl = SDKTest.BuildURL_GetVodInfo(profile, movieContent.stream_id);
            Debug.Log("ApiCall: " + MaskPassword(movieInfoUrl, profile.password));
            SDKTest.SendApiRequest(movieInfoUrl, SDKTest.RequestType.GET, null, null, null, response =>
            {
                // Reads info.plot from the raw JSON; the error callback blanks the plot instead.
                JObject jsonObj = JObject.Parse(response);
                moviePlot.text = (string)jsonObj["info"]["plot"];
            }, error =>
            {
                Debug.LogError(error);
                moviePlot.text = "";
            });
        }
        else
        {
            moviePlot.text = plot;
        }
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
    /// Returns the first non-null link in the order mkv, m3u8, ts, mp4, avi, divx, or empty when
    /// all are null. The ?? operator skips only null, so an empty mkv string is still returned.
    /// </summary>
    string GetAvailableURL(LinksClass urlList)
    {
        return urlList.mkv ?? urlList.m3u8 ?? urlList.ts ?? urlList.mp4 ?? urlList.avi ?? urlList.divx ?? "";
    }

    /// <summary>
    /// Plays a past program through a timeshift address built from the program's length in minutes,
    /// its start time and the channel's stream id.
    /// </summary>
    public void SetFullScreencatchUpPlayer(EpgDataClass epgData, string streamId)
    {
        // ----------------------Android / NotIos -------------------------
        VLCPlayer.gameObject.SetActive(true);
        VLCPlayer_iOS.gameObject.SetActive(false);
        // ---------------------------------------------------------------

        this.openCatchupEpgData = epgData;
        this.openCatchupStreamId = streamId;
        movieName.text = "";
        movieText.text = "";
        moviePlot.text = "";
        timeDuration.text = "00:00 / 00:00";
        seekBar.value = 0;

        // The title arrives as Base64 text decoded as UTF-8.
        movieName.text = System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(epgData.title));

        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<RawImage>().texture = splash;

        var profile = ProfileManager.Instance.openPlaylist;

        // Whole minutes by integer division; for example, both 5400 and 5430 seconds give "90".
        string duration = ((epgData.stop_timestamp - epgData.start_timestamp) / 60).ToString();
        string timeStr;
        // First tries the ISO form with an offset. AdjustToUniversal converts it to UTC, so
        // T20:30:00+02:00 becomes 18:30.
        if (System.DateTime.TryParseExact(
            epgData.start,
            "yyyy-MM-ddTHH:mm:ssK",
            CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal,
            out var catchUpStartTimeUtc
        ))
        {
            // (2) Format that UTC time in the exact pattern you need
            timeStr = catchUpStartTimeUtc.ToString("yyyy-MM-dd:HH-mm", CultureInfo.InvariantCulture);
        }
        else
        {
            // Text without an offset is formatted unchanged, with no time zone shift. A string
            // matching neither form throws a FormatException.
            var catchUpStartTime = System.DateTime.ParseExact(epgData.start, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            timeStr = catchUpStartTime.ToString("yyyy-MM-dd:HH-mm", CultureInfo.InvariantCulture);
        }

        // Builds dns/timeshift/username/password/minutes/start/stream_id.m3u8, with start written
        // as yyyy-MM-dd:HH-mm.
        string catchUpUrl = profile.dns + "/timeshift/" + profile.username + "/" + profile.password + "/" + duration + "/" + timeStr + "/" + streamId + ".m3u8";
        VLCPlayer.Open(catchUpUrl);

        Debug.Log("PlayCatchUp: " + MaskPassword(catchUpUrl, profile.password));
    }

    /// <summary>
    /// Skips 30 seconds per step; negative steps seek back.
    /// </summary>
    public void Button_MoveBackForward(int steps)
    {
        // VLC time is in milliseconds; for example, steps -2 seeks back 60000 ms from the current
        // position.
        VLCPlayer.SetTime(VLCPlayer.Time + (30 * 1000 * steps));
    }

    /// <summary>
    /// ReadyToBack closes this group again.
    /// </summary>
    public void Button_Track()
    {
        trackGroup.SetActive(true);
        controllerObj.SetActive(false);
    }

    /// <summary>
    /// Cycles Fit, Zoom, Fill the same way as the live player; aspectMode holds the mode the next
    /// press applies.
    /// </summary>
    public void Button_aspectRatio()
    {
        // Cancels any pending hide, so the label stays 2 seconds after the latest press.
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
            // FitInParent keeps a 16:9 box inside the parent.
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
            // Fill keeps the reset stretch with the fitter off.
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
    /// Creates an 8x8 target and checks the video every 10 seconds, starting 10 seconds from now;
    /// the stall window starts now.
    /// </summary>
    private void StartFrameChech()
    {
        downsampleRT = new RenderTexture(8, 8, 0, RenderTextureFormat.ARGB32);
        downsampleRT.Create();
        lastFrameTime = Time.time;
        InvokeRepeating(nameof(CheckFrame), 10f, 10f);
    }

    /// <summary>
    /// Stops the checks and releases the target; late readbacks then find it null and return.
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
    /// the frame to 8x8 and an asynchronous readback hands the pixels to OnReadback.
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

        // For 8x8 this gives x and y from 2 to 5, a centre block of 16 pixels.
        int xMin = w / 4, yMin = h / 4;
        int xMax = 3 * w / 4, yMax = 3 * h / 4;

        // compute the center hash
        int hash = 17;
        for (int y = yMin; y < yMax; y++)
            for (int x = xMin; x < xMax; x++)
            {
                // Pixels arrive row by row, so row y starts at y * w.
                int idx = y * w + x;
                hash = hash * 31 + data[idx].GetHashCode();
            }

        // update your last-change timestamp
        if (hash != lastHash)
        {
            lastHash = hash;
            // The stall test counts from here. With 10-second checks, a frozen picture restarts on
            // the first check more than 30 seconds after its last change.
            lastFrameTime = Time.time;
        }

        // restart if stalled
        if (Time.time - lastFrameTime > 30f)
            RestartStream();
    }

    /// <summary>
    /// Acts only while the device reports network reachability, reopening the movie if one is set,
    /// otherwise the catch-up. The current plot text is passed so the info request is repeated only
    /// when the plot is empty. The hash and clock are reset to give the reopened stream a fresh 30
    /// seconds.
    /// </summary>
    private void RestartStream()
    {
        if (IsInternetAvailable())
        {
            if (openMovieContentForFSPlayer != null)
            {
                Debug.Log("Restart Movie Player");
                SetFullScreenMoviePlayer(openMovieContentForFSPlayer, moviePlot.text);
            }
            else if (openCatchupEpgData != null)
            {
                Debug.Log("Restart Catchup Player");
                SetFullScreencatchUpPlayer(openCatchupEpgData, openCatchupStreamId);
            }
            lastHash = 0;
            lastFrameTime = Time.time;
        }
    }
    bool IsInternetAvailable()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }



    /// <summary>
    /// Stops playback and the frame check, clears the texts, and forgets the movie and catch-up so
    /// that RestartStream has nothing to reopen.
    /// </summary>
    public void BackFromFSMoviePlayer()
    {
        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<RawImage>().texture = splash;
        StopFrameChech();

        movieName.text = "";
        movieText.text = "";
        moviePlot.text = "";
        timeDuration.text = "";
        seekBar.value = 0;
        openMovieContentForFSPlayer = null;
        openCatchupEpgData = null;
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
