using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    /// <summary>
    /// Tutorial step this trigger belongs to; the component has no behaviour of its own.
    /// </summary>
    public int stepOfTrigger;

	
	// Update is called once per frame
	void Update () {
	
	}
}
