/*
 * Plays the enemy stat animation every 1.5 seconds while a player collider stays inside this
 * trigger, starting at once on entry.
 */
using UnityEngine;
using System.Collections;

public class EnemyStatsInvoker : MonoBehaviour
{
    IEnumerator StatsCoroutine()
    {

        while (true)
        {
            StatsController.instance.ShowEnemyStatAnim();
            yield return new WaitForSeconds(1.5f);
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        PlayerController player = other.gameObject.GetComponent<PlayerController>();

        if (player)
        {

            // Stops every coroutine on this behaviour, so one exit ends all loops started by
            // repeated player entries.
            this.StopAllCoroutines();
        }
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {

        PlayerController player = other.gameObject.GetComponent<PlayerController>();

        if (player)
        {
            this.StartCoroutine(StatsCoroutine());
        }
    }
}
