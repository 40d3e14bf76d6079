// Stand-in for the Unity engine's AudioSource (the engine is not here): it plays its clip silently;
// a clip holds no samples, so a sound (a looping one too) has played to its end on the first step
// after its delay has run on unscaled time; leaving the scene stops it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> enabledSources = new List<AudioSource>();

        static AudioSource()
        {
            EngineHost.AnimationStep += delta =>
            {
                foreach (AudioSource s in enabledSources.ToArray())
                    if (s.live) s.Advance(Time.unscaledDeltaTime);
            };
            EngineHost.Resetting += () => enabledSources.Clear();
        }

        bool playing;
        float delay;    // PlayDelayed: seconds left before the sound starts

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;

        /// <summary>The playback position in seconds.</summary>
        public float time { get; set; }

        public bool isPlaying { get { return playing; } }

        /// <summary>Plays the clip from the current position (from the start if it was playing).</summary>
        public void Play()
        {
            PlayDelayed(0);
        }

        public void PlayDelayed(float delay)
        {
            if (!live || clip == null) return;
            if (playing) time = 0;
            playing = true;
            this.delay = delay;
        }

        public void Stop()
        {
            playing = false;
            time = 0;
        }

        internal override void EngineEnabled()
        {
            enabledSources.Add(this);
        }

        internal override void EngineDisabled()
        {
            enabledSources.Remove(this);
            Stop();
        }

        void Advance(float deltaTime)
        {
            if (!playing) return;
            delay -= deltaTime;
            if (delay <= 0) Stop();
        }
    }
}
