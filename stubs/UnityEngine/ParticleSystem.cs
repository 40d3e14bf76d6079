// Stand-in for the Unity engine's ParticleSystem and the legacy ParticleEmitter and ParticleRenderer
// (the engine is not here): no particles are made or drawn; the emitter holds whether it emits (the
// system's Renderer is a ParticleSystemRenderer component next to it, as in Unity).
namespace UnityEngine
{
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        /// <summary>Starts emitting; the stand-in makes no particles, so there is nothing to start.</summary>
        public void Play(bool withChildren = true)
        {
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
