// Stand-in for the Unity engine's ParticleSystem: Play emits one particle at the system's position, which lives
// for a placeholder lifetime of 5 s unless the scripts move or clear it with GetParticles/SetParticles. Stop ends
// emission. main.startColor and trigger colliders are kept. ParticleSystemRenderer keeps its material.
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        internal const float Lifetime = 5f;

        public struct Particle
        {
            public Vector3 position { get; set; }
            public float remainingLifetime { get; set; }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxGradient startColor
            {
                get { return system.startColor; }
                set { system.startColor = value; }
            }
        }

        public struct TriggerModule
        {
            readonly ParticleSystem system;

            internal TriggerModule(ParticleSystem system)
            {
                this.system = system;
            }

            public void SetCollider(int index, Component collider)
            {
                while (system.triggerColliders.Count <= index)
                {
                    system.triggerColliders.Add(null);
                }
                system.triggerColliders[index] = collider;
            }

            public Component GetCollider(int index)
            {
                return index >= 0 && index < system.triggerColliders.Count ? system.triggerColliders[index] : null;
            }
        }

        /// The system has no sub-emitters.
        public struct SubEmittersModule
        {
        }

        bool playing;
        MinMaxGradient startColor = new MinMaxGradient(Color.white);
        List<Component> triggerColliders = new List<Component>();
        List<Particle> particles = new List<Particle>();

        public MainModule main { get { return new MainModule(this); } }
        public TriggerModule trigger { get { return new TriggerModule(this); } }
        public SubEmittersModule subEmitters { get { return new SubEmittersModule(); } }

        public bool isPlaying { get { return playing; } }
        public int particleCount { get { return particles.Count; } }

        /// Starts the system: one particle at its position. Does nothing while it is already playing.
        public void Play()
        {
            if (playing)
            {
                return;
            }
            playing = true;
            particles.Add(new Particle { position = transform.position, remainingLifetime = Lifetime });
        }

        public void Stop()
        {
            playing = false;
        }

        /// Copies the live particles into the array (as many as fit); returns how many.
        public int GetParticles(Particle[] into)
        {
            int n = Mathf.Min(into.Length, particles.Count);
            for (int i = 0; i < n; i++)
            {
                into[i] = particles[i];
            }
            return n;
        }

        /// The live particles become the first `size` of the array.
        public void SetParticles(Particle[] from, int size)
        {
            particles.Clear();
            for (int i = 0; i < size && i < from.Length; i++)
            {
                particles.Add(from[i]);
            }
        }

        internal override void EngineUpdate()
        {
            for (int i = particles.Count - 1; i >= 0; i--)
            {
                Particle p = particles[i];
                p.remainingLifetime -= Time.deltaTime;
                if (p.remainingLifetime <= 0f)
                {
                    particles.RemoveAt(i);
                }
                else
                {
                    particles[i] = p;
                }
            }
            if (playing && particles.Count == 0)
            {
                playing = false;
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }
}
