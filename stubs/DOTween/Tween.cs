// Stand-in for DOTween's tween types (DG.Tweening.Tween, Tweener, Sequence): a tween moves its
// value over its duration with an ease, after an optional delay, for a number of loops
// (Restart/Yoyo/Incremental, -1 infinite), and fires its callbacks on the way. Root tweens are
// advanced by DOTween's runtime component on the frame loop; nested ones by their Sequence.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Easing;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public object target;

        internal bool active = true;
        internal bool isPlaying = true;
        internal bool isComplete;
        internal bool startupDone;
        internal bool autoKill = DOTween.defaultAutoKill;
        internal bool isIndependentUpdate;
        internal bool isRelative;
        internal bool isFrom;
        internal Sequence parent;

        internal float delay;
        internal float elapsedDelay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal float easeOvershoot = 1.70158f;
        internal float easePeriod;

        // The current cycle (0 .. loops-1) and the time within it (0 .. Duration).
        internal int cycle;
        internal float position;
        // Extra incremental loops given by an Incremental parent sequence.
        internal int inheritedIncLoops;

        internal TweenCallback onUpdate, onComplete, onKill;

        /// <summary>The length of one cycle, without delay.</summary>
        internal abstract float Duration { get; }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : Duration * loops;

        internal float FullPosition => cycle * Duration + position;

        /// <summary>Reads the start values (first time the tween is reached).</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at the given (already yoyo-mapped) time within a cycle.</summary>
        internal abstract void Render(float cycleTime, int incLoops, bool fireInternal);

        /// <summary>Called when a new cycle begins (after the previous one ended).</summary>
        internal virtual void BeginCycle() { }

        internal void DoStartup()
        {
            if (startupDone) return;
            startupDone = true;
            Startup();
        }

        internal bool TargetDestroyed()
        {
            return target is UnityEngine.Object uo && uo == null;
        }

        /// <summary>Runs a callback as DOTween's safe mode does: an exception is logged, not thrown.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogWarning("DOTween: an error inside a tween callback was taken care of: " + e);
            }
        }

        /// <summary>Advances a root tween by dt seconds (delay first).</summary>
        internal void Advance(float dt)
        {
            if (!active || !isPlaying || isComplete) return;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoFull(FullPosition + dt, true);
            if (active && isComplete)
            {
                isPlaying = false;
                if (autoKill) Kill(false);
            }
        }

        /// <summary>
        /// Moves to the given time from the tween's first cycle start (delay excluded), rendering
        /// each crossed cycle end, and fires OnUpdate/OnComplete.
        /// fireInternal false skips a sequence's own inserted callbacks (a jump, as Complete does).
        /// </summary>
        internal void GotoFull(float to, bool fireInternal)
        {
            if (!active) return;
            DoStartup();

            float d = Duration;
            bool wasComplete = isComplete;
            if (d <= 0f)
            {
                // Nothing to animate: each call finishes one cycle (all of them when loops are finite).
                int target = loops < 0 ? cycle + 1 : loops;
                while (active && !isComplete)
                {
                    position = 0f;
                    RenderCycle(fireInternal);
                    if (!active) return;
                    if (loops >= 0 && cycle + 1 >= target) { isComplete = true; break; }
                    cycle++;
                    BeginCycle();
                    if (loops < 0) break;
                }
            }
            else
            {
                float total = FullDuration;
                if (to > total) to = total;
                if (to < 0f) to = 0f;
                if (to >= FullPosition)
                {
                    while (true)
                    {
                        float cycleEnd = (cycle + 1) * d;
                        if (to < cycleEnd)
                        {
                            position = to - cycle * d;
                            RenderCycle(fireInternal);
                            break;
                        }
                        position = d;
                        RenderCycle(fireInternal);
                        if (!active) return;
                        if (loops >= 0 && cycle + 1 >= loops)
                        {
                            isComplete = true;
                            break;
                        }
                        cycle++;
                        position = 0f;
                        BeginCycle();
                        if (!active) return;
                    }
                }
                else
                {
                    isComplete = false;
                    while (true)
                    {
                        float cycleStart = cycle * d;
                        if (to >= cycleStart || cycle == 0)
                        {
                            position = to - cycleStart;
                            RenderCycle(fireInternal);
                            break;
                        }
                        position = 0f;
                        RenderCycle(fireInternal);
                        if (!active) return;
                        cycle--;
                        position = d;
                    }
                }
            }
            if (!active) return;
            Fire(onUpdate);
            if (!active) return;
            if (isComplete && !wasComplete)
            {
                Fire(onComplete);
            }
        }

        void RenderCycle(bool fireInternal)
        {
            float d = Duration;
            float t = loopType == LoopType.Yoyo && cycle % 2 == 1 ? d - position : position;
            int inc = (loopType == LoopType.Incremental ? cycle : 0) + inheritedIncLoops;
            Render(t, inc, fireInternal);
        }

        /// <summary>Eased fraction for a time within the cycle.</summary>
        internal float Eased(float cycleTime)
        {
            return EaseManager.Evaluate(easeType, cycleTime, Duration, easeOvershoot, easePeriod);
        }

        internal void Kill(bool complete)
        {
            if (!active) return;
            if (complete)
            {
                Complete();
                if (!active) return;
            }
            active = false;
            isPlaying = false;
            DOTween.RemoveActive(this);
            OnKilled();
            Fire(onKill);
        }

        internal virtual void OnKilled() { }

        internal void Complete()
        {
            if (!active || loops < 0 || isComplete) return;
            elapsedDelay = delay;
            GotoFull(FullDuration, false);
            if (active && isComplete)
            {
                isPlaying = false;
                if (autoKill && parent == null) Kill(false);
            }
        }

        internal void Play()
        {
            if (!active || isPlaying || isComplete) return;
            isPlaying = true;
        }

        internal void Pause()
        {
            if (!active || !isPlaying) return;
            isPlaying = false;
        }

        internal void Rewind()
        {
            if (!active) return;
            isPlaying = false;
            elapsedDelay = 0f;
            if (startupDone) GotoFull(0f, false);
            cycle = 0;
            position = 0f;
            isComplete = false;
            OnRewound();
        }

        internal virtual void OnRewound() { }

        internal void Restart()
        {
            if (!active) return;
            Rewind();
            isPlaying = true;
        }
    }

    /// <summary>A tween of one value: the start value is read when the tween starts.</summary>
    public class Tweener : Tween
    {
        readonly float duration;
        internal Action<Tweener> startup;
        internal Action<float, int> apply;

        internal Tweener(float duration)
        {
            this.duration = duration < 0f ? 0f : duration;
            easeType = DOTween.defaultEaseType;
        }

        internal override float Duration => duration;

        internal override void Startup()
        {
            startup?.Invoke(this);
        }

        internal override void Render(float cycleTime, int incLoops, bool fireInternal)
        {
            if (TargetDestroyed()) return;
            try
            {
                apply(Eased(cycleTime), incLoops);
            }
            catch (Exception e)
            {
                // DOTween's safe mode: a tween whose target or field is gone is killed.
                UnityEngine.Debug.LogWarning("DOTween: a tween's target or field is missing, the tween is killed: " + e.Message);
                Tween root = this;
                while (root.parent != null) root = root.parent;
                root.Kill(false);
            }
        }
    }

    /// <summary>A timeline of tweens, intervals and callbacks, played as one tween.</summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float time;
            public Tween tween;
            public TweenCallback callback;
        }

        readonly List<Item> items = new List<Item>();
        float duration;
        float lastInsertTime;
        // The last rendered timeline position; below 0 = before the start, so callbacks at 0 fire.
        float lastPos = -1f;

        internal Sequence()
        {
            easeType = Ease.Linear;
        }

        internal override float Duration => duration;

        internal override void Startup()
        {
            items.Sort((a, b) => a.time.CompareTo(b.time));
        }

        bool CanAdd(Tween t)
        {
            if (!active || startupDone) return false;
            if (t == null) return true;
            return t.active && t.parent == null && t != this;
        }

        internal void Insert(float atPosition, Tween t)
        {
            if (!CanAdd(t) || t == null) return;
            DOTween.RemoveActive(t);
            t.parent = this;
            t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            // Stable ordering by time: insertion order is kept among equal times.
            items.Add(new Item { time = atPosition, tween = t });
            lastInsertTime = atPosition;
            float end = atPosition + t.delay + t.FullDuration;
            if (end > duration) duration = end;
        }

        internal void Append(Tween t)
        {
            Insert(duration, t);
        }

        internal void Join(Tween t)
        {
            Insert(lastInsertTime, t);
        }

        internal void AppendInterval(float interval)
        {
            if (!CanAdd(null)) return;
            duration += interval;
        }

        internal void PrependInterval(float interval)
        {
            if (!CanAdd(null)) return;
            Shift(interval);
        }

        void Shift(float by)
        {
            foreach (Item i in items) i.time += by;
            duration += by;
            lastInsertTime += by;
        }

        internal void InsertCallback(float atPosition, TweenCallback callback)
        {
            if (!CanAdd(null)) return;
            items.Add(new Item { time = atPosition, callback = callback });
            if (atPosition > duration) duration = atPosition;
        }

        internal override void BeginCycle()
        {
            if (loopType == LoopType.Yoyo) return;
            // Restart and Incremental: the nested tweens go back to their start silently.
            for (int i = items.Count - 1; i >= 0; i--)
            {
                Tween t = items[i].tween;
                if (t != null && t.startupDone)
                {
                    t.inheritedIncLoops = loopType == LoopType.Incremental ? cycle : 0;
                    t.GotoFull(0f, false);
                    t.isComplete = false;
                }
            }
            lastPos = -1f;
        }

        internal override void Render(float cycleTime, int incLoops, bool fireInternal)
        {
            float to = duration <= 0f ? 0f : duration * Eased(cycleTime);
            float from = lastPos;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    Item item = items[i];
                    if (item.callback != null)
                    {
                        if (fireInternal && item.time > from && item.time <= to) Fire(item.callback);
                    }
                    else
                    {
                        Tween t = item.tween;
                        float local = to - item.time;
                        if (local < 0f && !t.startupDone) continue;
                        GotoNested(t, local, incLoops, fireInternal);
                    }
                    if (!active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    Item item = items[i];
                    if (item.callback != null)
                    {
                        if (fireInternal && item.time >= to && item.time < from) Fire(item.callback);
                    }
                    else if (item.tween.startupDone)
                    {
                        GotoNested(item.tween, to - item.time, incLoops, fireInternal);
                    }
                    if (!active) return;
                }
            }
            lastPos = to;
        }

        void GotoNested(Tween t, float local, int incLoops, bool fireInternal)
        {
            if (!t.active) return;
            float inner = local - t.delay;
            if (inner < 0f)
            {
                if (!t.startupDone) return;
                inner = 0f;
            }
            t.inheritedIncLoops = incLoops;
            float full = t.FullDuration;
            if (inner > full) inner = full;
            if (t.startupDone && inner == t.FullPosition && (t.isComplete || inner < full)) return;
            t.GotoFull(inner, fireInternal);
        }

        internal override void OnRewound()
        {
            lastPos = -1f;
        }

        internal override void OnKilled()
        {
            foreach (Item i in items)
            {
                if (i.tween != null)
                {
                    i.tween.active = false;
                    i.tween.isPlaying = false;
                }
            }
        }
    }
}
