/*
 * Plays or stops every serialized particle system tagged with the given type. Several entries may
 * share a type, and all of them act.
 */
using UnityEngine;

public enum ParticleType
{
    LuckyShot
}

/// <summary>
/// The particle systems of the screens, by the kind of screen they play on.
/// </summary>
public class UIParticlesManager : MonoBehaviour
{
    [System.Serializable]
    public struct Particles
    {
        public ParticleType Type;
        public ParticleSystem System;
    }

    [SerializeField] private Particles[] particles;

    public void PlayAllParticles(ParticleType type)
    {
        foreach (Particles p in particles)
        {
            if (p.Type == type)
            {
                p.System.Play();
            }
        }
    }

    public void StopAllParticles(ParticleType type, bool clear)
    {
        foreach (Particles p in particles)
        {
            if (p.Type == type)
            {
                // Stop only ends emission, so particles already out live on unless clear is set.
                p.System.Stop();
                if (clear)
                {
                    // Removes the particles already emitted, so they vanish at once.
                    p.System.Clear();
                }
            }
        }
    }
}
