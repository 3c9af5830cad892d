// Stand-in for the Spine runtime's AnimationState, AnimationStateData and TrackEntry (namespace
// Spine, 3.7/3.8 API as the game calls it; no pose is applied). Each track holds its current
// TrackEntry (and entries queued after it); Update moves track time on, and Apply fires, through
// an event queue as Spine does, the entry's Event keys and Complete (each loop, or once at the
// end) to the state's handlers. No mixing: a replaced entry ends at once.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class AnimationStateData
    {
        readonly SkeletonData skeletonData;

        public AnimationStateData(SkeletonData skeletonData)
        {
            if (skeletonData == null) throw new ArgumentNullException(nameof(skeletonData), "skeletonData cannot be null.");
            this.skeletonData = skeletonData;
        }

        public SkeletonData SkeletonData => skeletonData;
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        /// <summary>The length given to an animation that the skeleton data does not name.</summary>
        public const float PlainAnimationDuration = 1f;

        static readonly Animation EmptyAnimation = new Animation("<empty>", new ExposedList<Timeline>(), 0f);

        enum EventType { Complete, Event }

        struct QueuedEvent
        {
            public EventType type;
            public TrackEntry entry;
            public Event e;
        }

        readonly AnimationStateData data;
        readonly ExposedList<TrackEntry> tracks = new ExposedList<TrackEntry>();
        readonly List<QueuedEvent> queue = new List<QueuedEvent>();
        readonly Dictionary<string, Animation> plainAnimations = new Dictionary<string, Animation>();
        bool draining;
        float timeScale = 1f;

        public AnimationState(AnimationStateData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data), "data cannot be null.");
            this.data = data;
        }

        /// <summary>Multiplies the delta time of every track.</summary>
        public float TimeScale
        {
            get { return timeScale; }
            set { timeScale = value; }
        }

        #region Setting animations

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, FindOrPlain(animationName), loop);
        }

        /// <summary>Plays the animation now on the track, ending what was there and what was queued after it.</summary>
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            ExpandToIndex(trackIndex);
            TrackEntry entry = NewTrackEntry(animation, loop);
            tracks.Items[trackIndex] = entry;
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, FindOrPlain(animationName), loop, delay);
        }

        /// <summary>
        /// Queues the animation after the track's last entry. It starts delay seconds after that
        /// entry starts; a delay of 0 or less counts from where that entry ends (or its next loop ends).
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException(nameof(animation), "animation cannot be null.");
            TrackEntry last = ExpandToIndex(trackIndex);
            if (last != null)
            {
                while (last.next != null) last = last.next;
            }
            TrackEntry entry = NewTrackEntry(animation, loop);
            if (last == null)
            {
                tracks.Items[trackIndex] = entry;
            }
            else
            {
                last.next = entry;
                if (delay <= 0f)
                {
                    float duration = last.AnimationEnd - last.AnimationStart;
                    if (duration != 0f)
                    {
                        if (last.loop) delay += duration * (1 + (int)(last.TrackTime / duration));
                        else delay += Math.Max(duration, last.TrackTime);
                    }
                    else
                    {
                        delay = last.TrackTime;
                    }
                }
            }
            entry.Delay = delay;
            return entry;
        }

        /// <summary>Plays the empty animation; it leaves the track after mixDuration.</summary>
        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            TrackEntry entry = SetAnimation(trackIndex, EmptyAnimation, false);
            entry.TrackEnd = mixDuration;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < tracks.Count ? tracks.Items[trackIndex] : null;
        }

        /// <summary>Ends the animations on every track.</summary>
        public void ClearTracks()
        {
            tracks.Clear();
        }

        // An animation the data does not name gets a plain one of the default length.
        Animation FindOrPlain(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName), "animationName cannot be null.");
            Animation animation = data.SkeletonData.FindAnimation(animationName);
            if (animation != null) return animation;
            if (!plainAnimations.TryGetValue(animationName, out animation))
            {
                animation = new Animation(animationName, new ExposedList<Timeline>(), PlainAnimationDuration);
                plainAnimations.Add(animationName, animation);
            }
            return animation;
        }

        TrackEntry ExpandToIndex(int index)
        {
            if (index < 0) throw new ArgumentOutOfRangeException(nameof(index), "index must be >= 0.");
            while (tracks.Count <= index) tracks.Add(null);
            return tracks.Items[index];
        }

        TrackEntry NewTrackEntry(Animation animation, bool loop)
        {
            return new TrackEntry
            {
                Animation = animation,
                loop = loop,
                AnimationStart = 0f,
                AnimationEnd = animation.Duration,
                TrackEnd = float.MaxValue,
                TimeScale = 1f,
                trackLast = -1f
            };
        }

        #endregion

        #region Frame loop

        /// <summary>Moves every track's time on by delta (times TimeScale and the entry's TimeScale).</summary>
        public void Update(float delta)
        {
            delta *= timeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null) continue;
                float currentDelta = delta * current.TimeScale;
                if (current.Delay > 0f)
                {
                    current.Delay -= currentDelta;
                    if (current.Delay > 0f) continue;
                    currentDelta = -current.Delay;
                    current.Delay = 0f;
                }
                TrackEntry next = current.next;
                if (next != null)
                {
                    // The queued entry starts once the current one has played for its delay.
                    float nextTime = current.trackLast - next.Delay;
                    if (nextTime >= 0f)
                    {
                        next.Delay = 0f;
                        next.TrackTime += current.TimeScale == 0f ? 0f : (nextTime / current.TimeScale + delta) * next.TimeScale;
                        current.TrackTime += currentDelta;
                        current.next = null;
                        tracks.Items[i] = next;
                        continue;
                    }
                }
                else if (current.trackLast >= current.TrackEnd)
                {
                    // Past its track end with nothing queued: the track is cleared.
                    tracks.Items[i] = null;
                    continue;
                }
                current.TrackTime += currentDelta;
            }
        }

        /// <summary>Fires the events and completions the tracks passed since the last Apply.</summary>
        public bool Apply(Skeleton skeleton)
        {
            if (skeleton == null) throw new ArgumentNullException(nameof(skeleton), "skeleton cannot be null.");
            bool applied = false;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks.Items[i];
                if (current == null || current.Delay > 0f) continue;
                applied = true;
                QueueEvents(current, current.trackLast, current.TrackTime);
                current.trackLast = current.TrackTime;
            }
            Drain();
            return applied;
        }

        // Events keyed in (last, time] of each loop, Complete at each loop's end (or once, at the
        // end, when not looping). last is -1 before the first Apply, so keys at 0 fire then.
        void QueueEvents(TrackEntry entry, float last, float time)
        {
            float duration = entry.AnimationEnd - entry.AnimationStart;
            List<Event> keys = EventKeys(entry.Animation);
            if (duration <= 0f)
            {
                if (last < 0f) QueueKeys(entry, keys, -1f, 0f);
                if (entry.loop || last < entry.AnimationEnd) Enqueue(EventType.Complete, entry);
                return;
            }
            if (!entry.loop)
            {
                if (last >= duration) return;
                QueueKeys(entry, keys, last, Math.Min(time, duration));
                if (time >= duration) Enqueue(EventType.Complete, entry);
                return;
            }
            if (time <= last) return;
            int firstLoop = last < 0f ? 0 : (int)Math.Floor(last / duration);
            int lastLoop = (int)Math.Floor(time / duration);
            for (int loop = firstLoop; loop <= lastLoop; loop++)
            {
                float from = loop == firstLoop && last >= 0f ? last - loop * duration : -1f;
                float to = loop == lastLoop ? time - loop * duration : duration;
                QueueKeys(entry, keys, from, to);
                if (loop < lastLoop) Enqueue(EventType.Complete, entry);
            }
        }

        void QueueKeys(TrackEntry entry, List<Event> keys, float from, float to)
        {
            foreach (Event e in keys)
            {
                if (e.Time > from && e.Time <= to) queue.Add(new QueuedEvent { type = EventType.Event, entry = entry, e = e });
            }
        }

        static List<Event> EventKeys(Animation animation)
        {
            List<Event> keys = new List<Event>();
            ExposedList<Timeline> timelines = animation.Timelines;
            for (int i = 0; i < timelines.Count; i++)
            {
                if (timelines.Items[i] is EventTimeline et) keys.AddRange(et.Events);
            }
            keys.Sort((a, b) => a.Time.CompareTo(b.Time));
            return keys;
        }

        #endregion

        #region Event queue

        void Enqueue(EventType type, TrackEntry entry)
        {
            queue.Add(new QueuedEvent { type = type, entry = entry });
        }

        // Delivers the queued events in order; events queued by a handler are delivered after.
        void Drain()
        {
            if (draining) return;
            draining = true;
            try
            {
                for (int i = 0; i < queue.Count; i++)
                {
                    QueuedEvent q = queue[i];
                    TrackEntry entry = q.entry;
                    if (q.type == EventType.Complete) Complete?.Invoke(entry);
                    else Event?.Invoke(entry, q.e);
                }
            }
            finally
            {
                queue.Clear();
                draining = false;
            }
        }

        #endregion
    }

    /// <summary>One animation playing (or queued) on a track.</summary>
    public class TrackEntry
    {
        internal TrackEntry next;
        internal bool loop;
        internal float trackLast;

        public Animation Animation { get; internal set; }

        /// <summary>Seconds to wait before the entry starts.</summary>
        public float Delay { get; set; }
        /// <summary>Seconds the entry has played (scaled by its TimeScale).</summary>
        public float TrackTime { get; set; }
        /// <summary>Track time at which the entry leaves the track.</summary>
        public float TrackEnd { get; set; }
        public float TimeScale { get; set; }
        public float AnimationStart { get; set; }
        public float AnimationEnd { get; set; }

        public override string ToString() => Animation == null ? "<none>" : Animation.Name;
    }
}
