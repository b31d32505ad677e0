// Stand-in for DOTween: float tweens moved from their start value to their end value frame by frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public class Tweener
    {
        internal Action<float> setter;
        internal float from, to, duration, elapsed;

        public void Kill(bool complete = false)
        {
            if (DOTween.tweens.Remove(this) && complete)
            {
                setter(to);
            }
        }

        internal bool Step()
        {
            elapsed += Time.deltaTime;
            // Moves linearly, unlike DOTween, whose default ease is OutQuad.
            setter(from + (to - from) * Math.Min(1, elapsed / duration));
            return elapsed >= duration;
        }
    }

    public static class DOTween
    {
        internal static List<Tweener> tweens = new List<Tweener>();

        static DOTween()
        {
            Engine.frame += () => tweens.RemoveAll(t => t.Step());
        }

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            var t = new Tweener { setter = setter, from = getter(), to = endValue, duration = duration };
            tweens.Add(t);
            return t;
        }

        public static int KillAll(bool complete = false)
        {
            int count = tweens.Count;
            foreach (Tweener t in tweens.ToArray())
            {
                t.Kill(complete);
            }
            return count;
        }

        public static int TotalPlayingTweens()
        {
            return tweens.Count;
        }
    }
}
