/*
 * Drives an on-screen control bar for a VLCPlayer. Player events only set the _is* flags, and
 * Update reads them every frame to toggle the play/pause buttons, buffering loader and error
 * overlay and to move the seek bar and time text. The seek slider holds a 0–1 fraction of the
 * duration; while it is dragged the per-frame updates stop, and releasing it seeks. The tracks
 * button builds a menu of video, audio and subtitle tracks, and picking one sets it on the player
 * and rebuilds the menu. At end of playback control passes to whichever full-screen player
 * DetailManager has active.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using LibVLCSharp;
using TMPro;
using System.Collections.Generic;
using UnityEngine.EventSystems;


public class CustomVLCPlayerController : MonoBehaviour
{
    [SerializeField] VLCPlayer vlcPlayer;

    public TMP_Text timeText;
    public Slider seekSlider;
    [Header("Extra Controls")]
    public Button playButton;
    public Button pauseButton;
    public Button stopButton;
    public Button volumeButton; // Button to enable or disable volume bar
    public Slider volumeBar; // Volume bar controlled by the button
    public GameObject bufferingLoader;  // Buffering loader
    public GameObject playError; //Play Error
    [Header("Tracks")]
    public Button tracksButton;   // Button to open selected tracks
    public GameObject tracksButtonsGroup; // Track buttons group
    public GameObject trackButtonPrefab; // Reference to the track button prefab
    public GameObject trackLabelPrefab; // Reference to the track label prefab

    /// <summary>
    /// True only while the user drags the seek slider, so UpdateSeekBar does not overwrite the
    /// handle mid-drag.
    /// </summary>
    public bool _isDraggingSlider = false;
    public bool _isBuffering = false;
    public bool _isError = false;
    public bool _isPlaying = false; // Track play state
    public bool _isPause = false; // Track play state

    // Subscribe to the events when the object is enabled
    private void OnEnable()
    {
        if (vlcPlayer != null)
        {
            vlcPlayer.OnPlaying += HandleOnPlaying;
            vlcPlayer.OnPaused += HandleOnPaused;
            vlcPlayer.OnStopped += HandleOnStopped;
            vlcPlayer.OnBuffering += HandleOnBuffering;
            vlcPlayer.OnError += HandleOnError;
            vlcPlayer.OnEndReached += HandleOnEndReached;
        }
    }

    // Unsubscribe from the events when the object is disabled
    private void OnDisable()
    {
        if (vlcPlayer != null)
        {
            vlcPlayer.OnPlaying -= HandleOnPlaying;
            vlcPlayer.OnPaused -= HandleOnPaused;
            vlcPlayer.OnStopped -= HandleOnStopped;
            vlcPlayer.OnBuffering -= HandleOnBuffering;
            vlcPlayer.OnError -= HandleOnError;
            vlcPlayer.OnEndReached -= HandleOnEndReached;
        }
    }

    void Start()
    {
        // Configure slider events
        if (seekSlider != null)
        {
            // Reuses an EventTrigger already on the slider and appends the drag entries to it.
            EventTrigger trigger = seekSlider.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = seekSlider.gameObject.AddComponent<EventTrigger>();
            }

            EventTrigger.Entry onDragBegin = new EventTrigger.Entry();
            onDragBegin.eventID = EventTriggerType.BeginDrag;
            onDragBegin.callback.AddListener((data) => { _isDraggingSlider = true; });
            trigger.triggers.Add(onDragBegin);

            EventTrigger.Entry onDragEnd = new EventTrigger.Entry();
            onDragEnd.eventID = EventTriggerType.EndDrag;
            onDragEnd.callback.AddListener((data) =>
            {
                _isDraggingSlider = false;
                // Converts the 0–1 slider value back to a time: at 0.25 of a 3600 duration the
                // player seeks to 900.
                vlcPlayer.Seek(seekSlider.value * vlcPlayer.GetDuration());
            });
            trigger.triggers.Add(onDragEnd);
        }

        // Add button click listeners
        if (playButton != null) playButton.onClick.AddListener(ResumeVideo);
        if (pauseButton != null) pauseButton.onClick.AddListener(PauseVideo);
        if (stopButton != null) stopButton.onClick.AddListener(StopVideo);
        if (volumeButton != null) volumeButton.onClick.AddListener(() =>
        {
            if (volumeBar != null) volumeBar.gameObject.SetActive(!volumeBar.gameObject.activeSelf);
        });
        if (tracksButton != null) tracksButton.onClick.AddListener(SetupTrackButtons);

        // Configure volume bar
        if (volumeBar != null)
        {
            volumeBar.onValueChanged.AddListener(SetVolume);
            volumeBar.gameObject.SetActive(false); // Hide volume bar initially
        }

        // Sets the first button state from playOnAwake; from the first Update on, _isPlaying
        // decides.
        UpdatePlayPauseButton(vlcPlayer.playOnAwake);
    }

    void Update()
    {
        UpdateSeekBar();
        UpdatePlayPauseButton(_isPlaying); // Update button visibility based on play state

        if (bufferingLoader != null)
            bufferingLoader.SetActive(_isBuffering);

        if (playError != null)
            playError.SetActive(_isError && !_isBuffering);
    }

    private void UpdateSeekBar()
    {
        if (!_isDraggingSlider && !_isBuffering)
        {
            float currentTime = vlcPlayer.GetTime();
            float totalDuration = vlcPlayer.GetDuration();

            if (timeText != null)
            {
                // GetTime and GetDuration are taken as seconds and scaled to milliseconds for
                // FormatTime, so 3725.4 becomes 3725400 ms and shows as 01:02:05.
                timeText.text = $"{FormatTime((long)(currentTime * 1000))} / {FormatTime((long)(totalDuration * 1000))}";
            }

            // The duration check avoids dividing by zero; the slider keeps its last value until a
            // duration is known.
            if (seekSlider != null && totalDuration > 0)
            {
                seekSlider.value = currentTime / totalDuration;
            }
        }
    }

    private string FormatTime(long ms)
    {
        var timeSpan = TimeSpan.FromMilliseconds(ms);
        // TimeSpan.Hours runs 0–23 without days, so 25 hours shows as 01:00:00.
        return $"{timeSpan.Hours:D2}:{timeSpan.Minutes:D2}:{timeSpan.Seconds:D2}";
    }

    private void UpdatePlayPauseButton(bool playing)
    {
        if (pauseButton != null)
        {
            // Exactly one of the two buttons is visible: pause while playing, play otherwise.
            pauseButton.gameObject.SetActive(playing);
        }
        if (playButton != null)
        {
            playButton.gameObject.SetActive(!playing);
        }
    }

    private void SetupTrackButtons()
    {
        // Ensure the tracks group and menu are active
        if (tracksButtonsGroup == null || trackButtonPrefab == null || trackLabelPrefab == null)
        {
            return;
        }
        

        // Clear existing track buttons
        foreach (Transform child in tracksButtonsGroup.transform)
        {
            // Destroy takes effect at the end of the frame, so the old buttons still sit in the
            // group while the new ones are created.
            Destroy(child.gameObject);
        }

        // Create buttons for video, audio, and subtitle tracks
        SetupTrackGroup(VLCPlayer.TrackType.Video, "Video Tracks");
        SetupTrackGroup(VLCPlayer.TrackType.Audio, "Audio Tracks");
        SetupTrackGroup(VLCPlayer.TrackType.Text, "Subtitle Tracks");
    }

    private void SetupTrackGroup(VLCPlayer.TrackType type, string label)
    {
        List<VLCPlayer.TrackInfo> tracks = vlcPlayer.GetTracks(type);
        if (tracks.Count == 0) return;

        // Create a label for the track category
        GameObject labelObj = Instantiate(trackLabelPrefab, tracksButtonsGroup.transform);
        labelObj.GetComponentInChildren<TMP_Text>().text = label;

        // Create buttons for each track in the category
        foreach (VLCPlayer.TrackInfo track in tracks)
        {
            GameObject trackButtonObj = Instantiate(trackButtonPrefab, tracksButtonsGroup.transform);
            Button trackButton = trackButtonObj.GetComponent<Button>();
            trackButtonObj.GetComponentInChildren<TMP_Text>().text = track.Name;

            // Check if the current track matches and update the check color
            int selectedTrackId = vlcPlayer.GetSelectedTrackId(type);
            // A prefab with a second child gets its check mark at GetChild(1).GetChild(0), shown
            // only for the selected track id; prefabs without one skip this.
            if (trackButtonObj.transform.childCount > 1)
            {
                trackButtonObj.transform.GetChild(1).GetChild(0).gameObject.SetActive(track.Id == selectedTrackId);
            }
            trackButton.onClick.AddListener(() =>
            {
                // The lambda captures this iteration's track and the type, so each button sets its
                // own track; the menu is then rebuilt to move the check mark.
                vlcPlayer.SetTrack(type, track.Id);
                SetupTrackButtons(); // Refresh buttons to update check colors
            });
        }
    }

    #region BUTTON EVENTS

    // Event Handlers
    private void HandleOnPlaying()
    {
        _isPlaying = true;
        _isPause = false;
        _isBuffering = false;
        _isError = false;
    }

    private void HandleOnPaused()
    {
        _isPause = true;
        _isPlaying = false;
    }

    private void HandleOnStopped()
    {
        _isPlaying = false;
        _isBuffering = false;
        _isPause = false;
    }

    private void HandleOnBuffering(float cache)
    {
        // Any cache value below 100 counts as buffering; reaching 100 clears it.
        _isBuffering = cache < 100;
    }

    private void HandleOnError()
    {
        _isPlaying = false;
        _isPause = false;
        _isBuffering = false;
        // Clearing _isBuffering as well lets Update show the error overlay on the next frame.
        _isError = true;
    }

    private void HandleOnEndReached()
    {
        _isPlaying = false;
        _isPause = false;
        _isBuffering = false;
        _isError = false;

        // The two checks are independent, so if both full-screen players were active both would be
        // told.
        if (DetailManager.Instance.fsMoviePlayer.gameObject.activeInHierarchy)
        {
            Debug.Log("VideoEnd From VLC_iOS: Movie/CatchUp");
            DetailManager.Instance.BackFromFSMoviePlayer();
        }
        if (DetailManager.Instance.fsSeriesPlayer.gameObject.activeInHierarchy)
        {
            Debug.Log("VideoEnd From VLC_iOS: Series");
            DetailManager.Instance.fsSeriesPlayer.EpisodeEndReached();
        }
    }

    // Button Functions
    public void PauseVideo()
    {
        vlcPlayer.Pause();
    }

    public void ResumeVideo()
    {
        vlcPlayer.Resume();
    }

    public void StopVideo()
    {
        vlcPlayer.Stop();
    }

    public void SetVolume(float vol)
    {
        // The cast truncates, so a slider value of 0.456 becomes volume 45 and 1 becomes 100.
        vlcPlayer.SetVolume((int)(vol * 100));
    }
    #endregion
}
