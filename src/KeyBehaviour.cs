using UnityEngine;

/// <summary>
/// A key lying in the ground or in the field: an item saved as its own DBDataKey row, shown on the
/// key sticker with stickerSprite once picked up; it opens the chest that names it.
/// </summary>
public class KeyBehaviour : ItemBehaviour
{
    public DBDataKey data;
    public Sprite stickerSprite;
}
