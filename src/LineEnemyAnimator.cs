/*
 * Enemy animator that runs the base start-up, then hides the wings.
 */
using UnityEngine;

public class LineEnemyAnimator : AbstractEnemyAnimator
{
	public override void Start()
	{
		base.Start();
		wings.SetActive(false);
	}
}
