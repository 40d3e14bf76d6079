using System.Reflection;
using UnityEngine;

namespace ExEvent
{
    /// <summary>
    /// Unity3D MonoBehaviour event receiver.
    /// Automatic subscribe all method that marked with ExEventHandler attribute and instance that inherit from EventBehaviour.
    /// Instance of EventBehaviour that doesn't not have any ExEventHandler attribute will not be registered to EventDispatcher
    /// </summary>
    public class EventBehaviour : MonoBehaviour
    {
        /// <summary>
        /// Covers public, private and static methods, including inherited static ones.
        /// </summary>
        private BindingFlags m_bingingFlags = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.Public;

        /// <summary>
        /// Unsubscribe method from EventDispatcher
        /// </summary>
        /// <param name="method">Method to unregister</param>
        /// <param name="attrs">ExEventHandler attribute contains event type and onlyIfEnabled flag</param>
        protected void Unsubscribe(MethodInfo method, ExEventHandler[] attrs)
        {
            for (int i = 0; i < attrs.Length; i++)
            {
                EventDispatcher.Instance.UnregisterMessageHandler(attrs[i].Event, this, method);
            }
        }

        /// <summary>
        /// Unsubscribe method from EventDispatcher
        /// </summary>
        /// <param name="mi">Method to unregister</param>
        protected void Unsubscribe(MethodInfo mi)
        {
            // Reads the handler attributes itself, so callers need only pass the method.
            ExEventHandler[] attrs = (ExEventHandler[])mi.GetCustomAttributes(typeof(ExEventHandler), true);
            for (int i = 0; i < attrs.Length; i++)
            {
                EventDispatcher.Instance.UnregisterMessageHandler(attrs[i].Event, this, mi);
            }
        }

        /// <summary>
        /// Registers each method marked with ExEventHandler once for each attribute, passing its
        /// event type and OnlyIfEnabled flag. Subclasses that override Awake must call base.Awake,
        /// or none of their handlers get registered.
        /// </summary>
        protected virtual void Awake()
        {
            MethodInfo[] methods = GetType().GetMethods(m_bingingFlags);
            foreach (MethodInfo method in methods)
            {
                ExEventHandler[] attrs = (ExEventHandler[])method.GetCustomAttributes(typeof(ExEventHandler), true);

                if (attrs.Length == 0) continue;

                for (int i = 0; i < attrs.Length; i++)
                {
                    EventDispatcher.Instance.RegisterMessageHandler(attrs[i].Event, attrs[i].OnlyIfEnabled, this, method);
                }

            }
        }

        /// <summary>
        /// Removes the registrations made in Awake so the dispatcher holds no handlers for this
        /// object once it is destroyed. Overrides must call base.OnDestroy.
        /// </summary>
        protected virtual void OnDestroy()
        {
            MethodInfo[] methods = GetType().GetMethods(m_bingingFlags);
            foreach (MethodInfo method in methods)
            {
                ExEventHandler[] attrs = (ExEventHandler[])method.GetCustomAttributes(typeof(ExEventHandler), true);

                if (attrs.Length == 0) continue;

                for (int i = 0; i < attrs.Length; i++)
                {
                    Unsubscribe(method, attrs);
                }
            }
        }
    }
}
