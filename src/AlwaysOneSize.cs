/*
 * Each late frame sets this object's x scale to the inverse of its parent's, so its width holds
 * steady when the parent is stretched sideways; for example, a parent at 2 gives 0.5.
 */
using UnityEngine;

public class AlwaysOneSize : MonoBehaviour {

	// Use this for initialization
	void Start () 
    {
        t = transform;
	}

    static Vector3 vector = Vector3.one;
    Transform t;
    Vector3 lastParentScale = Vector3.zero;

	void LateUpdate () 
    {
        if (t.localScale.x == t.parent.localScale.x)
        {
            return;
        }
        // A zero parent scale would divide by zero, so x is set to 0 instead.
        if (t.parent.localScale.x == 0f)
        {
            t.localScale = new Vector3(0f, 1f, 1f);
        }
        else
        {
            t.localScale = new Vector3(1 / t.parent.localScale.x, 1, 1);
        }
        lastParentScale = t.parent.localScale;
	}
}
