// Stand-in for DOTween's settings and sequence-building extensions
// (DG.Tweening.TweenSettingsExtensions) and its control extensions (DG.Tweening.TweenExtensions).
// Settings return the tween itself, so calls chain; the generic T keeps the caller's type.
using System;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // A setting applies to a live tween; one marked "before start" only until it has started.
        static T Live<T>(T t, Action<T> apply) where T : Tween
        {
            if (t != null && t.active) apply(t);
            return t;
        }

        static T BeforeStart<T>(T t, Action<T> apply) where T : Tween
        {
            if (t != null && t.active && !t.startupDone) apply(t);
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween { return Live(t, x => x.autoKill = autoKillOnCompletion); }

        public static T SetId<T>(this T t, object id) where T : Tween { return Live(t, x => x.id = id); }

        public static T SetTarget<T>(this T t, object target) where T : Tween { return Live(t, x => x.target = target); }

        /// <summary>Loops -1 = infinite. Before start only.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return BeforeStart(t, x => x.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops));
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            return BeforeStart(t.SetLoops(loops), x => x.loopType = loopType);
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { return Live(t, x => x.easeType = ease); }

        /// <summary>Before start only.</summary>
        public static T SetDelay<T>(this T t, float delay) where T : Tween { return BeforeStart(t, x => x.delay = delay < 0f ? 0f : delay); }

        /// <summary>Relative: the end value is added to the start value. Before start only.</summary>
        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { return BeforeStart(t, x => x.isRelative = isRelative); }

        /// <summary>true: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { return Live(t, x => x.isIndependentUpdate = isIndependentUpdate); }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { return Live(t, x => x.onUpdate = action); }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { return Live(t, x => x.onComplete = action); }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { return Live(t, x => x.onKill = action); }

        /// <summary>Plays the tween from endValue to the current value; the target jumps there at once.</summary>
        public static Tweener From(this Tweener t, bool isRelative = false)
        {
            if (t == null || !t.active || t.startupDone) return t;
            t.isFrom = true;
            t.isRelative = isRelative;
            t.DoStartup();
            t.Render(0f, 0, false);
            return t;
        }

        #region Sequences

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null) s.Append(t);
            return s;
        }

        /// <summary>Inserts at the start time of the last tween added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null) s.Join(t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null) s.Insert(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null) s.AppendInterval(interval);
            return s;
        }

        public static Sequence PrependInterval(this Sequence s, float interval)
        {
            if (s != null) s.PrependInterval(interval);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null) s.InsertCallback(s.Duration, callback);
            return s;
        }

        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback)
        {
            if (s != null) s.InsertCallback(atPosition, callback);
            return s;
        }

        #endregion
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.parent == null) t.Play();
            return t;
        }
    }
}
