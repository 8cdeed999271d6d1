// Stand-in for Nfynt's WebGL video player component (NVideoPlayer): present in the scene, plays nothing.
using UnityEngine;

namespace Nfynt
{
    public class NVideoPlayer : MonoBehaviour
    {
    }
}
