using System.Collections;
using UnityEngine;

/// <summary>
/// Dynamite: bought into the bag, and used from the item panel it is set at the dog and blows up the
/// blocks within range after explodeDelay seconds.
/// </summary>
public class TNTBehaviour : AbstractItem, IBuyAble
{
    public int range = 3;
    public float explodeDelay = 3f;

    public void OnBuy(bool onlyInventory)
    {
        Singleton<InventoryItemsController>.Instance.SetItemToSlot(this, onlyInventory);
    }

    public override bool ClickFromPanel()
    {
        TNTBehaviour tnt = Instantiate(this, PlayerController.Instance.transform.position, Quaternion.identity);
        tnt.gameObject.SetActive(true);
        tnt.StartCoroutine(tnt.ExplodeCoroutine());
        if (IngameTutorial.instance != null)
        {
            IngameTutorial.instance.OnTntUse(tnt);
        }
        return true;
    }

    IEnumerator ExplodeCoroutine()
    {
        float time = 0;
        while (time < explodeDelay)
        {
            if (IngameTutorial.instance != null && Singleton<MapController>.Instance.DogInExplodeZone(range, transform.position))
            {
                IngameTutorial.instance.OnDogInTntZone();
            }
            time += Time.deltaTime;
            yield return null;
        }
        Singleton<MapController>.Instance.ExplodeZone(range, transform.position, true, true, null, true, true, true, false);
        if (IngameTutorial.instance != null)
        {
            IngameTutorial.instance.OnTntExplode(this);
        }
        Destroy(gameObject);
    }
}
