/*
 * Marks a handler method with its event type and enabled-only flag, which EventBehaviour reads to
 * register it.
 */
using System;


namespace ExEvent
{
    public class ExEventHandler : Attribute
    {
        public Type Event;
        public bool OnlyIfEnabled;

        public ExEventHandler(Type type, bool onlyIfEnabled = false)
        {
            Event = type;
            OnlyIfEnabled = onlyIfEnabled;
        }
    }
}
