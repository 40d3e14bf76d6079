/*
 * Destroys its own GameObject ten seconds after Start, through a coroutine.
 */
using UnityEngine;
using System.Collections;

public class AutoDestroyRocket : MonoBehaviour {

	// Use this for initialization
	void Start () {
	    StartCoroutine(DestroyCoroutine());	
	}
	
    IEnumerator DestroyCoroutine()
    {
        yield return new WaitForSeconds(10);
        Destroy(gameObject);
    }
}
