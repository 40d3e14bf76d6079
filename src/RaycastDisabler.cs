using UnityEngine;

/// <summary>
/// Takes the UI under this object off the pointer while the value set from outside (open windows,
/// pause, comics) is on, through the CanvasGroup on this object.
/// </summary>
public class RaycastDisabler : MonoBehaviour
{
    public void SetOutSideValue(bool value)
    {
        GetComponent<CanvasGroup>().blocksRaycasts = !value;
    }
}
