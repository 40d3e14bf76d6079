/*
 * Each physics step, hides the shadow object when the tracked transform is below height 1 and
 * shows it at 1 or above. SetActive is called only when that state changes.
 */
using UnityEngine;

public class DogShadowController : MonoBehaviour
{
    public Transform _cachedTransform;
    public GameObject shadowGO;

    void FixedUpdate()
    {
        if (shadowGO.activeInHierarchy)
        {
            if (_cachedTransform.position.y < 1)
            {
                shadowGO.SetActive(false);
                return;
            }
        }
        else if (!shadowGO.activeInHierarchy)
        {
            if (_cachedTransform.position.y >= 1)
            {
                shadowGO.SetActive(true);
            }
        }
    }
}
