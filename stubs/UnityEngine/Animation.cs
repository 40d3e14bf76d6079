// Stand-in for the Unity engine's legacy Animation and AnimationState (the engine is not here): named
// states over AnimationClips (a length and events; nothing is animated) that play at their speed
// (negative: backwards) on EngineHost's animation step; a clip played once stops at its end; the
// clips' events are sent to the object's scripts as the time passes them.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        static readonly List<Animation> enabledAnimations = new List<Animation>();

        static Animation()
        {
            EngineHost.AnimationStep += delta =>
            {
                foreach (Animation a in enabledAnimations.ToArray())
                    if (a.live) a.Advance(delta);
            };
            EngineHost.Resetting += () => enabledAnimations.Clear();
        }

        List<AnimationState> states = new List<AnimationState>();

        /// <summary>The default clip, played by Play() and when the object comes alive if playAutomatically.</summary>
        public AnimationClip clip { get; set; }

        public bool playAutomatically { get; set; } = true;

        public AnimationState this[string name]
        {
            get { return states.Find(s => s.name == name); }
        }

        /// <summary>Adds (or replaces) the state named newName playing clip.</summary>
        public void AddClip(AnimationClip clip, string newName)
        {
            states.RemoveAll(s => s.name == newName);
            states.Add(new AnimationState { name = newName, clip = clip });
        }

        public bool isPlaying
        {
            get { return states.Exists(s => s.enabled); }
        }

        /// <summary>Plays the default clip's state.</summary>
        public bool Play()
        {
            AnimationState state = clip == null ? null : states.Find(s => s.clip == clip);
            return state != null && Play(state.name);
        }

        /// <summary>Plays the named state from its current time and stops the others; false when
        /// there is no such state or the object is not active.</summary>
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            if (!go.Alive) return false;
            foreach (AnimationState s in states)
                if (s != state && s.enabled) s.Stop();
            if (!state.enabled)
            {
                state.enabled = true;
                state.entered = true;
            }
            return true;
        }

        /// <summary>Stops every state and rewinds it to its start.</summary>
        public void Stop()
        {
            foreach (AnimationState s in states) s.Stop();
        }

        /// <summary>Applies the states at their current time to the animated properties; the
        /// stand-in's clips animate none, so nothing changes.</summary>
        public void Sample()
        {
        }

        internal override void EngineEnabled()
        {
            enabledAnimations.Add(this);
            if (playAutomatically) Play();
        }

        internal override void EngineDisabled()
        {
            enabledAnimations.Remove(this);
            Stop();
        }

        void Advance(float deltaTime)
        {
            foreach (AnimationState s in states.ToArray())
            {
                if (!s.enabled) continue;
                float from = s.time, len = s.length;
                s.time += deltaTime * s.speed;
                bool includeFrom = s.entered;
                s.entered = false;
                if (s.clip != null) s.clip.SendEvents(go, from, s.time, includeFrom);
                if (s.clip != null && s.clip.isLooping && len > 0)
                    s.time -= (float)Math.Floor(s.time / len) * len;
                else if (s.enabled && (s.speed >= 0 ? s.time >= len : s.time <= 0))
                    s.Stop();
            }
        }
    }

    /// <summary>One clip's playing state inside an Animation.</summary>
    [Serializable]
    public class AnimationState
    {
        internal bool entered;  // just started: events at its start time are due

        public string name { get; internal set; }
        public AnimationClip clip { get; internal set; }
        public bool enabled { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>Seconds into the clip.</summary>
        public float time { get; set; }

        public float length
        {
            get { return clip == null ? 0 : clip.length; }
        }

        internal void Stop()
        {
            enabled = false;
            time = 0;
        }
    }
}
