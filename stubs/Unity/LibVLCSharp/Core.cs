// Stand-in for LibVLCSharp 4.x's Core (the VLC Unity asset's binding), handed on to LibVLCSharp 3.8.5.
using Shared = LibVLCSharp.Shared;

namespace LibVLCSharp
{
    public static class Core
    {
        /// <summary>Loads the native libvlc. The asset's folder holds none here: the system libvlc is used.</summary>
        public static void Initialize(string libvlcDirectoryPath = null)
        {
            Shared.Core.Initialize();
        }
    }
}
