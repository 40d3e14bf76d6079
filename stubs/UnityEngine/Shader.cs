// Stand-in for the Unity engine's Shader (the engine is not here): a named shader asset; the stand-in
// renders nothing, so no shader is supported on its device (as SystemInfo says of image effects).
namespace UnityEngine
{
    public class Shader : Object
    {
        public bool isSupported { get { return false; } }
    }
}
