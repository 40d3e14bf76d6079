/*
 * Holds the items placed in the bag and keeps the bag bar in step with them. The bar shows item
 * count over Total, which is the upgrade level's maximum plus any bag buff. Items enter through
 * PlaceToBag, and they leave by being dropped at the player (SpawnAllBag, SpawnLastItemInBag) or
 * by being sold one at a time in RemoveAllFromBagCoroutine. The save flag marks changes for Save,
 * which writes the bag as a list of guids; Load recreates the items from them at startup, and the
 * dog moving cancels a running sale.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

public class BagController : Singleton<BagController>
{
    public CircleBarBehaviour BagBar;
    public UpgradeWindowPanel Upgrader;

    /// <summary>
    /// Ends the sell loop at its next pass; StopRemoveAll and movement set it, and the start of a
    /// sale clears it.
    /// </summary>
    public static bool CancelSell = false;

    private const int BAG_U_KEY_ID = 1;

    public List<ItemBehaviour> _itemsInBag = new List<ItemBehaviour>();
    public int _Total;

    private DBParametrData bagData;
    private DBBagData deserializedBagData;
    /// <summary>
    /// Dirty flag for Save; many paths set it, including every SetBag call.
    /// </summary>
    bool save = false;
    bool _isRemoving = false;
    public ItemSellCloudBehaviour cloud;

    public int Total
    {
        get
        {
            // Example: an upgrade maximum of 10 and a buff of 2 give a Total of 12.
            return _Total + BuffController.Instance.GetBagMaxMofidy();
        }
        set
        {
            _Total = value;
        }
    }

    public BagController()
    {
        Instance = this;
    }

    /// <summary>
    /// Empties the bag at the player, one free item per entry, each with a random upward velocity.
    /// Null entries are skipped, and the finally block clears the list even if a spawn throws.
    /// Afterwards, destroyed entries, which compare equal to null in Unity, are pruned from the
    /// items registry.
    /// </summary>
    public void SpawnAllBag()
    {
        Vector3 position = PlayerController.Instance.transform.position;
        try
        {
            while (_itemsInBag.Any())
            {
                var item = _itemsInBag.FirstOrDefault();
                _itemsInBag.RemoveAt(0);
                if (item == null)
                {
                    continue;
                }

                var body = ItemsController.Instance.SpawnFreeItem(item.ItemGUIDString, position, item.GetCount()).GetComponent<Rigidbody2D>();
                body.velocity = new Vector2(Random.Range(-3.5f, 3f), Random.Range(2.5f, 4f));
                save = true;
            }
        }
        finally
        {
            _itemsInBag.Clear();
        }
        ItemsController.Instance.Items.RemoveAll(delegate (ItemBehaviour behaviour) { return behaviour == null; });
        SetBag(0, true);
    }

    /// <summary>
    /// Drops only the newest item, so a bag two over capacity loses one item per call.
    /// </summary>
    void SpawnLastItemInBag()
    {
        var item = _itemsInBag.LastOrDefault();
        if (item == null)
        {
            return;
        }

        var body = ItemsController.Instance.SpawnFreeItem(item.ItemGUIDString, PlayerController.Instance.transform.position, item.GetCount()).GetComponent<Rigidbody2D>();
        body.velocity = new Vector2(Random.Range(-3.5f, 3f), Random.Range(2.5f, 4f));
        _itemsInBag.Remove(item);
        save = true;
    }

    public bool HaveItems()
    {
        return _itemsInBag.Any();
    }

    void Start()
    {
        Total = (int)Upgrader.GetMaxValue();
        SetBag((float)_itemsInBag.Count / Total, true);
        Upgrader.OnUpgrade += OnUpgradeBag;
        BuffController.onChangeBuff += OnChangeBuff;
        DogBehaviour.instance.OnStateChange += DogBehaviourOnOnStateChange;
    }

    public bool IsEnoughSpace()
    {
        return _itemsInBag.Count < Total;
    }

    void Awake()
    {
        // Throws if the bar or the upgrader is not wired, and loads the upgrade level before the
        // saved items.
        if (BagBar == null) throw new System.NullReferenceException("BagBar");
        if (Upgrader == null) throw new System.NullReferenceException("Upgrader");

        Upgrader.Load(BAG_U_KEY_ID);

        Load();
    }

    private void DogBehaviourOnOnStateChange(MovementState movementState)
    {
        if (movementState == MovementState.stay)
        {
            return;
        }

        // Movement during a sale sets CancelSell, so the loop stops after the item that is
        // converting. _isRemoving stays true after a sale ends, and a new sale clears CancelSell
        // before it starts.
        if (_isRemoving)
        {
            CancelSell = true;
        }
    }

    void OnChangeBuff(BuffType buffType)
    {
        if (buffType != BuffType.BAG_MAX)
        {
            return;
        }
        
        // Example: Total drops to 10 with 12 items; one is dropped, which leaves 11 and a bar
        // value above 1.
        if (Total < _itemsInBag.Count)
        {
            SpawnLastItemInBag();
        }
        SetBag((float)_itemsInBag.Count / Total, false);
    }


    void OnDisable()
    {
        Upgrader.OnUpgrade -= OnUpgradeBag;
        BuffController.onChangeBuff -= OnChangeBuff;
        DogBehaviour.instance.OnStateChange -= DogBehaviourOnOnStateChange;
    }

    void OnUpgradeBag()
    {
        Total = (int)Upgrader.GetMaxValue();
        SetBag((float)_itemsInBag.Count / Total, true);
    }

    /// <summary>
    /// Guids are placed from last to first and each is appended, so the list holds them in the
    /// reverse of their stored order. With no saved record the bar is simply zeroed. Both SetBag
    /// calls use the same fraction, first instantly and then animated.
    /// </summary>
    public void Load()
    {
        bagData = DBController.Instance.GetParamData(ParametrTypes.REMOVED_ITEMS_IN_BAG_DATA);
        if (bagData == null)
        {
            SetBag(0, true);
            return;
        }

        deserializedBagData = bagData.ObjectValue as DBBagData;

        for (int i = deserializedBagData.ItemsInBag.Length - 1; i >= 0; i--)
        {
            PlaceToBag(deserializedBagData.ItemsInBag[i], true);
        }
        SetBag((float)_itemsInBag.Count / Total, true);
        SetBag((float)_itemsInBag.Count / Total, false);
    }

    /// <summary>
    /// Skips the write unless something changed or fullSave is set. indx always equals i, and null
    /// entries are left out of the guid list. The record is created on the first save and written
    /// back through DBController.
    /// </summary>
    public void Save(bool fullSave)
    {
        if (!save && !fullSave)
        {
            return;
        }
        save = false;

        Upgrader.Save();
        if (_itemsInBag == null)
        {
            Debug.LogException(new System.NullReferenceException("_itemsInBag null"));
            _itemsInBag = new List<ItemBehaviour>();
        }

        List<string> itemsInBagGUIDS = new List<string>();
        int indx = 0;
        for (int i = 0; i < _itemsInBag.Count; i++)
        {
            if (_itemsInBag[indx] != null)
            {
                itemsInBagGUIDS.Add(_itemsInBag[indx].ItemGUIDString);
            }

            indx++;
        }

        if (bagData == null)
        {
            bagData = new DBParametrData(ParametrTypes.REMOVED_ITEMS_IN_BAG_DATA);
            deserializedBagData = new DBBagData();
        }

        if (deserializedBagData == null)
        {
            deserializedBagData = new DBBagData();
        }

        deserializedBagData.ItemsInBag = itemsInBagGUIDS.ToArray();
        bagData.SetObjectContinedObject(deserializedBagData, deserializedBagData.GetType().ToString());
        DBController.Instance.AddObject<DBParametrData>(bagData);
    }

    public void PlaceToBag(string guid, bool fromLoad)
    {
        if (!fromLoad)
        {
            save = true;
        }
        // The item is recreated from its guid; only the load path places it without the fly-to-bag
        // animation, which updates the bag bar as it ends.
        var item = ItemsController.Instance.SpawnItem(null, guid);
        item.state = ItemBehaviour.ItemState.InBag;

        PlaceToBag(item, fromLoad);
    }

    public void PlaceToBag(System.Guid guid)
    {
        PlaceToBag(guid.ToString(), false);
    }

    /// <summary>
    /// Parents the item under the bag container and appends it. Unless noAnimation is set, the item
    /// flies to the bag bar with the fill fraction that counts itself, so the third item in a bag
    /// of 10 passes 0.3.
    /// </summary>
    public void PlaceToBag(ItemBehaviour item, bool noAnimation = false)
    {
        save = true;
        item.transform.parent = ItemsController.Instance.ItemsInBag;
        _itemsInBag.Add(item);

        if (noAnimation) return;

        item.GetComponent<ItemBehaviour>().PickupAsItem(item.transform.position, BagBar.transform.position, this, (float)_itemsInBag.Count / Total);
    }

    /// <summary>
    /// Glow uses a strict 0.9 threshold: 9 of 10 items do not glow, 10 of 10 do.
    /// </summary>
    public void SetBag(float value, bool instant = false)
    {
        BagBar.SetValue(value, instant);
        BagBar.Glow(BagBar.Value > 0.9f);
        save = true;
    }

    public void UpdateBag()
    {
        BagBar.SetValue((float)_itemsInBag.Count / Total, false);
        // A full bar shows the bag stats and, while the tutorial key is still 0, starts the bag
        // tutorial.
        if (BagBar.Value >= 1)
        {
            StatsController.instance.ShowBag();

            if (IngameTutorial.GetKey(IngameTutorialTypes.BAG) == 0)
            {
                IngameTutorial.StartTutorial(IngameTutorialTypes.BAG);
            }
        }

        
        BagBar.Glow(BagBar.Value > 0.9f);
    }

    public void AddBag(float value, bool instant = false)
    {
        save = true;
        BagBar.SetValue(BagBar.Value + value, instant);
        BagBar.Glow(BagBar.Value > 0.9f);
        if (BagBar.Value >= 1)
        {
            StatsController.instance.ShowBag();
        }
    }

    /// <summary>
    /// Sells from the front, waiting for each item's gold conversion before it removes the item and
    /// updates the bar. The loop ends on CancelSell, when StopRemoveAll clears _isRemoving, or when
    /// the bag is empty.
    /// </summary>
    IEnumerator RemoveAllFromBagCoroutine()
    {
        if (cloud != null)
        {
            cloud.HideAndDisable();
        }

        CancelSell = false;
        ShopWorkerCharacterController.instance.PlayRandomSound();
        while (_isRemoving == true && _itemsInBag.Count > 0)
        {
            if (CancelSell)
            {
                break;
            }
            
            if (IngameTutorial.instance != null)
            {
                IngameTutorial.instance.OnSellBag();
            }

            VegetableAutoSleepController.instance.RegisterAction(false);
            ItemBehaviour item = _itemsInBag.FirstOrDefault();
            yield return StartCoroutine(item.ToGoldAsCoroutine());
            // The check stops RemoveAt from throwing if the list is empty once the conversion
            // ends.
            if (_itemsInBag.Any())
            {
                _itemsInBag.RemoveAt(0);
            }
            SetBag((float)_itemsInBag.Count / Total, false);
            save = true;
        }
        save = true;
        SetBag((float)_itemsInBag.Count / Total, false);
        TrashTrigger.instance.wasTriggered = false;
    }

    public void RemoveAllFromBag()
    {
        save = true;
        VegetableAutoSleepController.instance.RegisterAction(false);
        _isRemoving = true;
        StartCoroutine(RemoveAllFromBagCoroutine());
    }

    public void StopRemoveAll()
    {
        _isRemoving = false;
        CancelSell = true;
    }
}
