using UnityEngine;

/// <summary>
/// A chest in the ground, opened by its key (or a master key) after the dog has waited by it while
/// its progress bar fills; it then grants its awards. Saved as a DBDataBox named by the chest's GUID.
/// </summary>
public class ChestBehaviour : MonoBehaviour, IGuidObject
{
    public KeyBehaviour key;
    public AbstractItem[] awards;
    public Animator animator;
    public Animator CloudAnimation;
    public ChestProgressBarTrigger progressBarTrigger;
    public DBDataBox data;

    public string ItemGUIDString
    {
        get { return GetComponent<GuidForObject>().ItemGUIDString; }
    }

    public bool IsClose()
    {
        return data.IsClosed;
    }

    public bool CheckOnlyPlayer(Collider2D other)
    {
        return other.GetComponent<PlayerController>() != null;
    }

    /// <summary> The dog, holding this chest's key or a master key. </summary>
    public bool CheckPlayer(Collider2D other)
    {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        return CheckOnlyPlayer(other) && (inventory.CheckKey(key) || inventory.IsHaveMasterKey());
    }

    /// <summary> Spends the key (the chest's own before a master key), opens and grants the awards. </summary>
    public void StartOpen()
    {
        InventoryItemsController inventory = Singleton<InventoryItemsController>.Instance;
        if (inventory.CheckKey(key))
        {
            inventory.RemoveKey(key);
        }
        else
        {
            inventory.DeleteMasterKey();
        }
        data.IsClosed = false;
        CloudAnimation.gameObject.SetActive(false);
        animator.Play("Open");
        foreach (AbstractItem award in awards)
        {
            award.OnGetByRoll(1, true, transform.position);
        }
    }
}
