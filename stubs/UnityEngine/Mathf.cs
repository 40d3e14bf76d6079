// Stand-in for the Unity engine's Mathf (the engine is not here): float maths helpers.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }
    }
}
