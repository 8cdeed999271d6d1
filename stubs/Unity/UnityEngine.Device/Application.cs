// Stand-in for UnityEngine.Device.Application (the device-simulator-aware Application): the same values.
namespace UnityEngine.Device
{
    public static class Application
    {
        public static string dataPath { get { return UnityEngine.Application.dataPath; } }
    }
}
