using UnityEngine;

/// <summary>
/// A torch: used from the item panel it is set at the dog and lights the ground around it (Range)
/// for burnTime seconds; enemies within maxRange are scared of it.
/// </summary>
public class LighterBehaviour : AbstractItem, IBuyAble
{
    public float Range = 2f;
    public float maxRange = 3f;
    public float burnTime = 60f;

    private bool burning;
    private float burnt;

    /// <summary>
    /// The radius it lights now: Range while it burns, nothing once it is out.
    /// </summary>
    public float FactRange
    {
        get { return burning ? Range : 0f; }
    }

    public void OnBuy(bool onlyInventory)
    {
        Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, onlyInventory);
    }

    public override bool ClickFromPanel()
    {
        LighterBehaviour torch = Instantiate(this, PlayerController.Instance.transform.position, Quaternion.identity);
        torch.gameObject.SetActive(true);
        torch.burning = true;
        Singleton<LightController>.Instance.AddLight(torch);
        return true;
    }

    void Update()
    {
        if (!burning)
        {
            return;
        }
        burnt += Time.deltaTime;
        if (burnt >= burnTime)
        {
            Singleton<LightController>.Instance.RemoveLight(this);
            Destroy(gameObject);
        }
    }
}
