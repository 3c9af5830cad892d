// Stand-in for the Spine runtime's JSON loader (Spine.SkeletonJson), reading only what this
// runtime uses from a Spine 3.7/3.8 export: the skins' names, the event definitions, and each
// animation's events and its duration (the last key time of any of its timelines).
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class SkeletonJson
    {
        /// <summary>
        /// JSON text is parsed here as given, whereas the Spine runtime's string overload takes a
        /// file path; bones, slots and attachments are never built, so the data holds only skins,
        /// events and animation lengths.
        /// </summary>
        public SkeletonData ReadSkeletonData(string json, string name = null)
        {
            JObject root = JObject.Parse(json);
            SkeletonData data = new SkeletonData { Name = name };

            // Skins: an object of name -> attachments (3.7) or an array of { name, ... } (3.8).
            JToken skins = root["skins"];
            if (skins is JObject skinMap)
            {
                foreach (JProperty p in skinMap.Properties()) AddSkin(data, p.Name);
            }
            else if (skins is JArray skinList)
            {
                foreach (JToken s in skinList)
                {
                    string skinName = (string)s["name"];
                    if (skinName != null) AddSkin(data, skinName);
                }
            }

            if (root["events"] is JObject events)
            {
                foreach (JProperty p in events.Properties())
                {
                    EventData e = new EventData(p.Name);
                    if (p.Value is JObject v)
                    {
                        e.Int = (int?)v["int"] ?? 0;
                        e.Float = (float?)v["float"] ?? 0f;
                        e.String = (string)v["string"] ?? "";
                    }
                    data.Events.Add(e);
                }
            }

            if (root["animations"] is JObject animations)
            {
                foreach (JProperty p in animations.Properties())
                {
                    if (p.Value is JObject map) data.Animations.Add(ReadAnimation(p.Name, map, data));
                }
            }
            return data;
        }

        static void AddSkin(SkeletonData data, string skinName)
        {
            Skin skin = new Skin(skinName);
            data.Skins.Add(skin);
            if (skinName == "default") data.DefaultSkin = skin;
        }

        static Animation ReadAnimation(string name, JObject map, SkeletonData data)
        {
            ExposedList<Timeline> timelines = new ExposedList<Timeline>();
            float duration = 0f;

            void AddKeys(JToken keys)
            {
                if (!(keys is JArray list)) return;
                foreach (JToken key in list)
                {
                    float time = (float?)key["time"] ?? 0f;
                    if (time > duration) duration = time;
                }
            }

            // Per-target maps of timeline type -> keys.
            foreach (string section in new[] { "slots", "bones" })
            {
                if (!(map[section] is JObject targets)) continue;
                foreach (JProperty t in targets.Properties())
                {
                    if (!(t.Value is JObject types)) continue;
                    foreach (JProperty type in types.Properties()) AddKeys(type.Value);
                }
            }
            foreach (string section in new[] { "ik", "transform" })
            {
                if (!(map[section] is JObject targets)) continue;
                foreach (JProperty t in targets.Properties()) AddKeys(t.Value);
            }
            if (map["paths"] is JObject paths)
            {
                foreach (JProperty t in paths.Properties())
                {
                    if (!(t.Value is JObject types)) continue;
                    foreach (JProperty type in types.Properties()) AddKeys(type.Value);
                }
            }
            // Deform keys: skin -> slot -> attachment -> keys.
            JObject deform = (map["deform"] ?? map["ffd"]) as JObject;
            if (deform != null)
            {
                foreach (JProperty skin in deform.Properties())
                {
                    if (!(skin.Value is JObject slots)) continue;
                    foreach (JProperty slot in slots.Properties())
                    {
                        if (!(slot.Value is JObject attachments)) continue;
                        foreach (JProperty a in attachments.Properties()) AddKeys(a.Value);
                    }
                }
            }
            AddKeys(map["drawOrder"] ?? map["draworder"]);

            if (map["events"] is JArray eventKeys)
            {
                EventTimeline timeline = new EventTimeline(eventKeys.Count);
                int frame = 0;
                foreach (JToken key in eventKeys)
                {
                    string eventName = (string)key["name"];
                    EventData eventData = eventName == null ? null : data.FindEvent(eventName);
                    // The Spine runtime throws for an event name with no definition; this stub
                    // instead makes and registers one with empty values.
                    if (eventData == null)
                    {
                        // An event keyed without a definition still fires, with its own name.
                        eventData = new EventData(eventName ?? "");
                        if (eventName != null) data.Events.Add(eventData);
                    }
                    float time = (float?)key["time"] ?? 0f;
                    Event e = new Event(time, eventData)
                    {
                        Int = (int?)key["int"] ?? eventData.Int,
                        Float = (float?)key["float"] ?? eventData.Float,
                        String = (string)key["string"] ?? eventData.String
                    };
                    timeline.SetFrame(frame++, e);
                    if (time > duration) duration = time;
                }
                timelines.Add(timeline);
            }

            return new Animation(name, timelines, duration);
        }
    }
}
