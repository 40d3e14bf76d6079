/*
 * Passes a player's entry into and exit from this trigger on to an enemy, calling a method by name
 * through InvokeMethod. Only colliders with a PlayerController count. Entry sets PlayerInside and
 * calls method, while exit clears it and calls OnExitMethod. An empty method name makes that event
 * do nothing, and subclasses can override either hook.
 */
using UnityEngine;
using VoxelBusters.Utility;

public class EnemyTrigger : MonoBehaviour
{
    public AbstractEnemyBehaviour enemy;
    public string method;
    public bool testEnter = false;
    public bool testExit = false;
    public string OnExitMethod;

    public bool PlayerInside;

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        PlayerController player = other.gameObject.GetComponent<PlayerController>();
        if (player)
        {
            PlayerInside = true;
            OnTriggerPlayer();
        }
    }

    public virtual void OnTriggerExit2D(Collider2D other)
    {
        PlayerController player = other.gameObject.GetComponent<PlayerController>();
        if (player)
        {
            PlayerInside = false;
            OnTriggerExitPlayer();
        }
    }

    protected virtual void OnTriggerPlayer()
    {
        if (string.IsNullOrEmpty(method))
        {
            return;
        }
        enemy.InvokeMethod(method);
    }

    protected virtual void OnTriggerExitPlayer()
    {
        if (string.IsNullOrEmpty(OnExitMethod))
        {
            return;
        }
        enemy.InvokeMethod(OnExitMethod);
    }
}
