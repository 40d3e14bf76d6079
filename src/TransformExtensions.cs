/*
 * Searches depth-first from target itself through its children in index order, returning the first
 * transform with exactly that name, or null.
 */
using UnityEngine;

public static class TransformExtensions
{
    public static Transform Search(this Transform target, string name)
    {
        if (target.name == name) return target;

        for (int i = 0; i < target.childCount; ++i)
        {
            var result = Search(target.GetChild(i), name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }
}
