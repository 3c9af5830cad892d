// Stand-in for the Spine runtime's data types (namespace Spine, 3.7/3.8 API as the game calls it;
// no drawing): SkeletonData with its animations, skins and events, Animation and its timelines,
// Event/EventData, Skin, Skeleton (colour and skin), ExposedList.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array is exposed as Items.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items;
        public int Count;

        public ExposedList()
        {
            Items = new T[0];
        }

        public ExposedList(int capacity)
        {
            Items = new T[capacity];
        }

        public void Add(T item)
        {
            if (Count == Items.Length)
                Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            Items[Count++] = item;
        }

        public void Clear()
        {
            Array.Clear(Items, 0, Count);
            Count = 0;
        }

        public void Reverse()
        {
            Array.Reverse(Items, 0, Count);
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>One keyed property of an animation (no pose is applied here).</summary>
    public interface Timeline
    {
    }

    /// <summary>The events keyed in an animation, by time.</summary>
    public class EventTimeline : Timeline
    {
        public readonly float[] Frames;
        public readonly Event[] Events;

        public EventTimeline(int frameCount)
        {
            Frames = new float[frameCount];
            Events = new Event[frameCount];
        }

        public void SetFrame(int frameIndex, Event e)
        {
            Frames[frameIndex] = e.Time;
            Events[frameIndex] = e;
        }
    }

    public class Animation
    {
        readonly string name;

        public Animation(string name, ExposedList<Timeline> timelines, float duration)
        {
            if (name == null) throw new ArgumentNullException(nameof(name), "name cannot be null.");
            if (timelines == null) throw new ArgumentNullException(nameof(timelines), "timelines cannot be null.");
            this.name = name;
            Timelines = timelines;
            Duration = duration;
        }

        public string Name => name;
        public ExposedList<Timeline> Timelines { get; set; }
        /// <summary>The length in seconds.</summary>
        public float Duration { get; set; }

        public override string ToString() => name;
    }

    public class EventData
    {
        readonly string name;
        public int Int;
        public float Float;
        public string String;

        public EventData(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name), "name cannot be null.");
            this.name = name;
        }

        public string Name => name;

        public override string ToString() => name;
    }

    /// <summary>An event fired as an animation passes its time.</summary>
    public class Event
    {
        readonly EventData data;
        readonly float time;
        public int Int;
        public float Float;
        public string String;

        public Event(float time, EventData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data), "data cannot be null.");
            this.time = time;
            this.data = data;
        }

        public EventData Data => data;
        public float Time => time;

        public override string ToString() => data.Name;
    }

    public class Skin
    {
        readonly string name;

        public Skin(string name)
        {
            if (name == null) throw new ArgumentNullException(nameof(name), "name cannot be null.");
            this.name = name;
        }

        public string Name => name;

        public override string ToString() => name;
    }

    public class SkeletonData
    {
        public string Name;
        public ExposedList<Skin> Skins = new ExposedList<Skin>();
        public Skin DefaultSkin;
        public ExposedList<EventData> Events = new ExposedList<EventData>();
        public ExposedList<Animation> Animations = new ExposedList<Animation>();

        /// <summary>The animation with this name, or null.</summary>
        public Animation FindAnimation(string animationName)
        {
            if (animationName == null) throw new ArgumentNullException(nameof(animationName), "animationName cannot be null.");
            for (int i = 0; i < Animations.Count; i++)
            {
                if (Animations.Items[i].Name == animationName) return Animations.Items[i];
            }
            return null;
        }

        /// <summary>The skin with this name, or null.</summary>
        public Skin FindSkin(string skinName)
        {
            if (skinName == null) throw new ArgumentNullException(nameof(skinName), "skinName cannot be null.");
            foreach (Skin skin in Skins)
            {
                if (skin.Name == skinName) return skin;
            }
            return null;
        }

        /// <summary>The event definition with this name, or null.</summary>
        public EventData FindEvent(string eventDataName)
        {
            if (eventDataName == null) throw new ArgumentNullException(nameof(eventDataName), "eventDataName cannot be null.");
            foreach (EventData e in Events)
            {
                if (e.Name == eventDataName) return e;
            }
            return null;
        }

        public override string ToString() => Name ?? base.ToString();
    }

    public class Skeleton
    {
        readonly SkeletonData data;
        Skin skin;
        public float R = 1f, G = 1f, B = 1f, A = 1f;

        public Skeleton(SkeletonData data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data), "data cannot be null.");
            this.data = data;
            skin = data.DefaultSkin;
        }

        public SkeletonData Data => data;

        /// <summary>
        /// Sets the skin by name. A name that the data does not hold (a blank placeholder asset has
        /// none) gives a plain skin of that name, with no attachments.
        /// </summary>
        public void SetSkin(string skinName)
        {
            Skin found = data.FindSkin(skinName);
            SetSkin(found ?? new Skin(skinName));
        }

        public void SetSkin(Skin newSkin)
        {
            skin = newSkin;
        }

        public override string ToString() => data.Name ?? base.ToString();
    }
}
