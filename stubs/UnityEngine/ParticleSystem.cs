// Stand-in for Unity's UnityEngine.ParticleSystem and ParticleSystemRenderer (no particles are
// drawn): play state over the system's duration, and the main / emission module values.
using System;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3,
    }

    public sealed class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constant; constantMax = constant; }
            public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }

            public float constant { get { return constantMax; } set { constantMax = value; constantMin = value; } }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public bool loop { get { return m_PS.m_Loop; } set { m_PS.m_Loop = value; } }
            public MinMaxCurve startRotation { get { return m_PS.m_StartRotation; } set { m_PS.m_StartRotation = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public MinMaxCurve rateOverTime { get { return m_PS.m_RateOverTime; } set { m_PS.m_RateOverTime = value; } }
        }

        [SerializeField] internal float m_Duration = 5f;
        [SerializeField] internal bool m_Loop = true;
        [SerializeField] internal MinMaxCurve m_StartRotation = 0f;
        [SerializeField] internal MinMaxCurve m_StartLifetime = 5f;
        [SerializeField] internal MinMaxCurve m_StartDelay = 0f;
        [SerializeField] internal MinMaxCurve m_RateOverTime = 10f;

        bool m_Playing;
        bool m_Paused;
        float m_PlayStart;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        // A looping system plays until stopped; another one for its duration plus the longest
        // particle lifetime.
        bool Alive
        {
            get
            {
                if (!m_Playing) return false;
                if (m_Loop || m_Paused) return true;
                float span = m_StartDelay.constantMax + m_Duration + m_StartLifetime.constantMax;
                if (Time.time - m_PlayStart >= span) m_Playing = false;
                return m_Playing;
            }
        }

        public bool isPlaying { get { return Alive && !m_Paused; } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            // Resuming keeps the old start time, so seconds spent paused count toward the span,
            // unlike Unity, whose system time stands still while paused.
            if (!m_Paused || !m_Playing) m_PlayStart = Time.time;
            m_Playing = true;
            m_Paused = false;
            if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Play(false);
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            // Ends the system at once, where Unity's Stop by default only stops emitting and stays
            // alive until its particles die.
            m_Playing = false;
            m_Paused = false;
            if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Stop(false);
        }

        public void Pause(bool withChildren)
        {
            if (m_Playing) m_Paused = true;
            if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Pause(false);
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            if (withChildren) foreach (ParticleSystem ps in ChildSystems()) ps.Clear(false);
        }

        public bool IsAlive() { return IsAlive(true); }

        /// <summary>
        /// Judged from the time since Play, not from live particles as in Unity: a non-looping
        /// system with the defaults (delay 0 + duration 5 + lifetime 5) counts as alive for 10
        /// seconds.
        /// </summary>
        public bool IsAlive(bool withChildren)
        {
            if (Alive) return true;
            if (withChildren) foreach (ParticleSystem ps in ChildSystems()) if (ps.IsAlive(false)) return true;
            return false;
        }

        ParticleSystem[] ChildSystems()
        {
            ParticleSystem[] all = GetComponentsInChildren<ParticleSystem>(true);
            return Array.FindAll(all, p => p != this);
        }
    }

    public sealed class ParticleSystemRenderer : Renderer { }
}
