/*
 * Disable deactivates go only when the animator runs forward with posAnim set, or runs backward
 * with it cleared.
 */
using UnityEngine;

public class AnimSpeedDisabled : MonoBehaviour
{
    public Animator Animator;
    public GameObject go;
    public bool posAnim;

    public void Disable()
    {
        if (posAnim && Animator.speed > 0)
        {
            go.SetActive(false);
        }
        if (!posAnim && Animator.speed < 0)
        {
            go.SetActive(false);
        }
    }
}
