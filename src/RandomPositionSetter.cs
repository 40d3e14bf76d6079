using UnityEngine;

public class RandomPositionSetter : MonoBehaviour 
{
    public float xMin;
    public float xMax;

    Transform _transform;

    // Use this for initialization
    void Start () 
    {
        _transform = transform;
    }
	
	// Update is called once per frame
	void Update () 
    {
        // Moves to a fresh random x every frame; y is kept and z is set to 0.
        _transform.position = new Vector3(Random.Range(xMin, xMax), _transform.position.y);
    }
}
