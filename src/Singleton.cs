using UnityEngine;

using ExEvent;

public abstract class Singleton<T> : EventBehaviour
{
    /// <summary>
    /// A plain settable property. Each subclass assigns it itself, as StonesController does in its
    /// constructor.
    /// </summary>
    public static T Instance { get; set; }

    /// <summary>
    /// The lower-case alias that many callers read and assign: the same object as Instance.
    /// </summary>
    public static T instance
    {
        get { return Instance; }
        set { Instance = value; }
    }

    protected Singleton()
    {
    }
}
