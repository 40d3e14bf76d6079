using UnityEngine;

using ExEvent;

public abstract class Singleton<T> : EventBehaviour
{
    /// <summary>
    /// A plain settable property. Each subclass assigns it itself, as StonesController does in its
    /// constructor.
    /// </summary>
    public static T Instance { get; set; }

    protected Singleton()
    {
    }
}
