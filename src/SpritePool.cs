using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A shared pool of SpriteRenderers for the blocks' borders and fills: GetSprite hands out a free
/// one (or makes one), DisableObject hides a renderer and takes it back if the pool made it.
/// </summary>
public static class SpritePool
{
    private static readonly Stack<SpriteRenderer> free = new Stack<SpriteRenderer>();
    private static readonly HashSet<SpriteRenderer> made = new HashSet<SpriteRenderer>();

    public static SpriteRenderer GetSprite(Color color, int sortingOrder, int sortingLayerID)
    {
        SpriteRenderer sr = null;
        // Renderers destroyed with a scene are dropped.
        while (sr == null && free.Count > 0)
            sr = free.Pop();
        if (sr == null)
        {
            sr = new GameObject("PooledSprite").AddComponent<SpriteRenderer>();
            made.Add(sr);
        }
        sr.color = color;
        sr.sortingOrder = sortingOrder;
        sr.sortingLayerID = sortingLayerID;
        return sr;
    }

    public static void DisableObject(SpriteRenderer sr)
    {
        if (sr == null)
            return;
        sr.gameObject.SetActive(false);
        if (!made.Contains(sr) || free.Contains(sr))
            return;
        // Unparented, so it outlives the block that used it.
        sr.transform.SetParent(null);
        free.Push(sr);
    }
}
