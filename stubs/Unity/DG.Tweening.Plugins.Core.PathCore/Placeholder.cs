// Stand-in for DOTween's DG.Tweening.Plugins.Core.PathCore namespace (path tweens): src imports it but
// uses nothing from it, so it holds only this placeholder.
namespace DG.Tweening.Plugins.Core.PathCore
{
    internal static class Placeholder
    {
    }
}
