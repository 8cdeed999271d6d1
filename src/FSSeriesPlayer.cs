/*
 * Plays a list of series episodes full screen through a VLC player, with currentVideoIndex
 * pointing into playSeriesEpisodes. SetFullScreenSeriesPlayer stores the list and start index and
 * then calls PlayNext, which resets the detail text and controls, builds a stream URL from the
 * open playlist and opens it. The end of an episode, the next and previous buttons, and a stall
 * restart all change or keep the index and then go back through PlayNext. ReadyToBack and
 * BackFromFSSeriesPlayer handle leaving: the first closes the track panel before allowing back,
 * and the second stops playback and clears the state. A frame check can sample the video texture
 * every ten seconds and reopen the stream when the centre of the picture stops changing.
 */
using UnityEngine;
using UnityEngine.Video;
using TMPro;
using System.Collections.Generic;
using System.IO;
using SimpleSQL;

public class FSSeriesPlayer : MonoBehaviour
{
    [Header("Detail")]
    [SerializeField] private TMP_Text episodeName;
    [SerializeField] private TMP_Text episodePlot;

    [Header("Controller")]
    [SerializeField] private GameObject controllerObj;

    [SerializeField] private TMP_Text timeDuration;
    [SerializeField] private UnityEngine.UI.Slider seekBar;

    [SerializeField] private GameObject trackGroup;
    [SerializeField] private TMP_Text aspectRationText;
    [Header("Video Player")]
    [SerializeField] private Texture splash;
    [SerializeField] private VLCPlayerExample VLCPlayer;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImage;
    [SerializeField] private VLCPlayer VLCPlayer_iOS;
    [SerializeField] private CustomVLCPlayerController VLCPlayer_iOS_Controller;
    [SerializeField] private UnityEngine.UI.RawImage videoRawImage_iOS;

    /// <summary>
    /// Shared by PlayNext, the navigation buttons and the error handler in Start, which passes it
    /// to the web player along with the list.
    /// </summary>
    [SerializeField] private int currentVideoIndex = 0;
    int aspectMode;
    List<EpisodeDataClass> playSeriesEpisodes = new List<EpisodeDataClass>();

    void Start()
    {
        // An episode the VLC player cannot open plays in the web player instead, which builds its URL.
        VLCPlayer.mediaPlayer.EncounteredError += (sender, e) => DetailManager.Instance.PlayOnWebPlayer(null, null, playSeriesEpisodes, currentVideoIndex);
    }

    #region FS Series Toast
    void FSSeriesToast(string message)
    {
        ToastMessage.ShowToast(message, 2);
    }
    #endregion

    public bool ReadyToBack()
    {
        // Back is allowed only while the controls are showing; if the track panel is open instead,
        // the first back press swaps it for the controls and returns false, and if neither is
        // showing it returns false.
        if (controllerObj.activeInHierarchy) return true;
        else if (!controllerObj.activeInHierarchy && trackGroup.activeInHierarchy)
        {
            trackGroup.SetActive(false);
            controllerObj.SetActive(true);
            return false;
        }
        else return false;
    }


    /// <summary>
    /// startIndex must be a valid index into playingEpisodes, because PlayNext indexes the list without a
    /// bounds check.
    /// </summary>
    public void SetFullScreenSeriesPlayer(List<EpisodeDataClass> playingEpisodes, int startIndex)
    {
        // Both fields are set before PlayNext because it reads them; only the non-iOS VLC object
        // is activated.
        currentVideoIndex = startIndex;
        playSeriesEpisodes = playingEpisodes;
        VLCPlayer.gameObject.SetActive(true);
        VLCPlayer_iOS.gameObject.SetActive(false);
        PlayNext();
    }


    void PlayNext()
    {
        episodeName.text = "";
        episodePlot.text = "";

        // Progress is reset so the previous episode's time doesn't show before the new media
        // reports its own.
        timeDuration.text = "00:00 / 00:00";
        seekBar.value = 0;
        EpisodeDataClass itemDetail = playSeriesEpisodes[currentVideoIndex];
        episodeName.text = itemDetail.title;
        episodePlot.text = itemDetail.info.plot;

        // Stops the current media and shows the splash texture until frames of the new episode
        // arrive.
        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = splash;

        PlaylistDataClass playlist = ProfileManager.Instance.openPlaylist;
        string url = "";
        // Types "1" and "5" build the path
        // {dns}/series/{username}/{password}/{id}.{container_extension}, and type "4" takes a link
        // from the episode itself; any other type leaves url empty, so nothing opens and the
        // splash stays up.
        if(playlist.type == "1" || playlist.type == "5") 
        {
            url = playlist.dns + "/series/" + playlist.username + "/" + playlist.password + "/" + itemDetail.id + "." + itemDetail.container_extension;
        }
        else if (playlist.type == "4") 
        {
            url = GetAvailableURL(itemDetail.links);
        }
        if (!string.IsNullOrEmpty(url))
        {
            VLCPlayer.Open(url);
        }
        Debug.Log("PlayEpisode: " + itemDetail.id);
    }
    string GetAvailableURL(LinksClass urlList)
    {
        // Returns the first non-null link in the order mkv, m3u8, ts, mp4, avi, divx; the ??
        // operator skips only null, so an empty mkv string is returned as it is; if all are null,
        // the empty result makes PlayNext skip Open.
        return urlList.mkv ?? urlList.m3u8 ?? urlList.ts ?? urlList.mp4 ?? urlList.avi ?? urlList.divx ?? "";
    }
    public void EpisodeEndReached()
    {
        OnVideoEnded();
    }

