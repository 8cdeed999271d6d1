// Stand-in for the VLC Unity asset's example player component (VLCPlayerExample): plays through the
// LibVLCSharp stand-in; the texture is made once VLC knows the video size (no pixels are drawn).
using System;
using System.IO;
using LibVLCSharp;
using UnityEngine;

public class VLCPlayerExample : MonoBehaviour
{
    /// <summary>One LibVLC for all players, as the asset keeps it.</summary>
    public static LibVLC libVLC;

    public MediaPlayer mediaPlayer;

    /// <summary>The video frame texture, of the video size; null until VLC knows the size.</summary>
    public RenderTexture texture = null;

    public bool IsPlaying
    {
        get { return mediaPlayer != null && mediaPlayer.IsPlaying; }
    }

    /// <summary>Playback position in milliseconds.</summary>
    public long Time
    {
        get { return mediaPlayer != null ? mediaPlayer.Time : 0; }
    }

    private void Awake()
    {
        CreateMediaPlayer();
    }

    private void Update()
    {
        if (mediaPlayer == null || texture != null) return;
        uint width = 0;
        uint height = 0;
        if (mediaPlayer.Size(0, ref width, ref height) && width > 0 && height > 0)
        {
            texture = new RenderTexture((int)width, (int)height, 0, RenderTextureFormat.ARGB32);
            texture.Create();
        }
    }

    private void OnDestroy()
    {
        if (mediaPlayer == null) return;
        mediaPlayer.Stop();
        mediaPlayer.Media?.Dispose();
        mediaPlayer.Dispose();
        mediaPlayer = null;
    }

    /// <summary>Opens a URL or a file path and plays it.</summary>
    public void Open(string path)
    {
        CreateMediaPlayer();
        Media old = mediaPlayer.Media;
        string trimmed = path.Trim();
        Uri uri = trimmed.Contains("://") ? new Uri(trimmed) : new Uri(Path.GetFullPath(trimmed));
        mediaPlayer.Media = new Media(uri);
        old?.Dispose();
        Play();
    }

    public void Play()
    {
        mediaPlayer?.Play();
    }

    public void Pause()
    {
        mediaPlayer?.Pause();
    }

    public void Stop()
    {
        mediaPlayer?.Stop();
        if (texture != null) texture.Release();
        texture = null;
    }

    /// <summary>Seeks to the time in milliseconds.</summary>
    public void SetTime(long time)
    {
        mediaPlayer?.SetTime(time);
    }

    /// <summary>Sets the volume in percent, 0 mutes.</summary>
    public void SetVolume(int volume = 100)
    {
        mediaPlayer?.SetVolume(volume);
    }

    private void CreateMediaPlayer()
    {
        if (mediaPlayer != null) return;
        if (libVLC == null)
        {
            Core.Initialize(Application.dataPath);
            libVLC = new LibVLC(false);
        }
        mediaPlayer = new MediaPlayer(libVLC);
    }
}
