// Stand-in for the Unity engine's RigidbodyType2D (the engine is not here): how a 2D body moves.
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        /// <summary>Gravity and forces change its velocity; solid colliders stop it.</summary>
        Dynamic = 0,
        /// <summary>Moves by its velocity alone, through everything.</summary>
        Kinematic = 1
    }
}
