// Stand-in for Unity's ParticleSystem and its modules; a plain stand-in, not Unity.
// No particle is simulated: the system stores whether it plays and the module values set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public enum ParticleSystemGradientMode
    {
        Color,
        Gradient,
        TwoColors,
        TwoGradients,
        RandomColor
    }

    [System.Serializable]
    public class Gradient
    {
    }

    public class ParticleSystem : Component
    {
        private bool playing;
        /// <summary>
        /// Values never set read back as zero in this stub, unlike a system added in Unity, which
        /// starts with a lifetime of 5 and an emission rate of 10.
        /// </summary>
        private MinMaxCurve lifetime;
        private MinMaxGradient color;
        private MinMaxCurve rate;
        private readonly Dictionary<int, Burst> bursts = new Dictionary<int, Burst>();

        public bool isPlaying
        {
            get { return this.playing; }
        }

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public void Play(bool withChildren = true)
        {
            // withChildren is ignored in this stub, unlike Unity, which also plays the child
            // systems when it is true.
            this.playing = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            // Both arguments are ignored in this stub; in Unity withChildren also stops child
            // systems, and StopEmittingAndClear removes live particles at once.
            this.playing = false;
        }

        /// <summary>Writes through to its system, like Unity's module handles.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve startLifetime
            {
                get { return this.system.lifetime; }
                set { this.system.lifetime = value; }
            }

            public MinMaxGradient startColor
            {
                get { return this.system.color; }
                set { this.system.color = value; }
            }
        }

        /// <summary>Writes through to its system, like Unity's module handles.</summary>
        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return this.system.rate; }
                set { this.system.rate = value; }
            }

            public void SetBurst(int index, Burst burst)
            {
                this.system.bursts[index] = burst;
            }
        }

        public struct MinMaxCurve
        {
            public float constant;

            public MinMaxCurve(float constant)
            {
                this.constant = constant;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        public struct MinMaxGradient
        {
            public Gradient gradient;
            public ParticleSystemGradientMode mode;

            public MinMaxGradient(Gradient gradient)
            {
                this.gradient = gradient;
                this.mode = ParticleSystemGradientMode.Gradient;
            }
        }

        public struct Burst
        {
            public float time;
            public short minCount;
            public short maxCount;
            public int cycleCount;
            public float repeatInterval;

            public Burst(float time, short minCount, short maxCount, int cycleCount, float repeatInterval)
            {
                this.time = time;
                this.minCount = minCount;
                this.maxCount = maxCount;
                this.cycleCount = cycleCount;
                this.repeatInterval = repeatInterval;
            }
        }
    }
}
