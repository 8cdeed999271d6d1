// Stand-in for DOTween's Tweener: takes its target's value from where it is when the tween starts to the
// end value over the duration (eased), then sets the exact end value. Killed when its target is destroyed.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public sealed class Tweener
    {
        private readonly UnityEngine.Object target;
        private readonly float duration;
        private readonly Action begin;
        private readonly Action<float> apply;
        private readonly Action finish;
        private bool started;
        private float elapsed;

        internal Ease ease = Ease.OutQuad;

        internal Tweener(UnityEngine.Object target, float duration, Action begin, Action<float> apply, Action finish)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
            this.apply = apply;
            this.finish = finish;
            TweenManager.Add(this);
        }

        /// <summary>Advances the tween by one frame; false once it is complete or killed.</summary>
        internal bool Update(float deltaTime)
        {
            if (target == null) return false;
            if (!started)
            {
                started = true;
                begin();
            }
            elapsed += deltaTime;
            if (elapsed >= duration)
            {
                finish();
                return false;
            }
            apply(TweenManager.Evaluate(ease, elapsed / duration));
            return true;
        }
    }
}
