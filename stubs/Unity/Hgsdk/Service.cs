// Stand-in for the Honeygain SDK's Service (Hgsdk): starts nothing and pays nothing.
namespace Hgsdk
{
    public static class Service
    {
        public static void Start(string apiKey)
        {
        }

        public static void Stop()
        {
        }
    }
}
