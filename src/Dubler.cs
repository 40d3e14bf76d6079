/*
 * Copies another RectTransform's anchored position and scale onto its own each frame. While the
 * target is inactive it is skipped unless cloneActiveState is set, which also mirrors the target's
 * active state.
 */
using UnityEngine;

public class Dubler : MonoBehaviour
{
    public RectTransform transform;
    public Camera cam;
    public RectTransform targetTransform;
    public Canvas targetCam;
    public bool cloneActiveState;


    // Update is called once per frame
    void Update()
    {
        if (!cloneActiveState && !targetTransform.gameObject.activeInHierarchy)
            return;
        

        transform.anchoredPosition = targetTransform.anchoredPosition;
        transform.localScale = targetTransform.localScale;

        if (cloneActiveState && transform.gameObject.activeInHierarchy != targetTransform.gameObject.activeInHierarchy)
            transform.gameObject.SetActive(targetTransform.gameObject.activeInHierarchy);
    }
}
