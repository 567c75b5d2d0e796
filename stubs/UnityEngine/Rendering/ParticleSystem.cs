// Stand-in for UnityEngine (plain stand-in of the engine): ParticleSystem (the older setters, data only).
namespace UnityEngine
{
    /// <summary>Emitter settings kept as data; Play and Stop set isPlaying (with the child systems, as Unity does).</summary>
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        /// <summary>A view on the system's emission settings: writes go to the system.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system) { m_System = system; }

            public MinMaxCurve rate
            {
                get { return m_System.m_Rate; }
                set { m_System.m_Rate = value; }
            }
        }

        private MinMaxCurve m_Rate = new MinMaxCurve(10f);

        public float startLifetime { get; set; } = 5f;
        public float startSpeed { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public bool isPlaying { get; private set; }

        public void Play() { SetPlaying(true); }
        public void Stop() { SetPlaying(false); }

        private void SetPlaying(bool playing)
        {
            isPlaying = playing;
            foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>())
            {
                p.isPlaying = playing;
            }
        }
    }
}
