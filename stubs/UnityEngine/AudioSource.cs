// Stand-in for the Unity engine's AudioSource (the engine is not here): it plays its clip silently:
// the playback time runs on with unscaled time until the clip's end (or loops), so isPlaying and
// time answer as they would; leaving the scene stops it.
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
            if (delay > 0)
            {
                delay -= deltaTime;
                if (delay > 0) return;
                deltaTime = -delay;
                delay = 0;
            }
            time += deltaTime;
            float length = clip == null ? 0 : clip.length;
            if (time < length) return;
            if (loop && length > 0) time %= length;
            else Stop();
        }
    }
}
