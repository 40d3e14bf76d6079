/*
 * Component with an empty OnDisable; it has no behaviour.
 */
using UnityEngine;

public class AlwaysPlaySound : MonoBehaviour
{
	private void OnDisable()
	{
	}
}
