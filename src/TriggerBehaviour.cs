/*
 * Passes the player's entering and leaving of this 2D trigger to a listener on Target, along with
 * this object's name.
 */
using UnityEngine;

public class TriggerBehaviour : MonoBehaviour
{
    public GameObject Target;

    private ITriggerListener Listener;

    private void Start()
    {
        // Only a TopBlockController on Target becomes the listener; otherwise Listener stays null
        // and trigger messages are ignored.
        var toper = Target.GetComponent<TopBlockController>();
        if (toper != null)
        {
	    Listener = toper;
	    return;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.GetComponent<PlayerController>() && Listener != null)
        {
            // Sends this GameObject's name, so the listener receives which trigger fired.
            Listener.Triggered(name);
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.GetComponent<PlayerController>() && Listener != null)
        {
            Listener.Detriggered(name);
        }
    }
}
