/*
 * Deactivates its game object a set number of seconds after each enable.
 */
using UnityEngine;

public class DelayedDisableBehavior : MonoBehaviour
{
	public float time;

	void OnEnable(){
		Invoke("Disable",time);
	}

	public void Disable(){
		this.gameObject.SetActive(false);
	}
}
