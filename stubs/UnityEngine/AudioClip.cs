// Stand-in for the Unity engine's AudioClip (the engine is not here): a named sound of a length in
// seconds; it holds no samples and makes no sound.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float clipLength;

        public float length { get { return clipLength; } }

        /// <summary>A clip of lengthSamples samples per channel at frequency Hz (the data is not kept).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0 };
        }
    }
}
