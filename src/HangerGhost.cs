/*
 * Makes a Rigidbody2D follow this transform through physics: each FixedUpdate that sees a change
 * moves the body with MovePosition and records the new position.
 */
using UnityEngine;

public class HangerGhost : MonoBehaviour
{
	private Transform _transform;
	private Vector3 position;

	public Rigidbody2D Rigidbody2D;

	private void OnEnable()
	{
		_transform = transform;
		position = transform.position;
	}

	void FixedUpdate ()
	{
		if(_transform.localPosition != position)
		{
			Rigidbody2D.MovePosition(_transform.position);

			position = _transform.position;
		}
	}
}
