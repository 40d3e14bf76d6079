// Stand-in for the Unity engine's ParticleSystem and the legacy ParticleEmitter and ParticleRenderer
// (the engine is not here): they hold whether they emit; no particles are made or drawn (the system's
// Renderer is a ParticleSystemRenderer component next to it, as in Unity).
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        /// <summary>Starts emitting, with the systems among the children too.</summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this })
                p.isPlaying = true;
        }

        /// <summary>Removes the particles alive; the stand-in makes none, so there are none to remove.</summary>
        public void Clear(bool withChildren = true)
        {
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    /// <summary>The legacy particle emitter.</summary>
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    /// <summary>The legacy particle renderer.</summary>
    public class ParticleRenderer : Renderer
    {
    }
}
