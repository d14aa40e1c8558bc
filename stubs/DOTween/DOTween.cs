// Stand-in for the DOTween library: float tweens that advance on each engine frame step, with the
// settings and callbacks the game calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public enum Ease { Linear, InOutQuad }

    public abstract class Tween
    {
        internal TweenCallback onUpdate, onComplete;
        internal bool speedBased, killed;
        /// <summary>
        /// A tween without SetEase runs linearly in this stub, unlike DOTween, whose default ease
        /// is OutQuad.
        /// </summary>
        internal Ease ease;
        internal float duration, elapsed;
        internal abstract void Apply(float progress);
        internal abstract float Length();
    }

    public abstract class Tweener : Tween { }

    sealed class FloatTweener : Tweener
    {
        internal DOGetter<float> getter;
        internal DOSetter<float> setter;
        internal float from, to;
        bool started;

        /// <summary>Like DOTween, the start value is read on the first update; a speed-based duration is a speed.</summary>
        internal override float Length()
        {
            if (!started) { started = true; from = getter(); if (speedBased) duration = Math.Abs(to - from) / duration; }
            return duration;
        }

        internal override void Apply(float progress) => setter(from + (to - from) * progress);
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            var tween = new FloatTweener { getter = getter, setter = setter, to = endValue, duration = duration };
            tweens.Add(tween);
            return tween;
        }

        public static void KillAll() => tweens.Clear();

        /// <summary>Advances every live tween; called by the engine stand-in's frame step.</summary>
        public static void Step(float deltaTime)
        {
            foreach (var tween in tweens.ToList())
            {
                if (tween.killed) { tweens.Remove(tween); continue; }
                float length = tween.Length();
                tween.elapsed += deltaTime;
                float t = length <= 0 ? 1 : Math.Min(1, tween.elapsed / length);
                tween.Apply(tween.ease == Ease.InOutQuad ? (t < 0.5f ? 2 * t * t : 1 - (2 - 2 * t) * (2 - 2 * t) / 2) : t);
                tween.onUpdate?.Invoke();
                if (t < 1) continue;
                tweens.Remove(tween);
                tween.killed = true;
                tween.onComplete?.Invoke();
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { t.speedBased = isSpeedBased; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        /// <summary>Stops the tween; a null or finished tween is ignored, as in DOTween.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            t.killed = true;
            if (!complete) return;
            t.Length();
            t.Apply(1);
            t.onComplete?.Invoke();
        }
    }
}
