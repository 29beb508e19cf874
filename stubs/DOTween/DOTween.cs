// Replacement for DOTween (DG.Tweening): a small tween engine of its own. Tweens interpolate over the
// frames of the engine stand-in's frame driver, loop, ease and call OnComplete at their end.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    /// <summary>
    /// Only two of DOTween's eases, and tweens here start Linear, while DOTween's default ease is
    /// OutQuad.
    /// </summary>
    public enum Ease { Linear, OutCubic }

    /// <summary>
    /// DOTween's LoopType.Incremental is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        internal object target;
        internal float duration, elapsed;
        internal Ease ease = Ease.Linear;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal Action<float> apply;
        internal bool killed;

        internal static T Start<T>(T tween, object target, float duration, Action<float> apply) where T : Tween
        {
            tween.target = target;
            tween.duration = duration;
            tween.apply = apply;
            running.Add(tween);
            return tween;
        }

        internal static void UpdateAll(float deltaTime)
        {
            foreach (Tween t in running.ToArray())
                if (!t.killed)
                    t.Step(deltaTime);
            running.RemoveAll(t => t.killed);
        }

        internal static int Kill(object target)
        {
            int count = 0;
            foreach (Tween t in running)
                if (t.target == target && !t.killed)
                {
                    t.killed = true;
                    count++;
                }
            return count;
        }

        void Step(float deltaTime)
        {
            elapsed += deltaTime;
            int loop = duration > 0 ? (int)(elapsed / duration) : int.MaxValue;
            bool done = loops >= 0 && loop >= loops;
            float p = done ? 1 : (elapsed - loop * duration) / duration;
            if (done)
                loop = loops - 1;
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
                p = 1 - p;
            apply(ease == Ease.OutCubic ? 1 - (1 - p) * (1 - p) * (1 - p) : p);
            if (done)
            {
                killed = true;
                onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween { }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return Tween.Start(new Tweener(), target, duration, p => target.position = start + (endValue - start) * p);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            Vector3 start = target.localScale;
            return Tween.Start(new Tweener(), target, duration, p => target.localScale = start + (Vector3.one * endValue - start) * p);
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 start = target.anchoredPosition;
            return Tween.Start(new Tweener(), target, duration, p => target.anchoredPosition = start + (endValue - start) * p);
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            Color s = target.color;
            return Tween.Start(new Tweener(), target, duration, p => target.color = new Color(
                s.r + (endValue.r - s.r) * p, s.g + (endValue.g - s.g) * p, s.b + (endValue.b - s.b) * p, s.a + (endValue.a - s.a) * p));
        }

        /// <summary>
        /// Lacks DOTween's optional complete argument, so a call that passes true does not compile
        /// against this stub.
        /// </summary>
        public static int DOKill(this Component target) { return Tween.Kill(target); }
    }
}
