// Stand-in for DOTween's Ease: the ease curves src picks (OutQuad is DOTween's default).
namespace DG.Tweening
{
    public enum Ease
    {
        OutQuad,
        OutCubic,
        OutBack
    }
}
