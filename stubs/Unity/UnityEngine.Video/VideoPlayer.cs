// Stand-in for Unity's VideoPlayer component (UnityEngine.Video): present in the scene, plays nothing.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
    }
}
