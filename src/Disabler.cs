/*
 * Deactivates the assigned GameObject on request, and does nothing when none is assigned.
 */
using UnityEngine;

public class Disabler : MonoBehaviour {

    public GameObject go;

    public void Disable()
    {
        if (go != null)
        {
            go.SetActive(false);
        }
    }
}
