/*
 * Re-raises this object's 2D trigger enter, stay and exit messages as C# events, so other scripts
 * can react to colliders touching this object.
 */
using System;
using UnityEngine;

public class ReferedTrigger : MonoBehaviour
{

    public event EventHandler<ReferedTriggerArgs> OnTriggerExit2DEvent;
    public event EventHandler<ReferedTriggerArgs> OnTriggerStay2DEvent;
    public event EventHandler<ReferedTriggerArgs> OnTriggerEnter2DEvent;

    public void OnTriggerExit2D(Collider2D other)
    {
        RaiseEvent(OnTriggerExit2DEvent, other);
    }

    public void OnTriggerStay2D(Collider2D other)
    {
        RaiseEvent(OnTriggerStay2DEvent, other);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        RaiseEvent(OnTriggerEnter2DEvent, other);
    }

    private void RaiseEvent(EventHandler<ReferedTriggerArgs> e, Collider2D col)
    {
        // Each raise makes a new args object that carries the other collider; with no subscribers
        // nothing is sent.
        if (e != null)
            e(this, new ReferedTriggerArgs(){other = col});
    }

    /// <summary>
    /// Carries the collider from the trigger message.
    /// </summary>
    public class ReferedTriggerArgs : EventArgs
    {
        public Collider2D other;
    }
}
