/*
 * Turns a BlurEffect on while this object is enabled and off when it is disabled; Awake takes the
 * assigned effect, or else the one on the main camera.
 */
using UnityEngine;

public class BlurBG : MonoBehaviour
{
    public BlurEffect LoadBlurEffect;

    public bool disableInNextTime = true;

    private BlurEffect blurEffect;
    private void Awake()
    {
        blurEffect = LoadBlurEffect ?? Camera.main.GetComponent<BlurEffect>();
    }

    private void OnEnable()
    {
        if (blurEffect)
        {
            blurEffect.enabled = true;
        }
    }

    private void OnDisable()
    {
        if (blurEffect)
        {
            // When disableInNextTime is false, one disable leaves the blur on and sets the flag
            // back to true, so only the following disable turns it off.
            if (!disableInNextTime)
            {
                disableInNextTime = true;
                return;
            }
            blurEffect.enabled = false;
        }
    }
}
