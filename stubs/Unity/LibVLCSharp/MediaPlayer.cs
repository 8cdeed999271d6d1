// Stand-in for LibVLCSharp 4.x's MediaPlayer and VLCState (the VLC Unity asset's binding), handed on to
// LibVLCSharp 3.8.5. Its events, raised on VLC threads, run on the loop thread.
using System;
using UnityEngine;
using Shared = LibVLCSharp.Shared;

namespace LibVLCSharp
{
    public enum VLCState
    {
        NothingSpecial = 0,
        Opening = 1,
        Buffering = 2,
        Playing = 3,
        Paused = 4,
        Stopped = 5,
        Stopping = 6,
        Error = 7
    }

    public class MediaPlayer : IDisposable
    {
        private readonly LibVLC libVLC;
        private readonly Shared.MediaPlayer native;
        private Media media;

        public MediaPlayer(LibVLC libVLC)
        {
            this.libVLC = libVLC;
            native = new Shared.MediaPlayer(libVLC.native);
            native.EncounteredError += (sender, e) => Engine.Post(() => EncounteredError?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Raised when VLC meets an error, e.g. a media it cannot open.</summary>
        public event EventHandler<EventArgs> EncounteredError;

        public Media Media
        {
            get { return media; }
            set
            {
                media = value;
                native.Media = value?.Native(libVLC.native);
            }
        }

        public bool IsPlaying
        {
            get { return native.IsPlaying; }
        }

        public VLCState State
        {
            get
            {
                switch (native.State)
                {
                    case Shared.VLCState.Opening: return VLCState.Opening;
                    case Shared.VLCState.Buffering: return VLCState.Buffering;
                    case Shared.VLCState.Playing: return VLCState.Playing;
                    case Shared.VLCState.Paused: return VLCState.Paused;
                    case Shared.VLCState.Stopped:
                    case Shared.VLCState.Ended: return VLCState.Stopped;
                    case Shared.VLCState.Error: return VLCState.Error;
                    default: return VLCState.NothingSpecial;
                }
            }
        }

        /// <summary>Playback position in milliseconds, -1 when nothing plays.</summary>
        public long Time
        {
            get { return native.Time; }
        }

        public bool Play()
        {
            return native.Play();
        }

        public void Pause()
        {
            native.Pause();
        }

        public void Stop()
        {
            native.Stop();
        }

        public void SetTime(long time)
        {
            native.Time = time;
        }

        /// <summary>Sets the volume in percent (0 mutes); true on success.</summary>
        public bool SetVolume(int volume)
        {
            native.Volume = volume;
            return native.Volume == volume;
        }

        /// <summary>The video size of track num, false while no video is known.</summary>
        public bool Size(uint num, ref uint px, ref uint py)
        {
            return native.Size(num, ref px, ref py);
        }

        public void Dispose()
        {
            native.Dispose();
        }
    }
}
