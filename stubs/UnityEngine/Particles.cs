// Stand-in for UnityEngine's particles (ParticleSystem, its renderer, the legacy ParticleEmitter/ParticleRenderer): play state and settings only, no particles.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public struct Particle
        {
            public Vector3 position;
            public float remainingLifetime;
        }

        internal bool m_Playing;

        public bool enableEmission = true;
        public float emissionRate = 10f;
        public int maxParticles = 1000;

        // Playing from Play until Stop.
        public bool isPlaying
        {
            get { return m_Playing; }
        }

        public bool isStopped
        {
            get { return !m_Playing; }
        }

        /// <summary>
        /// Plays only this system; Unity's Play() also plays its children, as Play(true) does here.
        /// </summary>
        public void Play()
        {
            m_Playing = true;
        }

        public void Play(bool withChildren)
        {
            m_Playing = true;
            if (withChildren)
            {
                ParticleSystem[] children = GetComponentsInChildren<ParticleSystem>();
                for (int i = 0; i < children.Length; i++)
                {
                    children[i].m_Playing = true;
                }
            }
        }

        /// <summary>
        /// Stops only this system; Unity's Stop() also stops its children.
        /// </summary>
        public void Stop()
        {
            m_Playing = false;
        }

        public void Clear()
        {
        }

        /// <summary>
        /// Adds no particles, unlike Unity's Emit.
        /// </summary>
        public void Emit(int count)
        {
        }

        // No particles are alive.
        public int particleCount
        {
            get { return 0; }
        }

        public int GetParticles(Particle[] particles)
        {
            return 0;
        }

        public void SetParticles(Particle[] particles, int size)
        {
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class ParticleEmitter : Component
    {
        public bool emit = true;
        public float minSize = 0.1f;
        public float maxSize = 0.1f;
        public float minEmission = 50f;
        public float maxEmission = 50f;
        public Vector3 rndVelocity;
    }

    public class ParticleRenderer : Renderer
    {
        public float lengthScale = 2f;
    }
}
