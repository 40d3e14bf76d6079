// Stand-in for the Particle Designer emitter component (SeventyOneSquared's PDUnity; the plugin is not
// here): src/ only turns its object on and off, so it holds nothing of its own and draws nothing.
using UnityEngine;

namespace SeventyOneSquared
{
    public class PDUnity : MonoBehaviour
    {
    }
}
