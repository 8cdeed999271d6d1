// Stand-in for DOTween's DG.Tweening.Plugins.Options namespace (tween option structs): src imports it but
// uses nothing from it, so it holds only this placeholder.
namespace DG.Tweening.Plugins.Options
{
    internal static class Placeholder
    {
    }
}
