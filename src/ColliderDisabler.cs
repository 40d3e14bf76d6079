/*
 * Holds inspector-assigned references to a 2D collider and a renderer and defines no methods.
 */
using UnityEngine;

public class ColliderDisabler : MonoBehaviour
{
    public Collider2D Collider2D;
    public Renderer renderer;
}
