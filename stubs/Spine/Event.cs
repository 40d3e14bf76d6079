// Stand-in for the Spine runtime's Event and EventData (the runtime is not here): an event that an
// animation raises at a time of its play, under the name the host declared for it.
namespace Spine
{
    public class EventData
    {
        public EventData(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class Event
    {
        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
        }

        public EventData Data { get; private set; }

        /// <summary>The time in the animation at which the event is raised.</summary>
        public float Time { get; private set; }
    }
}