    void OnVideoEnded()
    {
        Debug.Log("Episode EndReached");

        // 다음 비디오로 이동
        currentVideoIndex++;

        // The index is advanced before the test: with 3 episodes, ending index 2 gives 3, 3 <= 2
        // fails and the player goes back; with a single episode it always goes back.
        if (playSeriesEpisodes.Count > 1 && currentVideoIndex <= playSeriesEpisodes.Count - 1)
        {
            PlayNext();
        }
        else
        {
            DetailManager.Instance.BackFromFSSeriesPlayer();
        }
    }
    public void Button_NextAndPerviousEpisode(int step)
    {
        // step is +1 or -1 from the buttons; the index only changes once the target has been
        // checked against both ends.
        int nextVideoIndex = currentVideoIndex + step;
        // At index 0 with step -1 the target is -1, so only the toast shows and playback is
        // untouched.
        if (nextVideoIndex < 0)
        {
            FSSeriesToast(SettingManager.GetLocalized("No_Previous_Episode"));
            return;
        }
        if (nextVideoIndex >= playSeriesEpisodes.Count)
        {
            FSSeriesToast(SettingManager.GetLocalized("No_Next_Episode"));
            return;
        }
        currentVideoIndex += step;
        PlayNext();
    }
    public void Button_MoveBackForward(int steps)
    {
        // Skips 30 seconds per step; the time is in milliseconds, so steps = -1 rewinds by
        // 30000.
        VLCPlayer.SetTime(VLCPlayer.Time + (30000 * steps));
    }
    /// <summary>
    /// ReadyToBack reverses this swap.
    /// </summary>
    public void Button_Track()
    {
        trackGroup.SetActive(true);
        controllerObj.SetActive(false);
    }


    /// <summary>
    /// The aspectMode field cycles Fit → Zoom → Fill. It holds the next mode, so the label shows the mode
    /// just applied. Each press first clears the fitter and stretches the rect, and that cleared
    /// state is the Fill mode.
    /// </summary>
    public void Button_aspectRatio()
    {
        // Cancels a pending OffText from an earlier press so the new label gets its full 2
        // seconds.
        CancelInvoke("OffText");
        var aspectRatioFilter = videoRawImage.GetComponent<UnityEngine.UI.AspectRatioFitter>();
        var rawImageRect = videoRawImage.GetComponent<RectTransform>();

        aspectRatioFilter.enabled = false;

        // Stretches the image to its parent with zero offsets and unit scale, the base every mode
        // starts from.
        rawImageRect.anchorMin = new Vector2(0f, 0f);
        rawImageRect.anchorMax = new Vector2(1f, 1f);
        rawImageRect.offsetMin = new Vector2(0, 0);
        rawImageRect.offsetMax = new Vector2(0, 0);
        rawImageRect.localScale = new Vector3(1, 1, 1);

        if (aspectMode == 0)
        {
            aspectRatioFilter.enabled = true;
            aspectRatioFilter.aspectMode = UnityEngine.UI.AspectRatioFitter.AspectMode.FitInParent;
            // With the fitter on, the image keeps a 16:9 shape inside the parent, leaving bars
            // where the parent's shape differs.
            aspectRatioFilter.aspectRatio = 16f / 9f;

            aspectMode = 1;
            aspectRationText.text = "Fit";
            Debug.Log("Fit");
        }
        else if (aspectMode == 1)
        {
            rawImageRect.anchorMin = new Vector2(0f, 0f);
            rawImageRect.anchorMax = new Vector2(1f, 1f);
            // A scale of 1.1 grows the stretched image 10% past the parent's edges, so its borders
            // are cut off.
            rawImageRect.localScale = new Vector3(1.1f, 1.1f, 1.1f);

            aspectMode = 2;
            aspectRationText.text = "Zoom";
            Debug.Log("Zoom");
        }
        else if (aspectMode == 2)
        {
            // Nothing more is set here, so the stretched base state from above is what shows.
            aspectMode = 0;
            aspectRationText.text = "Fill";
            Debug.Log("fill");
        }
        aspectRationText.gameObject.SetActive(true);


        Invoke("OffText", 2f);
    }

