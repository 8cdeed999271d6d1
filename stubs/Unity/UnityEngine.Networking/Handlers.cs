// Stand-in for Unity's UploadHandlerRaw and DownloadHandlerBuffer.
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class UploadHandler
    {
        public byte[] data { get; protected set; }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
        }
    }

    public abstract class DownloadHandler
    {
        private byte[] received;

        public byte[] data { get { return received; } }

        public string text
        {
            get { return received != null && received.Length > 0 ? Encoding.UTF8.GetString(received) : ""; }
        }

        /// <summary>Takes the whole body on the loop thread.</summary>
        internal void Receive(byte[] body)
        {
            received = body;
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
    }
}
