// Part of the engine stand-in: ParticleSystem; values are kept and an effect is over as soon as it is played.

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public ParticleSystem()
        {
            startSize = 1f;
        }

        public float startSize { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        // Nothing is ever left alive: an effect is over as soon as it is played.
        public bool IsAlive()
        {
            return false;
        }
    }
}
