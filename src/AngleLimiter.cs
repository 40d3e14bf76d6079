/*
 * Each frame after animation, keeps a RectTransform's local Z rotation within 60 degrees either
 * side of upright, and sets its height to topBorder whenever a clamp happens.
 */
using UnityEngine;

public class AngleLimiter : MonoBehaviour
{
	public RectTransform RectTransform;
	public float topBorder = 250;
	void Start () 
	{
		
	}
	
	void LateUpdate ()
	{
		var tmp = RectTransform.localRotation.eulerAngles;
		// Euler Z is read in the 0 to 360 range, so 90 becomes 60 and 250 becomes 300, while
		// values from 0 to 60 and 300 to 360 pass unchanged.
		if (tmp.z > 60f && tmp.z <= 180f)
		{
			RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, topBorder);
			tmp.z = 60f;
		}
		if (tmp.z > 180f && tmp.z <= 300f)
		{
			RectTransform.sizeDelta = new Vector2(RectTransform.sizeDelta.x, topBorder);
			tmp.z = 300f;
		}
		RectTransform.localRotation = Quaternion.Euler(tmp);
	}
}
