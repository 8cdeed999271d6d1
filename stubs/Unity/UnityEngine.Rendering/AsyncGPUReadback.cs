// Stand-in for Unity's AsyncGPUReadback (UnityEngine.Rendering): there is no GPU here, so every request
// fails (hasError), as on a device without readback support; the callback runs on the next frame.
using System;
using Unity.Collections;

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        public bool hasError
        {
            get { return true; }
        }

        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            throw new InvalidOperationException("Cannot access the data as it is not available");
        }
    }

    public static class AsyncGPUReadback
    {
        public static AsyncGPUReadbackRequest Request(Texture src, int mipIndex, TextureFormat dstFormat, Action<AsyncGPUReadbackRequest> callback)
        {
            AsyncGPUReadbackRequest request = new AsyncGPUReadbackRequest();
            if (callback != null) Engine.Post(() => callback(request));
            return request;
        }
    }
}
