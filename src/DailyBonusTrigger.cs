/*
 * Lets the chest trigger open only while the daily bonus can still be claimed.
 */
using UnityEngine;

public class DailyBonusTrigger : SimpleAnimatorTrigger
{
	public DailyBonusController controller;

    protected override bool CanOpen()
    {
        return controller.CanGetBonus();
    }
}
