/*
 * Subclasses SimpleAnimatorTrigger with two switches: HideStateFix keeps trigger entries from
 * reaching the base handler, and ShowStateFix keeps exits from reaching it.
 */
using UnityEngine;

/// <summary>
/// Animator Trigger, corrrecting specified stage on OnTriggerEnter/OnTriggerExit
/// </summary>
public class ExtendedAnimatorTrigger : SimpleAnimatorTrigger
{
    public bool ShowStateFix = false;
    public bool HideStateFix = false;

    public override void OnTriggerEnter2D(Collider2D other)
    {
        if(!HideStateFix)
        {
            base.OnTriggerEnter2D(other);
        }
    }

    public override void OnTriggerExit2D(Collider2D other)
    {
        if(!ShowStateFix)
        {
            base.OnTriggerExit2D(other);
        }
    }
}
