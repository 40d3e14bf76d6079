/*
 * Sets IsCollisioned to true on each physics step in which this object's 2D collider stays in
 * contact with another.
 */
using UnityEngine;

public class GroundCheckBehaviour : MonoBehaviour
{
	public bool IsCollisioned;

	private void OnCollisionStay2D(Collision2D coll)
	{
		IsCollisioned = coll != null;
	}
}
