// Stand-in for DOTween (DG.Tweening): tweens that interpolate each frame with their ease, loops and
// OnComplete, on scaled time or, with SetUpdate(true), on unscaled time. The player steps them.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only four of DOTween's eases exist in this stub. OutQuad has no case below and comes from
    /// the default arm, which matches DOTween's default ease.
    /// </summary>
    public enum Ease { OutQuad, OutCubic, OutBounce, InOutSine }

    /// <summary>
    /// Yoyo is the only loop type here, while DOTween also offers Restart and Incremental.
    /// </summary>
    public enum LoopType { Yoyo }

    public abstract class Tween
    {
        internal static readonly List<Tween> active = new List<Tween>();
        internal float duration, elapsed;
        internal Ease ease;
        internal bool unscaled, yoyo;
        internal int loops = 1;
        internal Action onComplete;

        protected Tween() => active.Add(this);

        public void Kill() => active.Remove(this);

        // Sets the tween at a position in its duration.
        internal abstract void Goto(float position);

        internal static void StepAll()
        {
            foreach (Tween t in active.ToArray())
            {
                if (!active.Contains(t)) continue;
                t.elapsed += t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                if (t.loops > 0 && t.elapsed >= t.duration * t.loops)
                {
                    t.Goto(t.duration);
                    active.Remove(t);
                    t.onComplete?.Invoke();
                    continue;
                }
                float position = t.elapsed % t.duration;
                t.Goto(t.yoyo && (int)(t.elapsed / t.duration) % 2 == 1 ? t.duration - position : position);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> m_start;
        private Action<float> m_set;

        // start reads the start value when the tween first moves, and gives the setter of the
        // eased progress.
        internal Tweener(float duration, Func<Action<float>> start)
        {
            this.duration = duration;
            m_start = start;
        }

        internal override void Goto(float position)
        {
            m_set ??= m_start();
            float t = position / duration;
            m_set(ease switch
            {
                Ease.OutCubic => 1 - (1 - t) * (1 - t) * (1 - t),
                Ease.OutBounce => t < 1 / 2.75f ? 7.5625f * t * t
                    : t < 2 / 2.75f ? 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f
                    : t < 2.5f / 2.75f ? 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f
                    : 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f,
                Ease.InOutSine => (1 - MathF.Cos(MathF.PI * t)) / 2,
                _ => 1 - (1 - t) * (1 - t),
            });
        }

        internal static Tweener To<T>(Func<T> getter, Action<T> setter, T endValue, float duration, Func<T, T, float, T> lerp) =>
            new Tweener(duration, () =>
            {
                T start = getter();
                return t => setter(lerp(start, endValue, t));
            });
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> m_tweens = new List<Tween>();

        public Sequence Append(Tween tween)
        {
            tween.Kill();
            m_tweens.Add(tween);
            duration += tween.duration;
            return this;
        }

        internal override void Goto(float position)
        {
            foreach (Tween tween in m_tweens)
            {
                tween.Goto(Math.Clamp(position, 0f, tween.duration));
                if ((position -= tween.duration) < 0f) break;
            }
        }
    }

    public static class DOTween
    {
        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) =>
            Tweener.To(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        public static Sequence Sequence() => new Sequence();
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetUpdate<T>(this T tween, bool isIndependentUpdate) where T : Tween
        {
            tween.unscaled = isIndependentUpdate;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loops = loops;
            tween.yoyo = loopType == LoopType.Yoyo;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            DOTween.To(() => target.alpha, x => target.alpha = x, endValue, duration);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
            Tweener.To(() => target.position, x => target.position = x, endValue, duration, Vector3.Lerp);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Tweener.To(() => target.rotation, x => target.rotation = x, endValue, duration, Quaternion.Lerp);

        public static Tweener DOColor(this TextMeshPro target, Color endValue, float duration) =>
            Tweener.To(() => target.color, x => target.color = x, endValue, duration, Color.Lerp);
    }
}
