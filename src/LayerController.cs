/*
 * Start and Update are both empty, so attaching this component has no effect at runtime.
 */
using UnityEngine;

public class LayerController : MonoBehaviour
{
	void Start()
	{
	}
	
	void Update()
	{
	}
}
