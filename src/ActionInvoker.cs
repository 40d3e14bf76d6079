/*
 * Empty component; its Start and Update do nothing.
 */
using UnityEngine;

public class ActionInvoker : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{
	}
}
