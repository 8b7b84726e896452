// Stand-in for Unity's UnityEngine.ParticleSystem: its settings (start colour, emission, colour over lifetime) and simulated time held as state; it plays or stays paused; no particles are made.
using System;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private MinMaxGradient m_ColorOverLifetime = new MinMaxGradient(Color.white);

        /// <summary>Seconds simulated since the last restart.</summary>
        public float time { get; private set; }

        /// <summary>Whether the system plays on by itself; Simulate leaves it paused.</summary>
        public bool isPlaying { get; private set; }

        public MainModule main { get { return new MainModule { system = this }; } }
        public EmissionModule emission { get { return new EmissionModule { system = this }; } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }

        /// <summary>Advances by t seconds (from 0 when restarting), and the systems below when withChildren.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps.time = (restart ? 0f : ps.time) + t;
                ps.isPlaying = false;
            }
        }

        /// <summary>Plays on from the simulated time, and the systems below when withChildren.</summary>
        public void Play(bool withChildren)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
                ps.isPlaying = true;
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private Color m_ColorMin;
            [SerializeField] private Color m_ColorMax;

            public MinMaxGradient(Color color) : this(color, color) { }
            public MinMaxGradient(Color min, Color max) { m_ColorMin = min; m_ColorMax = max; }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            internal ParticleSystem system;
            public MinMaxGradient color { get { return system.m_ColorOverLifetime; } set { system.m_ColorOverLifetime = value; } }
        }
    }
}
