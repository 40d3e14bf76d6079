/*
 * Resets this RectTransform's world rotation to zero every frame, cancelling any rotation it
 * inherits from its parent.
 */
using UnityEngine;

public class AlwaysZeroAngleBehaviour : MonoBehaviour
{
    static Quaternion angle = Quaternion.Euler(0f, 0f, 0f);

    RectTransform rect;
    private void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    void Update ()
	{
        rect.rotation = angle;
	}
}
