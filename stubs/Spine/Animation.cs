// Stand-in for the Spine runtime's Animation (the runtime is not here): a name, a length and the
// events it raises at their times; the skeleton data holds what the host declares.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string name;
        public float duration;
        internal readonly List<Event> events = new List<Event>();

        public Animation(string name, float duration)
        {
            this.name = name;
            this.duration = duration;
        }

        public string Name { get { return name; } }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        /// <summary>Host side: the animation raises an event of that name at time seconds into each
        /// play of it. Returns the animation, so that declarations chain.</summary>
        public Animation AddEvent(string eventName, float time)
        {
            Event e = new Event(time, new EventData(eventName));
            int i = events.FindLastIndex(other => other.Time <= time);
            events.Insert(i + 1, e);
            return this;
        }
    }
}
