using UnityEngine.UI;

/// <summary>
/// One slot of the item panel: the item it holds, shown by its icon and count; a tap on it goes to
/// ItemPanelController.OnClick.
/// </summary>
public class InventoryElement : SlotContainer
{
    public ItemData item;
    public Image icon;

    public override void SetItem(ItemData item, bool playAnim = true)
    {
        this.item = item;
        icon.sprite = item.item.GetIcon();
        icon.gameObject.SetActive(true);
        lbl_count.text = item.count.ToString();
        lbl_count.gameObject.SetActive(item.count > 1);
        if (playAnim)
        {
            PlayAddAnimation();
        }
    }

    public override void SetItem(ItemData item, AbstractChestDropSlot parentSlot, bool playAnim = true)
    {
        SetItem(item, playAnim);
    }

    public override void Clear()
    {
        item = null;
        icon.gameObject.SetActive(false);
        lbl_count.gameObject.SetActive(false);
    }
}
