// Stand-in for DOTween's static entry point (DG.Tweening.DOTween) and its runtime component
// (DG.Tweening.Core.DOTweenComponent): the first tween made creates a hidden "[DOTween]"
// GameObject kept across scene loads, whose Update advances every playing root tween by
// Time.deltaTime (Time.unscaledDeltaTime for SetUpdate(true) tweens).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>Global time scale for all tweens.</summary>
        public static float timeScale = 1f;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static bool defaultAutoKill = true;

        static readonly List<Tween> activeTweens = new List<Tween>();
        static DOTweenComponent instance;

        internal static void AddActive(Tween t)
        {
            EnsureRuntime();
            activeTweens.Add(t);
        }

        internal static void RemoveActive(Tween t)
        {
            activeTweens.Remove(t);
        }

        static void EnsureRuntime()
        {
            if (instance != null) return;
            GameObject go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideInHierarchy;
            UnityEngine.Object.DontDestroyOnLoad(go);
            instance = go.AddComponent<DOTweenComponent>();
        }

        /// <summary>Called by the runtime component once a frame.</summary>
        internal static void Update()
        {
            if (activeTweens.Count == 0) return;
            Tween[] snapshot = activeTweens.ToArray();
            foreach (Tween t in snapshot)
            {
                if (!t.active || !t.isPlaying || t.isComplete) continue;
                if (t.TargetDestroyed())
                {
                    // Safe mode: a tween whose target was destroyed is killed.
                    t.Kill(false);
                    continue;
                }
                float dt = (t.isIndependentUpdate ? Time.unscaledDeltaTime : Time.deltaTime) * t.timeScale * timeScale;
                t.Advance(dt);
            }
        }

        internal static void OnRuntimeDestroyed(DOTweenComponent component)
        {
            if (instance != component) return;
            instance = null;
            // The tweens live and die with their runtime.
            foreach (Tween t in activeTweens.ToArray())
            {
                t.active = false;
                t.isPlaying = false;
                t.OnKilled();
            }
            activeTweens.Clear();
        }

        public static Sequence Sequence()
        {
            Sequence s = new Sequence();
            AddActive(s);
            return s;
        }

        internal static Tweener AddTweener(Tweener t)
        {
            AddActive(t);
            return t;
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return ShortcutExtensions.FloatTween(null, getter, setter, endValue, duration, false);
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return ShortcutExtensions.ColorTween(null, getter, setter, endValue, duration);
        }

        /// <summary>Tweens only the alpha of a colour.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return ShortcutExtensions.AlphaTween(null, getter, setter, endValue, duration);
        }

        static bool Matches(Tween t, object targetOrId)
        {
            return Equals(t.id, targetOrId) || Equals(t.target, targetOrId);
        }

        /// <summary>Kills the root tweens with this id or target; complete first sends them to their end.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in activeTweens.ToArray())
            {
                if (!t.active || !Matches(t, targetOrId)) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        /// <summary>Kills all root tweens except those whose id or target is listed.</summary>
        public static int KillAll(bool complete, params object[] idsOrTargetsToExclude)
        {
            int count = 0;
            foreach (Tween t in activeTweens.ToArray())
            {
                if (!t.active) continue;
                bool keep = false;
                if (idsOrTargetsToExclude != null)
                {
                    foreach (object o in idsOrTargetsToExclude)
                    {
                        if (o != null && Matches(t, o)) { keep = true; break; }
                    }
                }
                if (keep) continue;
                t.Kill(complete);
                count++;
            }
            return count;
        }

        /// <summary>True if a live root tween has this id or target (and, if asked, is playing).</summary>
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
        {
            if (targetOrId == null) return false;
            foreach (Tween t in activeTweens)
            {
                if (t.active && Matches(t, targetOrId) && (!alsoCheckIfIsPlaying || (t.isPlaying && !t.isComplete)))
                    return true;
            }
            return false;
        }

        public static int Play(object targetOrId)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in activeTweens.ToArray())
            {
                if (!t.active || t.isPlaying || t.isComplete || !Matches(t, targetOrId)) continue;
                t.Play();
                count++;
            }
            return count;
        }

        public static int Pause(object targetOrId)
        {
            if (targetOrId == null) return 0;
            int count = 0;
            foreach (Tween t in activeTweens.ToArray())
            {
                if (!t.active || !t.isPlaying || !Matches(t, targetOrId)) continue;
                t.Pause();
                count++;
            }
            return count;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>DOTween's runtime: advances the tweens on the frame loop.</summary>
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Update();
        }

        void OnDestroy()
        {
            DOTween.OnRuntimeDestroyed(this);
        }
    }
}
