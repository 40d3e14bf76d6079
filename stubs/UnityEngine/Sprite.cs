// Stand-in for the Unity engine's Sprite (the engine is not here): an image asset, known by its name;
// nothing is drawn.
namespace UnityEngine
{
    public class Sprite : Object
    {
    }
}
