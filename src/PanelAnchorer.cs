using UnityEngine;

/// <summary>
/// Keeps a UI panel at its anchor's place each frame; callers also run Update by hand to place it at
/// once.
/// </summary>
public class PanelAnchorer : MonoBehaviour
{
    public Transform anchor;

    public void Update()
    {
        transform.position = anchor.position;
    }
}
