// Stand-in for the Unity engine's AudioClip (the engine is not here): a named sound; it holds no
// samples and makes no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
