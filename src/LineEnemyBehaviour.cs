/*
 * Moves an enemy back and forth along a LineOfLineEnemy curve, one local unit per second, taking
 * height and tilt from the line at each x. Sleep stops it, and WakeUp switches it from Sleep to
 * Follow. While following, entering an enemy light turns it away from the nearest fire once per
 * entry. GoOut requests are turned back into Follow.
 */
using UnityEngine;

public class LineEnemyBehaviour : AbstractEnemyBehaviour
{
	public LineOfLineEnemy line;
	public override void Follow()
	{
		Vector3 pos = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.localScale.z);
		if (positiveMoving)
		{
			pos.x += Time.deltaTime;
			if (pos.x > line.rightMoveBorder)
			{
				pos.x = line.rightMoveBorder;
				// While inside a light, the enemy stays clamped at the border instead of turning,
				// until the light is gone.
				if (isliteNear) return;
				positiveMoving = false;
				animator.SetFlip(true);
			}
			pos.y = line.GetYForX(pos.x);
			transform.localRotation = Quaternion.Euler(0f, 0f, line.GetAngleForY(pos.x));
			transform.localPosition = pos;
		}
		else
		{
			pos.x -= Time.deltaTime;
			if (pos.x < line.leftMoveBorder)
			{
				pos.x = line.leftMoveBorder;
				if (isliteNear) return;
				positiveMoving = true;
				animator.SetFlip(false);
			}
			pos.y = line.GetYForX(pos.x);
			transform.localRotation = Quaternion.Euler(0f, 0f, line.GetAngleForY(pos.x));
			transform.localPosition = pos;
		}
	}

	public override void Attack()
	{
		// Attacks are skipped while DeathContoller.Instance.IsAlive is false.
		if (!DeathContoller.Instance.IsAlive)
		{
			return;
		}

		base.Attack();
	}

	public void Sleep()
	{
		state = EnemyState.Sleep;
		animator.StopAnimation(0);
		animator.PlayPassiveHead(false);
	}

	bool isliteNear;

	void FixedUpdate()
	{
		if (state == EnemyState.Follow && LightController.Instance != null)
		{
			bool lightNear = LightController.Instance.IsNearEnemyLight(transform.position);
			if (lightNear && !isliteNear)
			{
				isliteNear = lightNear;

				animator.SetFlip(positiveMoving);
				positiveMoving = !positiveMoving;

				LighterBehaviour near = LightController.Instance.GetNearestFire(transform.position);
				if (near != null)
				{
					lighter = near;
				}

				if (lighter != null)
				{
					// Heads away from the fire: positiveMoving is true when the enemy is to the
					// right of it.
					positiveMoving = transform.position.x > lighter.transform.position.x;
				}

				animator.SetFlip(!positiveMoving);
				AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ENEMY_GO_OUT_BY_LIGHT, 1);
			}
			// The flag clears only after leaving the light, so the reversal happens once per
			// entry.
			if (!lightNear) isliteNear = lightNear;
		}
	}

	LighterBehaviour lighter;

	public override void SetStateForce(EnemyState state)
	{
		base.SetStateForce(state);
		if (state == EnemyState.GoOut)
		{
			this.state = EnemyState.Follow;
		}
	}


	public override void WakeUp()
	{
		if (state != EnemyState.Sleep)
		{
			return;
		}

		state = EnemyState.Follow;
		animator.PlayAgressiveHead(false);
		animator.PlayIdleBody(false);
		animator.PlayAudioMove();
	}

	public override void ShowStats()
	{
	}

	bool positiveMoving = true;
	public override bool isFlying()
	{
		return false;
	}
}
