namespace ExEvent
{
    /// <summary>
    /// Base class for event, all custom event must inherit from this
    /// </summary>
    public abstract class BaseEvent
    {
        /// <summary>
        /// Call event to event dispatcher
        /// </summary>
        /// <param name="e">Your custom event</param>
        public static void Call(BaseEvent e)
        {
            // Forwards the event to the shared EventDispatcher.
            EventDispatcher.Instance.Call(e);
        }
    }
}
