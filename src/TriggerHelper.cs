/*
 * Hands this object's 2D trigger enter and exit to the OnEnter and OnExit delegates and does
 * nothing when one is unset; TunnelBehaviour assigns both in OnEnable.
 */
using UnityEngine;

public class TriggerHelper : MonoBehaviour
{
    /// <summary>
    /// These are plain delegate fields: assigning replaces a handler, and += adds one.
    /// </summary>
    public System.Action<Collider2D> OnEnter;
    public System.Action<Collider2D> OnExit;
    
    void OnTriggerEnter2D(Collider2D coll)
    {
        if (OnEnter != null)
        {
        	OnEnter(coll);	
        }
            
    }
    
    void OnTriggerExit2D(Collider2D coll)
    {
        if (OnExit != null)
        {
        	OnExit(coll);	
        }
    }
}
