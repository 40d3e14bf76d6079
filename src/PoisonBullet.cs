/*
 * A bullet that applies base damage plus timed poison to the player and moves at constant
 * velocity.
 */
using UnityEngine;

public class PoisonBullet : Bullet
{
	public float timeActive;
	public float timeDeltaDamage;
	public float damageValue;

	protected override void PlayerDamage (PlayerController player)
	{
		base.PlayerDamage (player);

		player.SetPoison (timeActive, timeDeltaDamage, damageValue);
	}
	protected override void Move ()
	{
		base.Move ();
		rb.velocity = GetMoveVector() * speedMove;
	}
}
