/*
 * Lets the animator trigger's bar start only after RollController reports wasOpened.
 */
using UnityEngine;

public class RollTrigger : SimpleAnimatorTrigger
{	protected override bool CanOpen()
	{
	    return RollController.instance.wasOpened;
	}
    }
