// Stand-in for LibVLCSharp 4.x's Media (the VLC Unity asset's binding). 4.x media need no LibVLC, so the
// LibVLCSharp 3.8.5 media is made when the media is given to a player.
using System;
using Shared = LibVLCSharp.Shared;

namespace LibVLCSharp
{
    public class Media : IDisposable
    {
        private readonly Uri uri;
        private readonly string[] options;
        private Shared.Media native;

        public Media(Uri uri, params string[] options)
        {
            this.uri = uri ?? throw new ArgumentNullException(nameof(uri));
            this.options = options ?? new string[0];
        }

        /// <summary>The media's location, as VLC is given it.</summary>
        public string Mrl
        {
            get { return uri.AbsoluteUri; }
        }

        internal Shared.Media Native(Shared.LibVLC libVLC)
        {
            if (native == null) native = new Shared.Media(libVLC, uri, options);
            return native;
        }

        public void Dispose()
        {
            native?.Dispose();
            native = null;
        }
    }
}
