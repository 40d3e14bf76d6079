/*
 * Forwards its Action call to the linked item behaviour's OnCenterFlyAnimation.
 */
using UnityEngine;

public class ItemBehaviourAnimationTrigger : MonoBehaviour
{
    public ItemBehaviour itemBehaviour;

    public void Action()
    {
        itemBehaviour.OnCenterFlyAnimation();
    }
}
