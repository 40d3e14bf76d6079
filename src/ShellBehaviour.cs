/*
 * Trigger relay: a collider carrying a PlayerController wakes the linked shell enemy. Subclasses
 * can override the reaction.
 */
using UnityEngine;

public class ShellBehaviour : MonoBehaviour
{
	public ShellEnemyBehaviour enemy;

	public virtual void OnTriggerEnter2D(Collider2D other)
	{
		PlayerController player = other.gameObject.GetComponent<PlayerController>();

		if (player)
		{
			OnTriggerPlayer();
		}
	}

	protected virtual void OnTriggerPlayer()
	{
		enemy.WakeUp();
	}
}
