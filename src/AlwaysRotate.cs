/*
 * Spins the object each frame by speed, in degrees per second on each axis.
 */
using UnityEngine;

public class AlwaysRotate : MonoBehaviour
{
    public Vector3 speed;

	void Update ()
	{
	    transform.localRotation = Quaternion.Euler(transform.localRotation.eulerAngles + speed * Time.deltaTime);
	}
}
