using UnityEngine;

/// <summary>
///     Уничтожает gameobject после отработки всех анимаций и после delay
/// </summary>
public class DelayedDestroyBehaviour : MonoBehaviour
{
    public float TimeBeforeDestroy = 0.708f;

    void OnEnable()
    {
        // Destruction is scheduled on every enable, TimeBeforeDestroy seconds later (0.708 by
        // default).
        Destroy(gameObject, TimeBeforeDestroy);
    }
}
