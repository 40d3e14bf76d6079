// Stand-in for the Spine runtime's AnimationState (the runtime is not here): tracks that play
// animations over time and raise Start, Event, Complete and End as the runtime does. There is no
// mixing: a replaced entry ends at once.
using System;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>
    /// Each track plays one entry. SetAnimation replaces the current entry (End for it, its queue
    /// dropped) and starts the new one (Start). AddAnimation queues an entry after the last one of the
    /// track: with a delay of 0 or less when that one reaches its end (the end of its current loop
    /// for a looping one) plus the delay, else when it has played delay seconds. Update(delta) advances
    /// every track: each event of the animation is raised once per play at its time, Complete each
    /// time the animation reaches its end (a looping one goes on, a one-shot one stays on the track at
    /// its end), and a queued entry takes over at its time (End for the old, Start for it).
    /// ClearTrack ends the track's entry. The events are raised while the calls run, so a handler
    /// may set the next animation; processing of an entry stops once it is replaced.
    /// </summary>
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);

        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationState(SkeletonData data)
        {
            Data = data;
            TimeScale = 1f;
        }

        internal SkeletonData Data { get; private set; }

        /// <summary>Multiplies the delta of every Update.</summary>
        public float TimeScale { get; set; }

        /// <summary>The entry playing on the track, or null.</summary>
        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { animation = Data.AnimationToPlay(animationName), trackIndex = trackIndex, loop = loop };
            TrackEntry current = GetCurrent(trackIndex);
            if (current != null) current.next = null;
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = new TrackEntry { animation = Data.AnimationToPlay(animationName), trackIndex = trackIndex, loop = loop };
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.delay = delay;
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null) last = last.next;
            if (delay <= 0)
            {
                float duration = last.animation.duration;
                if (duration <= 0) delay += last.trackTime;
                else if (last.loop) delay += duration * (1 + (int)(last.trackTime / duration));
                else delay += Math.Max(duration, last.trackTime);
            }
            entry.delay = delay;
            last.next = entry;
            return entry;
        }

        /// <summary>Ends the track's entry (End) and drops its queue.</summary>
        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            tracks[trackIndex] = null;
            current.next = null;
            if (End != null) End(current);
        }

        /// <summary>Advances every track by delta * TimeScale seconds.</summary>
        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry entry = tracks[i];
                if (entry == null) continue;
                float d = delta;
                if (entry.delay > 0)
                {
                    entry.delay -= d;
                    if (entry.delay > 0) continue;
                    d = -entry.delay;
                    entry.delay = 0;
                }
                Advance(i, entry, d);
            }
        }

        void Advance(int index, TrackEntry entry, float delta)
        {
            float from = entry.trackTime;
            entry.trackTime += delta;
            while (true)
            {
                float to = entry.next == null ? entry.trackTime : Math.Min(entry.trackTime, entry.next.delay);
                if (!Play(index, entry, from, to)) return;
                TrackEntry next = entry.next;
                if (next == null || entry.trackTime < next.delay) return;
                next.trackTime = entry.trackTime - next.delay;
                next.delay = 0;
                SetCurrent(index, next);
                if (tracks[index] != next) return;
                entry = next;
                from = 0;
            }
        }

        // Raises the events and completions of the entry's play from track time `from` up to (not
        // including) `to`; false once a handler has taken the entry off its track.
        bool Play(int index, TrackEntry entry, float from, float to)
        {
            float duration = entry.animation.duration;
            if (duration <= 0)
                return !(from <= 0 && to > 0) || Raise(Complete, index, entry);
            int first = entry.loop ? (int)(from / duration) : 0;
            int last = entry.loop ? (int)(to / duration) : 0;
            for (int cycle = first; cycle <= last; cycle++)
            {
                float start = cycle * duration;
                foreach (Event e in entry.animation.events.ToArray())
                {
                    float time = start + e.Time;
                    if (time < from || time >= to) continue;
                    if (Event != null) Event(entry, e);
                    if (tracks[index] != entry) return false;
                }
                float end = start + duration;
                if (from < end && end <= to && !Raise(Complete, index, entry)) return false;
            }
            return true;
        }

        bool Raise(TrackEntryDelegate handlers, int index, TrackEntry entry)
        {
            if (handlers != null) handlers(entry);
            return tracks[index] == entry;
        }

        // Puts the entry on the track; the one it replaces ends, then the new one starts (unless an
        // End handler has already replaced it).
        void SetCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index) tracks.Add(null);
            TrackEntry old = tracks[index];
            tracks[index] = entry;
            if (old != null && End != null) End(old);
            if (tracks[index] == entry && Start != null) Start(entry);
        }
    }
}
