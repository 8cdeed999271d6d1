// Stand-in for DOTween's internal TweenManager and EaseManager: runs the live tweens once a frame (after
// Update) and evaluates the ease curves.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal static class TweenManager
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();
        private static bool hooked;

        internal static void Add(Tweener t)
        {
            if (!hooked)
            {
                hooked = true;
                Engine.FrameUpdate += Update;
            }
            tweens.Add(t);
        }

        private static void Update()
        {
            float deltaTime = Time.deltaTime;
            foreach (Tweener t in tweens.ToArray())
            {
                bool alive;
                try
                {
                    alive = t.Update(deltaTime);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    alive = false;
                }
                if (!alive) tweens.Remove(t);
            }
        }

        internal static float Evaluate(Ease ease, float t)
        {
            float u = 1f - t;
            switch (ease)
            {
                case Ease.OutCubic:
                    return 1f - u * u * u;
                case Ease.OutBack:
                    const float s = 1.70158f;
                    return 1f - (s + 1f) * u * u * u + s * u * u;
                // Any other ease, Linear included, runs here as OutQuad, unlike DOTween, which
                // gives each ease its own curve.
                default:
                    return 1f - u * u;
            }
        }
    }
}
