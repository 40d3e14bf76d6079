/*
 * While changeTimescale is set, writes timeScale to Time.timeScale every frame.
 */
using UnityEngine;

public class TimeLord : MonoBehaviour
{
    public float timeScale;
    public bool changeTimescale;

	void Update ()
	{
	    if(!changeTimescale)
	        return;

	    Time.timeScale = timeScale;
	}
}
