/*
 * SetSprite assigns a sprite only when the object has a SpriteRenderer and does nothing otherwise;
 * spriteRenderer returns that component or null.
 */
using UnityEngine;

public static class GameObjectExtension
{
    public static void SetSprite(this GameObject go, Sprite sprite)
    {
        var sr = go.GetComponent<SpriteRenderer>();
        if(sr != null)
            go.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    public static SpriteRenderer spriteRenderer(this GameObject go)
    {
        return go.GetComponent<SpriteRenderer>();
    }
}
