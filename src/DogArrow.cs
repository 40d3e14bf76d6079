using UnityEngine;

public class DogArrow : MonoBehaviour {

    public Transform dog;

    public Vector3 offset;

	// Use this for initialization
	void OnEnable ()
    {
        // Snapped on enable too, so the arrow never shows one frame at a stale position.
        transform.position = dog.position + offset;
	}
	
	// Update is called once per frame
	void Update ()
    {
        transform.position = dog.position + offset;
	}
}
