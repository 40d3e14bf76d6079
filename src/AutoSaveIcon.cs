/*
 * Hides itself one second after each enable; Invoke finds Disable by name.
 */
using UnityEngine;

public class AutoSaveIcon : MonoBehaviour {

	void Awake () {
	
	}
	
    void OnEnable()
    {
        Invoke("Disable", 1);
    }

    void Disable()
    {
        gameObject.SetActive(false);
    }
}
