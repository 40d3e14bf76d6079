// Stand-in for the Unity engine's AnimationClip and AnimationEvent (the engine is not here): a clip is
// a name, a length, whether it loops and the events on its timeline; it animates no properties. Its
// events are sent to the playing object's scripts when the time passes them (see Animator, Animation).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        float clipLength;
        bool loop;
        readonly List<AnimationEvent> eventList = new List<AnimationEvent>();

        public AnimationClip()
        {
        }

        /// <summary>Host side (the start): a clip of length seconds, looping or played once.</summary>
        public AnimationClip(string name, float length, bool loop = false)
        {
            this.name = name;
            clipLength = length;
            this.loop = loop;
        }

        public float length { get { return clipLength; } }

        public bool isLooping { get { return loop; } }

        /// <summary>Adds an event to the timeline (kept in time order).</summary>
        public void AddEvent(AnimationEvent evt)
        {
            eventList.Add(evt);
            eventList.Sort((a, b) => a.time.CompareTo(b.time));
        }

        /// <summary>Sends to go the events passed as the play time goes from from to to (seconds,
        /// either direction; a looping clip's time runs on over its cycles, a clip played once is
        /// held within its length); an event exactly at from counts only when includeFrom.</summary>
        internal void SendEvents(GameObject go, float from, float to, bool includeFrom)
        {
            if (!loop || clipLength <= 0)
            {
                SendCycle(go, Mathf.Clamp(from, 0, clipLength), Mathf.Clamp(to, 0, clipLength), includeFrom);
                return;
            }
            bool forward = to >= from;
            int first = forward ? (int)Math.Floor(from / clipLength) : (int)Math.Ceiling(from / clipLength) - 1;
            int last = forward ? (int)Math.Floor(to / clipLength) : (int)Math.Ceiling(to / clipLength) - 1;
            for (int c = first; forward ? c <= last : c >= last; c += forward ? 1 : -1)
            {
                float start = c == first ? from - c * clipLength : (forward ? 0 : clipLength);
                float end = c == last ? to - c * clipLength : (forward ? clipLength : 0);
                SendCycle(go, start, end, c == first ? includeFrom : true);
            }
        }

        void SendCycle(GameObject go, float from, float to, bool includeFrom)
        {
            foreach (AnimationEvent e in eventList.ToArray())
            {
                bool hit = from <= to
                    ? (e.time > from || includeFrom && e.time == from) && e.time <= to
                    : (e.time < from || includeFrom && e.time == from) && e.time >= to;
                if (hit) e.Send(go);
            }
        }
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public float time { get; set; }

        /// <summary>Calls functionName on every script of go (private methods too), as Unity sends
        /// an animation event; an error is logged when none has it.</summary>
        internal void Send(GameObject go)
        {
            if (go.activeInHierarchy) EngineHost.SendMessage(go, functionName, null, false, SendMessageOptions.RequireReceiver);
        }
    }
}
