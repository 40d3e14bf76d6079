/*
 * A singleton-based component that declares no members of its own.
 */
using UnityEngine;

public class PlayerAnimationBehaviour : Singleton<PlayerAnimationBehaviour>
{

}
