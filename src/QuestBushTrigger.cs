/*
 * Keeps one static flag shared by every instance: it is set when any collider enters a trigger and
 * cleared when any collider leaves.
 */
using UnityEngine;

public class QuestBushTrigger : MonoBehaviour
{
    public static bool triggered;

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        triggered = true;
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        triggered = false;
    }
}