    void OffText()
    {
        aspectRationText.gameObject.SetActive(false);

    }


    /// <summary>
    /// State for the stall check: an 8x8 target to shrink frames into, the hash of the last sampled
    /// centre, and the time it last changed.
    /// </summary>
    private RenderTexture downsampleRT;
    private int lastHash;
    private float lastFrameTime;

    private void StartFrameChech()
    {
        // At 8x8 the readback is only 64 pixels.
        downsampleRT = new RenderTexture(8, 8, 0, RenderTextureFormat.ARGB32);
        downsampleRT.Create();

        lastFrameTime = Time.time;

        // The first check runs 10 seconds after start, then one every 10 seconds.
        InvokeRepeating(nameof(CheckFrame), 10.0f, 10.0f);
    }

    private void StopFrameChech()
    {
        // Setting the texture to null afterwards lets an OnReadback still in flight notice the
        // stop.
        CancelInvoke(nameof(CheckFrame));

        if (downsampleRT != null)
        {
            downsampleRT.Release();
            downsampleRT = null;
        }
    }

    private void CheckFrame()
    {
        if (VLCPlayer.texture == null || !VLCPlayer.texture.IsCreated())
        {
            Debug.LogWarning("Video RT not ready");
            return;
        }
        // 축소된 프레임 (RenderTexture)
        Graphics.Blit(VLCPlayer.texture, downsampleRT);

        // Readback 요청
        UnityEngine.Rendering.AsyncGPUReadback.Request(downsampleRT, 0, TextureFormat.RGBA32, OnReadback);
    }

    private void OnReadback(UnityEngine.Rendering.AsyncGPUReadbackRequest req)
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

        int width = downsampleRT.width;
        int height = downsampleRT.height;

        // For 8x8 this gives x and y from 2 up to 5, so the centre 4x4 block of 16 pixels is
        // hashed and the border is left out.
        int startX = width / 4;
        int endX = 3 * width / 4;
        int startY = height / 4;
        int endY = 3 * height / 4;

        // A 17/31 rolling hash; it can overflow, which wraps under C#'s default unchecked
        // arithmetic.
        int hash = 17;

        for (int y = startY; y < endY; y++)
        {
            int rowOffset = y * width;
            for (int x = startX; x < endX; x++)
            {
                int index = rowOffset + x;
                hash = hash * 31 + data[index].GetHashCode();
            }
        }

        if (hash != lastHash)
        {
            lastHash = hash;
            lastFrameTime = Time.time;
        }

        // With checks 10 seconds apart, a picture that last changed at one check passes 30 seconds
        // only at the fourth check after it, about 40 seconds later.
        if (Time.time - lastFrameTime > 30f) RestartStream();
    }

    private void RestartStream()
    {
        // When no network is reachable, lastFrameTime is left as it is, so the next check tries
        // again.
        if (IsInternetAvailable())
        {
            // Reopens the same episode, since the index is unchanged; the reset gives the new
            // stream a fresh 30 seconds.
            PlayNext();
            lastHash = 0;
            lastFrameTime = Time.time;
        }
        
    }

    private bool IsInternetAvailable()
    {
        // Reachability says only that some network is available, not that the stream server
        // answers.
        return Application.internetReachability != NetworkReachability.NotReachable;
    }


    public void BackFromFSSeriesPlayer()
    {
        VLCPlayer.Stop();
        VLCPlayer.gameObject.GetComponent<UnityEngine.UI.RawImage>().texture = splash;


        episodeName.text = "";
        episodePlot.text = "";
        timeDuration.text = "00:00 / 00:00";
        seekBar.value = 0f;


        currentVideoIndex = 0;

        // The field refers to the list passed to SetFullScreenSeriesPlayer, so clearing it also
        // empties that caller's list.
        playSeriesEpisodes.Clear();
    }


    private bool wasPlayingBeforePause;
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Remembered on pause so that resuming restarts only a video that was playing, and one
            // the user had paused stays paused.
            wasPlayingBeforePause = VLCPlayer != null && VLCPlayer.IsPlaying;
            if (wasPlayingBeforePause)
            {
                VLCPlayer.Pause();
            }
        }
        else
        {
            if (wasPlayingBeforePause)
            {
                VLCPlayer.Play();
            }
        }
    }
}
