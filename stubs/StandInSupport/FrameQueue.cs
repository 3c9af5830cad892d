// Stand-in support, no vendor counterpart: the SDK stand-ins (BestHTTP, Unity IAP, AdMob, Facebook,
// sign-in) deliver their callbacks through this queue, so they run on the frame loop (main thread)
// as the real SDKs' callbacks do, never on a worker thread. A hidden DontDestroyOnLoad object
// runs the queue from its Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace StandInSupport
{
    internal class FrameQueue : MonoBehaviour
    {
        private struct Entry
        {
            public float due;
            public Action action;
        }

        private static readonly object _gate = new object();
        private static readonly List<Entry> _entries = new List<Entry>();
        private static FrameQueue _runner;
        // Unscaled seconds the runner has counted; delays are measured on it.
        private static float _clock;

        // Work out on another thread (a request sent) that will post its callback here.
        private static int _outstanding;
        // Counts the worlds torn down: work begun in an earlier world is not counted in this one.
        private static int _world;
        private static readonly System.Threading.AutoResetEvent _posted = new System.Threading.AutoResetEvent(false);

        // A callback still to run, or one still to come, is work to come (EngineLoop.IsIdle).
        static FrameQueue()
        {
            EngineLoop.AddBusyCheck(() => { lock (_gate) { return _entries.Count > 0 || _outstanding > 0; } });
        }

        /// <summary>
        /// Marks work begun on another thread that will Post its callback. Main thread. Returns
        /// the ticket to hand to EndOutside.
        /// </summary>
        public static int BeginOutside()
        {
            EnsureRunner();
            lock (_gate) { _outstanding++; return _world; }
        }

        /// <summary>
        /// Marks that work as done, from its posted callback. False when the work was begun in a
        /// world since torn down: its callback belongs to no one now and is dropped.
        /// </summary>
        public static bool EndOutside(int ticket)
        {
            lock (_gate)
            {
                if (ticket != _world) return false;
                if (_outstanding > 0) _outstanding--;
                return true;
            }
        }

        /// <summary>
        /// Makes sure the runner exists. Main thread only: call it where the SDK call is made,
        /// before any worker thread posts.
        /// </summary>
        public static void EnsureRunner()
        {
            if (_runner != null) return;
            GameObject go = new GameObject("StandInFrameQueue");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            _runner = go.AddComponent<FrameQueue>();
        }

        /// <summary>Runs the action on a coming frame, after delaySeconds of unscaled time. Any thread.</summary>
        public static void Post(Action action, float delaySeconds = 0f)
        {
            lock (_gate)
            {
                _entries.Add(new Entry { due = _clock + delaySeconds, action = action });
            }
            _posted.Set();
        }

        // The runner goes only when the world is torn down (it is kept across scene loads); what
        // was still waiting belonged to that world.
        private void OnDestroy()
        {
            if (_runner != this) return;
            lock (_gate)
            {
                _entries.Clear();
                _outstanding = 0;
                _world++;
            }
        }

        // Under _gate.
        private static bool AnyDue()
        {
            foreach (Entry e in _entries)
                if (e.due <= _clock) return true;
            return false;
        }

        private void Update()
        {
            List<Action> ready = new List<Action>();
            lock (_gate) { _clock += Time.unscaledDeltaTime; }
            // While work is out on another thread and nothing is due, a frame lasts its time in
            // real time too (as on a device), so a frame loop played faster than real time does
            // not outrun a reply (e.g. MNNetwork's 15 s timeout, counted in frames).
            System.Diagnostics.Stopwatch waited = System.Diagnostics.Stopwatch.StartNew();
            TimeSpan frame = TimeSpan.FromSeconds(Time.unscaledDeltaTime);
            while (true)
            {
                lock (_gate)
                {
                    if (_outstanding == 0 || AnyDue()) break;
                }
                TimeSpan left = frame - waited.Elapsed;
                if (left <= TimeSpan.Zero) break;
                _posted.WaitOne(left);
            }
            lock (_gate)
            {
                for (int i = 0; i < _entries.Count; i++)
                {
                    if (_entries[i].due <= _clock)
                    {
                        ready.Add(_entries[i].action);
                        _entries.RemoveAt(i);
                        i--;
                    }
                }
            }
            // One failing callback is logged, as Unity logs an exception from a callback, and the
            // others still run.
            foreach (Action action in ready)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogError(e.ToString());
                }
            }
        }
    }
}
