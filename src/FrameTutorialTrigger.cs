using UnityEngine;

/// <summary>
/// Marks an object with the tutorial frame type it stands for.
/// </summary>
public class FrameTutorialTrigger : MonoBehaviour
{
    public FrameTutorialTypes type;
}
