/*
 * Unity component that displays video frames from a native VLC player and passes on its events.
 * OnVLCEvent splits each incoming "type|data" string and raises the matching C# event. Every
 * frame, Update polls the native width, height and pixel pointer. It creates an RGBA32 texture
 * when those dimensions change, copies the pixels into it and shows it vertically flipped on the
 * RawImage. Play stores the URL, while Stop and OnDestroy release the texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VLCPlayer : MonoBehaviour
{
    public string videoUrl = "";
    public bool playOnAwake = true;

    public RawImage displayImage;

    [Header("Cached Texture")]
    private Texture2D _videoTexture;
    private int _textureWidth;
    private int _textureHeight;
    public Texture2D VideoTexture => _videoTexture;

    public event Action OnPlaying;
    public event Action OnPaused;
    public event Action OnStopped;
    public event Action<float> OnBuffering;
    public event Action OnError;
    public event Action OnEndReached;

    // 收到 Native 的事件
    public void OnVLCEvent(string message)
    {
        // For example, "Buffering|42.5" gives type Buffering and data "42.5"; a message with no
        // '|' gets empty data, and unlisted types are ignored.
        var split = message.Split('|');
        string type = split[0];
        string data = split.Length > 1 ? split[1] : "";

        switch (type)
        {
            case "Playing": OnPlaying?.Invoke(); break;
            case "Paused": OnPaused?.Invoke(); break;
            case "Stopped": OnStopped?.Invoke(); break;
            // Invariant culture makes "42.5" parse as 42.5 on any device locale; an empty or
            // non-numeric payload makes float.Parse throw FormatException.
            case "Buffering": OnBuffering?.Invoke(float.Parse(data, System.Globalization.CultureInfo.InvariantCulture)); break;
            case "EndReached": OnEndReached?.Invoke(); break;
        }
    }

    // Track 相關 (iOS 暫不支援 Track 列表，回傳空)
    public enum TrackType { Video, Audio, Text }

    public class TrackInfo
    {
        public int Id;
        public string Name;
    }

    public List<TrackInfo> GetTracks(TrackType type)
    {
        return new List<TrackInfo>();
    }

    public int GetSelectedTrackId(TrackType type)
    {
        return -1;
    }

    public void SetTrack(TrackType type, int trackId)
    {
    }

    void Awake()
    {
        gameObject.name = "VLCPlayer";
    }

    void Start()
    {
    }

    void PlayDelayed()
    {
        Play();
    }

    void Update()
    {
        // Poll for video texture updates
        UpdateVideoTexture();
    }

    void UpdateVideoTexture()
    {
        int width = GetWidth();
        int height = GetHeight();
        IntPtr nativePtr = GetTexturePtr();

        // A zero dimension or null pointer means no frame is ready, so the current texture is left
        // untouched.
        if (width == 0 || height == 0 || nativePtr == IntPtr.Zero)
            return;

        // The texture is rebuilt only when none exists yet or the size changes, for example from
        // 1280x720 to 1920x1080.
        if (_videoTexture == null || _textureWidth != width || _textureHeight != height)
        {
            Debug.Log($"VLC: Creating/Resizing texture to {width}x{height}");
            _textureWidth = width;
            _textureHeight = height;
            _videoTexture = new Texture2D(width, height, TextureFormat.RGBA32, false);
            _videoTexture.filterMode = FilterMode.Bilinear;
            _videoTexture.wrapMode = TextureWrapMode.Clamp;

            if (displayImage != null)
            {
                displayImage.texture = _videoTexture;
                // Standard approach: uvRect = new Rect(0, 1, 1, -1) flips it.
                displayImage.uvRect = new Rect(0, 1, 1, -1);
            }
        }

        // Load raw texture data directly from native buffer
        int size = _textureWidth * _textureHeight * 4;
        if (nativePtr == IntPtr.Zero) return;

        // Copies width*height*4 bytes, since RGBA32 uses 4 bytes per pixel (1920*1080*4 =
        // 8,294,400), and Apply uploads them to the GPU.
        _videoTexture.LoadRawTextureData(nativePtr, size);
        _videoTexture.Apply();
    }

    public void Play(string url = null)
    {
        // A non-empty url replaces videoUrl; null or empty reuses the stored one, and if that is
        // empty too, playback is refused.
        if (!string.IsNullOrEmpty(url))
        {
            videoUrl = url;
        }

        if (string.IsNullOrEmpty(videoUrl))
        {
            Debug.LogError("VLC: Cannot play. URL is empty.");
            return;
        }

        Debug.Log($"VLC: Playing URL: {videoUrl}");
        
        Debug.LogWarning("VLC Player only works on iOS device.");
    }

    public void Pause() { }
    public void Resume() { }
    public void Stop()
    {
        if (_videoTexture != null)
        {
            Destroy(_videoTexture);
            // Clearing the reference lets the next valid frame create a fresh texture.
            _videoTexture = null;
        }
    }

    public void SetVolume(int volume) { }
    public void Seek(float time) { }
    public float GetTime() { return 0; }
    public float GetDuration() { return 0; }

    public int GetWidth() { return 0; }
    public int GetHeight() { return 0; }

    public IntPtr GetTexturePtr()
    {
        return IntPtr.Zero;
    }

    public void SetDisplayImage(RawImage image)
    {
        displayImage = image;
        if (displayImage != null && _videoTexture != null)
        {
            displayImage.texture = _videoTexture;
            // Uses the same flipped uvRect as the creation path, so an image assigned later shows
            // the same orientation.
            displayImage.uvRect = new Rect(0, 1, 1, -1);
        }
    }

    void OnDestroy()
    {
        if (_videoTexture != null)
        {
            Destroy(_videoTexture);
        }
    }
}
