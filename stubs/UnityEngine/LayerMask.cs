// Stand-in for the Unity engine's LayerMask (the engine is not here): the project's layer names,
// Unity's built-in ones, and each new name asked for gets the next free index from 8.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        static LayerMask()
        {
            Reset();
        }

        public static int NameToLayer(string layerName)
        {
            int layer;
            if (!layers.TryGetValue(layerName, out layer))
            {
                layer = 8;
                while (layers.ContainsValue(layer)) layer++;
                layers[layerName] = layer;
            }
            return layer;
        }

        internal static void Reset()
        {
            layers.Clear();
            layers["Default"] = 0;
            layers["TransparentFX"] = 1;
            layers["Ignore Raycast"] = 2;
            layers["Water"] = 4;
            layers["UI"] = 5;
        }
    }
}
