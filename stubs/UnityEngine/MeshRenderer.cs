// Stand-in for the Unity engine's MeshRenderer (the engine is not here): a Renderer of a mesh (Spine
// skeletons, TextMesh); nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
