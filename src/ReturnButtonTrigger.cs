/*
 * Moves itself out from under its parent on Start but keeps following that former parent's x and y
 * at a fixed z. It forwards the player's trigger enter and exit to the parent's IReturableToBag
 * component.
 */
using UnityEngine;

public class ReturnButtonTrigger : MonoBehaviour {

    Transform parent;

    IReturableToBag _returnableObject;

    public float zOffset = 0;

    IReturableToBag returnableObject
    {
        get
        {
            return _returnableObject;
        }
    }

	// Use this for initialization
	void Start () {
	    _returnableObject = transform.parent.GetComponent<IReturableToBag>();
        parent = transform.parent;
        // After re-parenting to the grandparent, the object no longer inherits the parent's
        // rotation or scale, and only position is copied in Update.
        transform.parent = transform.parent.parent;
	}
	
	// Update is called once per frame
	void Update ()
	{
	    // zOffset replaces the parent's z each frame, so draw depth stays fixed while the object
	    // tracks the parent in x and y.
	    transform.position = new Vector3(parent.transform.position.x, parent.transform.position.y, zOffset);
	}

    public void OnTriggerEnter2D(Collider2D coll)
    {
        var player = coll.gameObject.GetComponent<PlayerController>();

        if (player != null)
        {
            // Only colliders whose own GameObject has a PlayerController count; the interface must
            // have been found on the parent in Start.
            returnableObject.OnTriggerOn();
        }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        var player = coll.gameObject.GetComponent<PlayerController>();

        if (player != null)
        {
            returnableObject.OnTriggerOff();
        }
    }
}
