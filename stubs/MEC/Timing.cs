// Stand-in for More Effective Coroutines, old free version (MovementEffects.Timing): runs
// IEnumerator<float> coroutines on the frame loop. The first step runs at once; a yielded value is
// the LocalTime to wait for (so WaitForOneFrame, 0, or any past time waits one frame). The
// runner is a hidden "Movement Effects" GameObject kept across scene loads, made on first use.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MovementEffects
{
    public class Timing : MonoBehaviour
    {
        /// <summary>Yield this to wait until the next frame.</summary>
        public const float WaitForOneFrame = 0f;

        sealed class Routine
        {
            public IEnumerator<float> coroutine;
            public string tag;
            public float waitUntil;
            public int steppedFrame;
            public bool killed;
        }

        static Timing instance;

        // A coroutine still running is work to come (EngineLoop.IsIdle).
        static Timing()
        {
            EngineLoop.AddBusyCheck(() => instance != null && instance.routines.Exists(r => !r.killed));
        }
        readonly List<Routine> routines = new List<Routine>();
        float localTime;
        float deltaTime;

        public static Timing Instance
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("Movement Effects");
                    go.hideFlags = HideFlags.HideInHierarchy;
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<Timing>();
                }
                return instance;
            }
        }

        /// <summary>Seconds since the runner started (scaled time).</summary>
        public static float LocalTime => Instance.localTime;

        /// <summary>The scaled time the current frame advanced by.</summary>
        public static float DeltaTime => Instance.deltaTime;

        /// <summary>Yield the returned value to wait this many seconds.</summary>
        public static float WaitForSeconds(float waitTime)
        {
            if (float.IsNaN(waitTime)) waitTime = 0f;
            return LocalTime + waitTime;
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            return Instance.Run(coroutine, null);
        }

        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine, string tag)
        {
            return Instance.Run(coroutine, tag);
        }

        /// <summary>Kills every running coroutine; returns how many.</summary>
        public static int KillCoroutines()
        {
            return instance == null ? 0 : instance.Kill(r => true);
        }

        /// <summary>Kills the coroutines started with this tag; returns how many.</summary>
        public static int KillCoroutines(string tag)
        {
            return instance == null ? 0 : instance.Kill(r => r.tag == tag);
        }

        IEnumerator<float> Run(IEnumerator<float> coroutine, string tag)
        {
            if (coroutine == null) return null;
            Routine r = new Routine { coroutine = coroutine, tag = tag };
            routines.Add(r);
            Step(r);
            return coroutine;
        }

        int Kill(Predicate<Routine> which)
        {
            int count = 0;
            foreach (Routine r in routines)
            {
                if (!r.killed && which(r))
                {
                    r.killed = true;
                    count++;
                }
            }
            routines.RemoveAll(r => r.killed);
            return count;
        }

        // Runs the coroutine to its next yield; an exception ends it and is logged.
        void Step(Routine r)
        {
            bool more;
            try
            {
                more = r.coroutine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (!more)
            {
                r.killed = true;
                routines.Remove(r);
                return;
            }
            if (r.killed) return;
            float wait = r.coroutine.Current;
            r.waitUntil = float.IsNaN(wait) ? 0f : wait;
            r.steppedFrame = Time.frameCount;
        }

        void Update()
        {
            deltaTime = Time.deltaTime;
            localTime += deltaTime;
            Routine[] snapshot = routines.ToArray();
            foreach (Routine r in snapshot)
            {
                // A routine stepped this frame (one started by a script's Update) waits for the next.
                if (r.killed || localTime < r.waitUntil || r.steppedFrame == Time.frameCount) continue;
                Step(r);
            }
        }

        void OnDestroy()
        {
            if (instance == this) instance = null;
        }
    }
}

namespace MovementEffects.Extensions.Unity
{
    /// <summary>Namespace anchor: the game imports this namespace but calls nothing in it.</summary>
    public static class TimingUnityExtensions
    {
    }
}
