/*
 * An item whose icon is its renderer's sprite; buying it records the purchase and places it in an
 * inventory slot.
 */
using UnityEngine;

public class MasterKey : AbstractItem, IGuidObject, ICanBeAddedToPanel, IBuyAble
{
    public SpriteRenderer Renderer;

    public override Sprite GetIcon()
    {
        return Renderer.sprite;
    }

    public GameObject Object { get; private set; }
    public Sprite IconForPanel { get; private set; }

    public override bool ClickFromPanel()
    {
        return false;
    }

    public string ItemGUIDString { get; private set; }
    public void OnBuy(bool onlyInventory)
    {
        Singleton<InventoryItemsController>.Instance.SaveBuyInfoMasterKey();
        // Saves the purchase record first, then places this item, passing onlyInventory on to the
        // controller.
        Singleton<InventoryItemsController>.Instance.SetItemToSlot( this, onlyInventory, -1);
    }
}
