// Stand-in for the Unity engine: particle systems. Nothing is emitted: a system keeps whether it plays.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>Removes the emitted particles; the stand-in emits none.</summary>
        public void Clear()
        {
        }
    }
}
