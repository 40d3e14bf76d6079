/*
 * Declares an empty component whose Start and Update do nothing, so attaching it adds no
 * behaviour.
 */
using UnityEngine;

public class HangerSwayer : MonoBehaviour
{
	void Start()
	{
		
	}
	
	void Update ()
	{
		
	}
}
