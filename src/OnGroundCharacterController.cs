using UnityEngine;
using Spine.Unity;

/// <summary>
/// A character standing on the ground in a window or by the portal; its owner plays its Spine
/// animations by name.
/// </summary>
public class OnGroundCharacterController : MonoBehaviour
{
    public SkeletonAnimation anim;
}
