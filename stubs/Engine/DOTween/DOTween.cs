// Stand-in for DOTween's static DOTween class and its settings/control extensions (no DOTween here):
// every live tween advances once a frame from the engine's frame hook.
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static float timeScale = 1f;
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween()
        {
            EngineHost.OnFrame += Tick;
            EngineHost.OnReset += Clear;
        }

        /// <summary>
        /// Init does nothing in this stub and returns nothing, unlike DOTween, whose Init sets up
        /// its engine and returns an object for further settings. Here, first use of the class
        /// hooks the frame and reset events instead.
        /// </summary>
        public static void Init() { }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, v => v,
                (t, e) => TweenMath.Lerp(t.startValue, t.endValue, e));
        }

        public static TweenerCore<float, float, FloatOptions> To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float current = startValue;
            var tween = To(() => current, x => { current = x; setter(x); }, endValue, duration);
            tween.startValue = startValue;
            tween.startupDone = true;
            return tween;
        }

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return new TweenerCore<Color, Color, ColorOptions>(getter, setter, endValue, duration, v => v,
                (t, e) => TweenMath.Lerp(t.startValue, t.endValue, e));
        }

        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var tween = new TweenerCore<Color, Color, ColorOptions>(getter, setter, new Color(0, 0, 0, endValue), duration, v => v,
                (t, e) =>
                {
                    Color c = t.getter();
                    c.a = TweenMath.Lerp(t.startValue.a, t.endValue.a, e);
                    return c;
                });
            tween.plugOptions.alphaOnly = true;
            return tween;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var found = tweens.Where(t => t.active && t.sequenceParent == null && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId))).ToList();
            foreach (Tween t in found) t.Kill(complete);
            return found.Count;
        }

        public static bool IsTweening(object targetOrId)
        {
            return tweens.Any(t => t.active && (Equals(t.target, targetOrId) || Equals(t.id, targetOrId)));
        }

        internal static void Register(Tween t)
        {
            tweens.Add(t);
        }

        internal static void Unregister(Tween t)
        {
            tweens.Remove(t);
        }

        // Tweens of a target that are not nested in a sequence (the ones filtered calls reach).
        internal static List<Tween> ByTarget(object target)
        {
            return tweens.Where(t => t.active && t.sequenceParent == null && ReferenceEquals(t.target, target)).ToList();
        }

        static void Tick()
        {
            float dt = Time.deltaTime * timeScale;
            foreach (Tween t in tweens.ToArray())
            {
                if (t.active && t.sequenceParent == null) t.Update(dt * t.timeScale);
            }
        }

        static void Clear()
        {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
            timeScale = 1f;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (!t.active || t.sequenceParent != null) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t.active) t.id = id;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t.active) t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!t.active || t.sequenceParent != null) return t;
            t.delay = delay;
            t.elapsedDelay = 0;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            t.MakeFrom();
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.active) t.onStart = action;
            return t;
        }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.active) t.onPlay = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.active) t.onUpdate = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t.active) t.onComplete = action;
            return t;
        }

        public static T OnWaypointChange<T>(this T t, TweenCallback<int> action) where T : Tween
        {
            if (t.active) t.onWaypointChange = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            t.SetPlaying(true);
            return t;
        }

        public static void PlayForward(this Tween t)
        {
            if (!t.active || t.sequenceParent != null) return;
            t.isBackwards = false;
            t.SetPlaying(true);
        }

        public static void SmoothRewind(this Tween t)
        {
            t.SmoothRewind();
        }

        public static void Restart(this Tween t, bool includeDelay = true)
        {
            t.Rewind(includeDelay, true);
        }

        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            t.Rewind(includeDelay, false);
        }

        public static void Complete(this Tween t)
        {
            t.CompleteNow();
        }

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!t.active || t.sequenceParent != null) return;
            if (complete)
            {
                t.CompleteNow();
                if (!t.active) return;
            }
            t.Kill();
        }
    }
}
