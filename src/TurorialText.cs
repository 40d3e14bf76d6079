using UnityEngine;

/// <summary>
/// Placeholder component with no behaviour.
/// </summary>
public class TurorialText : MonoBehaviour
{

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
