// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, ShortcutExtensions46): the DO* methods
// src calls, and the SetEase setting (TweenSettingsExtensions).
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration,
                () => start = target.localScale,
                p => target.localScale = start + (endValue - start) * p,
                () => target.localScale = endValue);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = Vector2.zero;
            return new Tweener(target, duration,
                () => start = target.anchoredPosition,
                p => target.anchoredPosition = start + (endValue - start) * p,
                () => target.anchoredPosition = endValue);
        }

        public static Tweener SetEase(this Tweener t, Ease ease)
        {
            t.ease = ease;
            return t;
        }
    }
}
