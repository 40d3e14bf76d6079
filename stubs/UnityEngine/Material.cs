// Stand-in for the Unity engine's Material (the engine is not here): a shader and the property values
// set on it (floats, ints, vectors, textures) and its render queue; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            renderQueue = 2000;
        }

        /// <summary>A copy of source with its own property values.</summary>
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            renderQueue = source.renderQueue;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Shader shader { get; set; }

        /// <summary>The queue it is drawn in (2000, geometry, unless set).</summary>
        public int renderQueue { get; set; }

        public void SetFloat(string name, float value)
        {
            properties[name] = value;
        }

        public void SetInt(string name, int value)
        {
            properties[name] = value;
        }

        public void SetVector(string name, Vector4 value)
        {
            properties[name] = value;
        }

        public void SetTexture(string name, Texture value)
        {
            properties[name] = value;
        }
    }
}
