using System;
using System.Collections.Generic;
using System.Reflection;

namespace ExEvent
{
    /// <summary>
    /// Keeps, per event type, the handler methods that EventBehaviours registered and calls them on
    /// their targets when an event of that type is raised.
    /// </summary>
    public class EventDispatcher
    {
        private class Handler
        {
            public EventBehaviour target;
            public MethodInfo method;
            public bool onlyIfEnabled;
        }

        private static EventDispatcher instance;

        public static EventDispatcher Instance
        {
            get
            {
                if (instance == null)
                    instance = new EventDispatcher();
                return instance;
            }
        }

        private Dictionary<Type, List<Handler>> handlers = new Dictionary<Type, List<Handler>>();

        public void RegisterMessageHandler(Type type, bool onlyIfEnabled, EventBehaviour target, MethodInfo method)
        {
            List<Handler> list;
            if (!handlers.TryGetValue(type, out list))
            {
                list = new List<Handler>();
                handlers.Add(type, list);
            }
            list.Add(new Handler() { target = target, method = method, onlyIfEnabled = onlyIfEnabled });
        }

        public void UnregisterMessageHandler(Type type, EventBehaviour target, MethodInfo method)
        {
            List<Handler> list;
            if (handlers.TryGetValue(type, out list))
                list.RemoveAll(h => ReferenceEquals(h.target, target) && h.method == method);
        }

        /// <summary>
        /// Calls the handlers of the event's type in the order they registered. A handler marked
        /// only-if-enabled is skipped while its behaviour is not active and enabled.
        /// </summary>
        public void Call(BaseEvent e)
        {
            List<Handler> list;
            if (!handlers.TryGetValue(e.GetType(), out list))
                return;

            // A copy, since a handler may register or unregister others while the event runs.
            foreach (Handler h in list.ToArray())
            {
                if (h.onlyIfEnabled && !h.target.isActiveAndEnabled)
                    continue;
                h.method.Invoke(h.method.IsStatic ? null : h.target, new object[] { e });
            }
        }
    }
}
