/*
 * Turns a Spine skeleton animation off while its renderer is off screen and back on when it
 * becomes visible. Start checks once, for objects that begin invisible.
 */
using UnityEngine;
using Spine.Unity;

[RequireComponent(typeof(SkeletonAnimation))]
public class InvisibleDisabler : MonoBehaviour
{
    public bool ReinitOnEnable = false;
    SkeletonAnimation skeletonAnimation;


    void Awake()
    {
        skeletonAnimation = GetComponent<SkeletonAnimation>();
    }

    void Start()
    {
        if (!skeletonAnimation.GetComponent<MeshRenderer>().isVisible)
        {
            OnBecameInvisible();
        }
    }

    void OnBecameInvisible()
    {
        skeletonAnimation.enabled = false;
        if (skeletonAnimation.state != null && skeletonAnimation.state.GetCurrent(0) != null)
        {
            // Jumping track 0 to its animation's duration leaves it on the last frame while
            // disabled.
            skeletonAnimation.state.GetCurrent(0).trackTime = skeletonAnimation.state.GetCurrent(0).animation.Duration;
        }

        if (ReinitOnEnable)
        {
            skeletonAnimation.Initialize(true);
        }
    }

    void OnBecameVisible()
    {
        skeletonAnimation.enabled = true;
        skeletonAnimation.state.TimeScale = 1.0f;
    }
}
