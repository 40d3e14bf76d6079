/*
 * Keeps the player's bag of six slots and chest of fifteen slots as slot-indexed dictionaries of
 * ItemData, plus a set of collected keys and a per-slot lock table for the bag. Awake first builds
 * a GUID-to-prefab catalogue from Resources and then calls Load. Load rebuilds the dictionaries
 * from DBController parameter records, or fills them with default items when no bag record exists.
 * Buy, move, set and clear methods change the dictionaries, set dirty flags, and raise
 * OnInventoryItemsChange or OnChestItemsChange with the slot and its new content (null when
 * emptied). Save writes back only the flagged parts unless a full save is requested. GetSlotForBuy
 * and GetSlotForBuyInChest leave changeInventory telling SetItemToSlot which container the chosen
 * slot index belongs to.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;
using System.Collections;

public class InventoryItemsController : Singleton<InventoryItemsController> {
    /// <summary>
    /// Both the constructor and Awake assign the singleton, so Instance points here even before
    /// Awake has run.
    /// </summary>
    public InventoryItemsController() {
        Singleton<InventoryItemsController>.Instance = this;
    }

    /// <summary>
    /// These limits bound the slot searches. Because a slot may hold only one unit, a slot already
    /// holding the same item never qualifies for stacking, and each unit needs its own empty slot.
    /// </summary>
    public const int MAX_ITEMS_IN_INVENTORY = 6;
    public const int MAX_ITEMS_IN_CHEST = 15;
    public const int MAX_ITEM_IN_INVENTORY_SLOT = 1;
    public const int MAX_ITEM_IN_CHEST_SLOT = 1;
    public string resourcePath;
    public ItemBehaviour GoldAsGood;
    public ItemPanelController itemPanelController;
    /// <summary>
    /// Keys are bag slot indices 0..5, and an absent key means the slot is empty. The swap methods
    /// remove a slot's entry instead of storing null in it.
    /// </summary>
    public Dictionary<int, ItemData> inventoryItems; //Используем работу Dictionaty который работает как O(1).
    public Dictionary<int, ItemData> chestItems;
    /// <summary>
    /// Keyed by the key's GUID string; AddKeyInBag always stores a count of 1.
    /// </summary>
    public Dictionary<string, int> keyItems = new Dictionary<string, int>();
    public List<KeyBehaviour> keysPrefabs = new List<KeyBehaviour>();
    /// <summary>
    /// Set to true by GetSlotForBuy and to false by GetSlotForBuyInChest. SetItemToSlot reads it
    /// right after its slot search to know which dictionary the returned index refers to.
    /// </summary>
    private bool changeInventory;

    /// <summary>
    /// Arguments are the slot index and its new ItemData, or null when the slot was emptied.
    /// </summary>
    public event Action<int, ItemData> OnInventoryItemsChange;
    public event Action<int, ItemData> OnChestItemsChange;


    public ItemData[] defaultItemsInventory;
    public ItemData[] defaultItemsChest;
    public AbstractItem RandomDefaultItem;
    public AbstractItem[] RandomReplaceDefaultItems;
    /// <summary>
    /// Dirty flags read by Save to decide which records to rewrite; Save clears all of them at its
    /// end.
    /// </summary>
    public bool inventoryChanged;
    public bool chestChanged;
    public bool keysChanged;
    /// <summary>
    /// DB records are kept between calls, so Save reuses the record object Load found instead of
    /// creating a new one each time.
    /// </summary>
    private DBParametrData _inventoryItems;
    private DBParametrData _chestItems; //сохранение инвентаря и сундука
    private DBParametrData _keys;
    private List<SaveItemData> chestData;
    private List<SaveItemData> invData;
    private List<SaveItemData> keysData;

    /// <summary>
    /// Prefab catalogue keyed by the item GUID string. Load resolves saved GUIDs through it, so it
    /// must be filled first.
    /// </summary>
    public Dictionary<string, AbstractItem> items;

    [Serializable]
    public class SerializedItems
    {
        public const string NAME = "InventoryItemsController";

        [SerializeField]
        public Dictionary<int, SaveItemData> inventoryItems;

        [SerializeField]
        public Dictionary<int, SaveItemData> chestItems;

        [SerializeField]
        public List<SaveItemData> keyItems;
    }


    /// <summary>
    /// Built on the first call to GetListofGoldasGoods and returned unchanged afterwards.
    /// </summary>
    private List<GoldAsGoods> cachedGoldGoods;

    public KeysSticker keySticker; //часть интерфейса, приаттаченный объект, который будет делать ключи сбоку

    public ItemBehaviour crystalAsGood;
    public AbstractItem crystalItem;

    /// <summary>
    /// Restored from the key record's BoolValue in Load and written back there by Save.
    /// </summary>
    private bool masterKeyBought;

    private bool saveBlockData;
    /// <summary>
    /// A true entry means the bag slot with the same index is locked (IsBlocked returns it
    /// directly). Save stores the array as a string of '1' and '0'.
    /// </summary>
    private bool[] availableSlot;
    /// <summary>
    /// Crystal price to unlock each bag slot, indexed like availableSlot.
    /// </summary>
    public int[] crystalsForUnlockBlock;
    private DBParametrData blockData;

    /// <summary>
    /// True only while the item panel is open and the static openedOnRightSide flag is set.
    /// </summary>
    public static bool IsOpenedOnRightSideNow() {
        return Singleton<InventoryItemsController>.Instance.itemPanelController.IsOpened() &&
               ItemPanelController.openedOnRightSide;
    }

    /// <summary>
    /// Order matters here: Load looks up every saved GUID in items, so the catalogue must be
    /// registered before Load runs.
    /// </summary>
    private void Awake() {
        items = new Dictionary<string, AbstractItem>();
        Singleton<InventoryItemsController>.Instance = this;
        RegisterAllItemsAssets(resourcePath);
        Load();
    }

    /// <summary>
    /// The handler is attached here, after Load already ran in Awake. Slot changes made while
    /// placing default items on a first run therefore do not reach it.
    /// </summary>
    void Start() {
        if (itemPanelController != null) {
            itemPanelController.UpdatePanel();
        }

        OnInventoryItemsChange += OnOnInventoryItemsChange;
    }

    /// <summary>
    /// Asks pickup triggers to refresh only when a bag slot lost its item (null data, zero or
    /// negative count, or no item). A plain count change does not trigger a refresh.
    /// </summary>
    private void OnOnInventoryItemsChange(int i, ItemData itemData) {
        if (ItemPickupTrigger.refreshTriggeredItems != null) {
            if (itemData == null || itemData.count <= 0 || itemData.item == null) {
                ItemPickupTrigger.refreshTriggeredItems();
            }
        }
    }

    void StartTest() {
        OnInventoryItemsChange += (int i, ItemData data) => { Debug.Log("OnInventoryItemsChange " + i + " " + data); };
        OnChestItemsChange += (int i, ItemData data) => { Debug.Log("OnInventoryItemsChange " + i + " " + data); };
    }

    /// <summary>
    /// Resolves the currency controller from the item's buy parameters. Items priced in real money
    /// go straight to OnBuy with no charge or slot check. Gold and crystal purchases check bag
    /// space and funds, charge, and mark the bag dirty. They then report the achievement progress,
    /// call OnBuy, and send a BUY_ITEM analytics event. Items without buy parameters, or with
    /// another currency value, return without any effect.
    /// </summary>
    public void BuyItem(AbstractItem item) {
        BuyAbleItem bai = item.GetBuyAbleParams();
        if (bai == null) {
            return;
        }

        ICurrencyController currencyController = null;
        switch (bai.Currency) {
            case BuyAbleItem.CurrencyType.Gold:
                currencyController = Singleton<MoneyController>.Instance;
                break;
            case BuyAbleItem.CurrencyType.Crystal:
                currencyController = Singleton<CrystalController>.Instance;
                break;
            case BuyAbleItem.CurrencyType.Real:
                (item as IBuyAble).OnBuy(true);
                return;
        }

        var cost = bai.Cost;

        // TNT prices are scaled by the buff modifier and rounded up. For example, a cost of 10
        // with a modifier of 0.85 becomes 8.5 and then 9.
        if (item is TNTBehaviour) {
            cost = Mathf.CeilToInt(cost*Singleton<BuffController>.Instance.GetTNTPriceModify());
        }


        if (currencyController == null) {
            return;
        }

        // Called only so that NotEnoughEmptySlotsException stops the purchase before any currency
        // is spent. The returned slot index is discarded.
        if (bai.puttingInSlot) {
            GetSlotForBuy(item.ItemGUID, true);
        }

        // The exception carries the currency and the unmodified bai.Cost. Callers must catch it,
        // as well as the slot exception above.
        if (!currencyController.CanBuy(cost)) {
            throw new NotEnoughMoneyException {
                currency = bai.Currency,
                price = bai.Cost
            };
        }

        currencyController.Buy(cost);
        inventoryChanged = true;
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.BUY_ITEM_SHOP, 1);
        
        if (item is IBuyAble) {
            (item as IBuyAble).OnBuy(true);
        }
        var evName = "BUY_ITEM";
        Hashtable eventParams = new Hashtable();
        eventParams.Add("Name", item.gameObject.name);
        eventParams.Add("Type", "Shop");
        eventParams.Add("Price", item.GetBuyAbleParams().Cost);
        eventParams.Add("Currency", item.GetBuyAbleParams().Currency);

        GameCenterController.ReportEvent(evName, eventParams);
    }

    /// <summary>
    /// Adds a signed count to an existing slot. When a bag slot drops to zero or below, ClearSlot
    /// removes it and listeners get (slot, null). A chest slot is left in place whatever its count.
    /// An absent slot makes the indexer throw KeyNotFoundException, which is caught and logged
    /// together with all four arguments. For example, bag slot 2 holding 1 with count -1 reaches 0
    /// and is cleared.
    /// </summary>
    public void AddToSlot(bool inventory, int slot, int count, int source) {
        try {
            if (inventory) {
                inventoryChanged = true;
                inventoryItems[slot].count += count;
                if (inventoryItems[slot].count <= 0) {
                    ClearSlot(true, slot);
                    if (OnInventoryItemsChange != null) {
                        OnInventoryItemsChange.Invoke(slot, null);
                    }
                } else if (OnInventoryItemsChange != null) {
                    OnInventoryItemsChange.Invoke(slot, inventoryItems[slot]);
                }
            }
            else {
                chestChanged = true;
                chestItems[slot].count += count;
                if (OnChestItemsChange != null) {
                    OnChestItemsChange.Invoke(slot, chestItems[slot]);
                }
            }
        }
        catch (Exception e) {
            Debug.LogException(new Exception(string.Format("{0} {1} {2} {3}", inventory, slot, count, source), e));
        }
    }

    /// <summary>
    /// Scans unlocked bag slots in order, remembering the first empty slot and the first slot
    /// holding the same GUID below the per-slot limit. The stacking slot wins over the empty one.
    /// Example: after a first run, slots 0-2 are locked; if slot 3 holds one unit of the item and
    /// slot 4 is empty, the result is 4. With no candidate, it either throws or falls back to the
    /// chest. The fallback sets changeInventory to false.
    /// </summary>
    public int GetSlotForBuy(Guid guid, bool onlyInventory = true) {
        this.changeInventory = true;
        int emptySlot = -1;
        int slotWithSameItem = -1;
        for (int i = 0; i < MAX_ITEMS_IN_INVENTORY; i++) {
            if (IsBlocked(i)) {
                continue;
            }
            if (!inventoryItems.ContainsKey(i)) {
                if (emptySlot == -1) {
                    emptySlot = i;
                }
            }
            else {
                if (inventoryItems[i].item.ItemGUID == guid) {
                    if (slotWithSameItem == -1) {
                        if (inventoryItems[i].count < MAX_ITEM_IN_INVENTORY_SLOT) {
                            slotWithSameItem = i;
                        }
                    }
                }
                // This check sits only in the occupied-slot branch, so the loop can stop early
                // only after passing an occupied slot.
                if (emptySlot != -1 && slotWithSameItem != -1) //если у нас нашлись и пустой и свободный слот с предметом - выйти из цикла
                {
                    break;
                }
            }
        }
        if (slotWithSameItem == -1 && emptySlot == -1) {
            if (onlyInventory) {
                throw new NotEnoughEmptySlotsException();

            }
            else {
                return GetSlotForBuyInChest(guid);
            }
        }
        return slotWithSameItem == -1 ? emptySlot : slotWithSameItem;
    }

    /// <summary>
    /// Same search over the fifteen chest slots, with no lock check. Clearing changeInventory makes
    /// a following SetItemToSlot write into the chest.
    /// </summary>
    public int GetSlotForBuyInChest(Guid guid) {
        int emptySlot = -1;
        int slotWithSameItem = -1;
        this.changeInventory = false;

        for (int i = 0; i < MAX_ITEMS_IN_CHEST; i++) {
            if (!chestItems.ContainsKey(i)) {
                if (emptySlot == -1) {
                    emptySlot = i;
                }
            }
            else {
                if (chestItems[i].item.ItemGUID == guid) {
                    if (slotWithSameItem == -1) {
                        if (chestItems[i].count < MAX_ITEM_IN_CHEST_SLOT) {
                            slotWithSameItem = i;
                        }
                    }
                }
                if (emptySlot != -1 && slotWithSameItem != -1) //если у нас нашлись и пустой и свободный слот с предметом - выйти из цикла
                {
                    break;
                }
            }
        }
        if (slotWithSameItem == -1 && emptySlot == -1) {
            throw new NotEnoughEmptySlotsException();
        }
        return slotWithSameItem == -1 ? emptySlot : slotWithSameItem;
    }
    /// <summary>
    /// Swaps one bag slot with one chest slot; either side may be empty. Each value is written and
    /// then removed if null, so neither dictionary keeps a null entry. Both events are raised with
    /// the new contents.
    /// </summary>
    public void ReplaceBagSlotAndChestSlot(int chestSlot, int bagSlot)
    {
        this.inventoryChanged = true;
        this.chestChanged = true;
        ItemData itemFromSlot = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;
        ItemData itemFromChest = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG, 0f, null);

        this.inventoryItems[bagSlot] = itemFromChest;
        if (itemFromChest == null)
        {
            this.inventoryItems.Remove(bagSlot);
        }

        this.chestItems[chestSlot] = itemFromSlot;
        if (itemFromSlot == null)
        {
            this.chestItems.Remove(chestSlot);
        }
        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange.Invoke(bagSlot, itemFromChest);
        }
        if (OnChestItemsChange != null)
        {
            OnChestItemsChange.Invoke(chestSlot, itemFromSlot);
        }
    }

    /// <summary>
    /// Swaps two chest slots using the same write-then-remove steps. Passing one index twice leaves
    /// its content unchanged but still raises the event twice.
    /// </summary>
    public void ReplaceChestSlotAndChestSlot(int chestSlot, int chestSlotTo)
    {
        this.chestChanged = true;
        ItemData itemFromSlot = chestItems.ContainsKey(chestSlotTo) ? chestItems[chestSlotTo] : null;
        ItemData itemFromChest = chestItems.ContainsKey(chestSlot) ? chestItems[chestSlot] : null;
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG, 0f, null);

        this.chestItems[chestSlotTo] = itemFromChest;
        if (itemFromChest == null)
        {
            this.chestItems.Remove(chestSlotTo);
        }

        this.chestItems[chestSlot] = itemFromSlot;
        if (itemFromSlot == null)
        {
            this.chestItems.Remove(chestSlot);
        }
        if (OnChestItemsChange != null)
        {
            OnChestItemsChange.Invoke(chestSlotTo, itemFromChest);
        }
        if (OnChestItemsChange != null)
        {
            OnChestItemsChange.Invoke(chestSlot, itemFromSlot);
        }
    }

    /// <summary>
    /// The dirty flag is set before the same-slot early return, so even a no-op move causes the bag
    /// record to be rewritten on the next Save.
    /// </summary>
    public void ReplaceBagSlotAndBagSlot(int bagSlot, int bagSlotTo)
    {
        this.inventoryChanged = true;
        if (bagSlot == bagSlotTo)
        {
            return;
        }
        SoundsController.instance.PlaySoundUI(AudioTypes.OBJECT_PLACE_BAG, 0f, null);

        ItemData itemFromSlotTo = inventoryItems.ContainsKey(bagSlotTo) ? inventoryItems[bagSlotTo] : null;
        ItemData itemFromSlot = inventoryItems.ContainsKey(bagSlot) ? inventoryItems[bagSlot] : null;

        this.inventoryItems[bagSlotTo] = itemFromSlot;
        if (itemFromSlot == null)
        {
            this.inventoryItems.Remove(bagSlotTo);
        }

        this.inventoryItems[bagSlot] = itemFromSlotTo;
        if (itemFromSlotTo == null)
        {
            this.inventoryItems.Remove(bagSlot);
        }
        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange.Invoke(bagSlotTo, itemFromSlot);
        }
        if (OnInventoryItemsChange != null)
        {
            OnInventoryItemsChange.Invoke(bagSlot, itemFromSlotTo);
        }


    }

    /// <summary>
    /// Returns 0 for an empty slot, so SetItemToSlot with count -1 on an empty slot arrives at 1.
    /// </summary>
    private int GetItemsCount(int slot) {
        ItemData item;
        if (inventoryItems.TryGetValue(slot, out item)) {
            return item.count;
        }
        return 0;
    }

    /// <summary>
    /// Picks a slot through GetSlotForBuy, in the bag or, when onlyInventory is false, in the chest
    /// as a fallback. A count of -1 means one more than the slot already holds; any other count
    /// replaces the slot's count. Example: an empty bag slot with count -1 gives GetItemsCount 0 +
    /// 1 = 1 and a new ItemData(item, 1). A null item or a resulting count of zero or less removes
    /// the slot's entry without raising an event. NotEnoughEmptySlotsException from the search
    /// propagates to the caller.
    /// </summary>
    public void SetItemToSlot(AbstractItem item, bool onlyInventory, int count = -1) {
        int slot = GetSlotForBuy(item == null ? Guid.Empty : item.ItemGUID, onlyInventory);
        if (changeInventory) {
            inventoryChanged = true;
        }
        else {
            chestChanged = true;
        }
        int inventoryCount = 0;
        if (changeInventory) {
            inventoryCount = count == -1 ? GetItemsCount(slot) + 1 : count;
        }
        else {
            inventoryCount = count == -1 ? GetItemsCountInChest(slot, true) + 1 : count;
        }


        if (changeInventory) {
            if (item == null || inventoryCount <= 0) {
                if (inventoryItems.ContainsKey(slot)) {
                    inventoryItems.Remove(slot);
                }
                return;
            }
            if (inventoryItems.ContainsKey(slot)) {
                inventoryItems[slot].count = inventoryCount;
            }
            else {
                // For a new entry with count -1 the stored count is 1, which equals inventoryCount
                // because an empty slot counts as 0.
                inventoryItems.Add(slot, new ItemData(item, count == -1 ? 1 : count));
            }
            if (OnInventoryItemsChange != null) {
                OnInventoryItemsChange.Invoke(slot, inventoryItems[slot]);
            }
        }
        else {
            if (item == null || inventoryCount <= 0) {
                if (this.chestItems.ContainsKey(slot)) {
                    this.chestItems.Remove(slot);
                }
                return;
            }
            if (chestItems.ContainsKey(slot)) {
                chestItems[slot].count = inventoryCount;
            }
            else {
                chestItems.Add(slot, new ItemData(item, count == -1 ? 1 : count));
            }
            if (OnChestItemsChange != null) {
                Debug.Log(slot + " " + inventoryItems.Count);
                OnChestItemsChange.Invoke(slot, chestItems[slot]);
            }
        }
    }

    /// <summary>
    /// Writes into the given chest slot with a count of 1 and no slot search. An occupied slot
    /// keeps the item it already holds and only has its count reset to 1. A null item removes the
    /// entry without raising an event.
    /// </summary>
    public void SetItemToChestSlot(AbstractItem item, int slot) {
        chestChanged = true;
        if (item == null) {
            if (this.chestItems.ContainsKey(slot)) {
                this.chestItems.Remove(slot);
            }
            return;
        }
        if (chestItems.ContainsKey(slot)) {
            chestItems[slot].count = 1;
        } else {
            chestItems.Add(slot, new ItemData(item, 1));
        }
        if (OnChestItemsChange != null) {
            Debug.Log(slot + " " + inventoryItems.Count);
            OnChestItemsChange.Invoke(slot, chestItems[slot]);
        }
    }

    /// <summary>
    /// inventoryChanged is set for either container, so clearing a chest slot also rewrites the bag
    /// record on the next Save. The null event is raised even when the slot was already empty.
    /// </summary>
    public void ClearSlot(bool inventory, int slot) {
        this.inventoryChanged = true;
        Dictionary<int, ItemData> inv;
        if (inventory) {
            inv = inventoryItems;
        }
        else {
            this.chestChanged = true;
            inv = chestItems;
        }

        if (inv.ContainsKey(slot)) {
            inv.Remove(slot);
        }

        if (inventory && OnInventoryItemsChange != null) {
            OnInventoryItemsChange.Invoke(slot, null);
        }
        if (!inventory && OnChestItemsChange != null) {
            OnChestItemsChange.Invoke(slot, null);
        }
    }

    public int GetItemsCountInInventory(int slot) {
        ItemData item;
        if (inventoryItems.TryGetValue(slot, out item)) {
            return item.count;
        }
        return 0;
    }

    /// <summary>
    /// Without checkNull, an empty chest slot makes the dictionary indexer throw
    /// KeyNotFoundException.
    /// </summary>
    public int GetItemsCountInChest(int slot, bool checkNull = false) {
        if (checkNull) {
            if (chestItems.ContainsKey(slot)) {
                return chestItems[slot].count;
            }
            return 0;
        }
        return chestItems[slot].count;
    }

    /// <summary>
    /// Returns the count of the first entry whose item GUID matches and whose count is below 10, or
    /// 0 when none does. In that case FirstOrDefault yields a default pair whose Value is null.
    /// </summary>
    private int GetCountOfItemsinDictionary(Dictionary<int, ItemData> dict, Guid guid) {
        var itemData = dict.FirstOrDefault(valuePair => valuePair.Value.item.ItemGUID == guid && (valuePair.Value == null || valuePair.Value.count < 10));
        if (itemData.Value == null) {
            return 0;
        } else {
            return itemData.Value.count;
        }
    }

    /// <summary>
    /// Returns null when no prefab was registered under that GUID string.
    /// </summary>
    public AbstractItem GetItemPrefab(string guid) {
        AbstractItem item = null;
        items.TryGetValue(guid, out item);
        return item;
    }


    /// <summary>
    /// Buyable items not priced in real money; GetDonatItems below returns the real-money ones.
    /// </summary>
    public List<AbstractItem> GetBuyableItems() {
        return items.Values.Where(i => i.IsBuyable() && i.GetBuyAbleParams().Currency != BuyAbleItem.CurrencyType.Real).ToList();
    }
    
    public List<AbstractItem> GetDonatItems() {
        return items.Values.Where(i => i.IsBuyable() && i.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Real).ToList();
    }

    /// <summary>
    /// Each part is serialized as a list of SaveItemData (GUID string, count and, for slots, the
    /// slot index) into its own parameter record: 1400 for the bag, 1300 for the chest and 1500 for
    /// keys. The key record's BoolValue also carries the master-key flag. Lock states go into
    /// record 1450 as one character per slot; for example, {false,false,false,true,true,true}
    /// becomes "000111". All dirty flags are cleared afterwards, even for parts that were not
    /// written.
    /// </summary>
    public void Save(bool full) {
        if (inventoryChanged || full) {
            invData = new List<SaveItemData>();
            foreach (KeyValuePair<int, ItemData> pair in inventoryItems) {
                invData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key));
            }


            if (_inventoryItems == null) {
                _inventoryItems = new DBParametrData(1400);
            }
            _inventoryItems.StringValue = DBController.SerializeObject<List<SaveItemData>>(invData);
            Singleton<DBController>.Instance.AddObject<DBParametrData>(_inventoryItems);
        }

        if (chestChanged || full) {
            chestData = new List<SaveItemData>();
            foreach (KeyValuePair<int, ItemData> pair in chestItems) {
                chestData.Add(new SaveItemData(pair.Value.item.ItemGUID.ToString(), pair.Value.count, pair.Key));
            }
            if (_chestItems == null) {
                _chestItems = new DBParametrData(1300);
            }
            _chestItems.StringValue = DBController.SerializeObject<List<SaveItemData>>(chestData);
            Singleton<DBController>.Instance.AddObject<DBParametrData>(_chestItems);
        }

        

        if (keysChanged || full) {
            keysData = new List<SaveItemData>();
            foreach (KeyValuePair<string, int> pair in keyItems) {
                keysData.Add(new SaveItemData(pair.Key, pair.Value));
            }
            if (_keys == null) {
                _keys = new DBParametrData(1500);
            }
            _keys.StringValue = DBController.SerializeObject<List<SaveItemData>>(keysData);
            _keys.BoolValue = IsMasterKeyWasBought();
            Singleton<DBController>.Instance.AddObject<DBParametrData>(_keys);
        }

        // Every path through Load assigns blockData, so it is non-null here once Load has run.
        if (saveBlockData || full)
        {
            string saveData = string.Empty;
            for (int i = 0; i < availableSlot.Length; i++)
            {
                saveData += availableSlot[i] ? "1" : "0";
            }
            blockData.StringValue = saveData;
            Singleton<DBController>.Instance.AddObject<DBParametrData>(blockData);
        }
        saveBlockData = false;
        inventoryChanged = false;
        chestChanged = false;
        keysChanged = false;
    }
    public void NewSave(bool full) {
        Save(full);
    }

    /// <summary>
    /// A missing bag record (1400) is treated as a first run. On a first run, slots 0-2 are
    /// unlocked and 3-5 locked, and the default items are placed. Otherwise the lock string, keys,
    /// chest and bag are rebuilt from their records. The first-run branch returns early, so it
    /// skips applying lock states to panel elements and setting up the key sticker; Start still
    /// refreshes the panel.
    /// </summary>
    public void Load() {
        inventoryItems = new Dictionary<int, ItemData>();
        keyItems = new Dictionary<string, int>();
        chestItems = new Dictionary<int, ItemData>();
        _inventoryItems = Singleton<DBController>.Instance.GetParamData(1400);
        blockData = Singleton<DBController>.Instance.GetParamData(1450);

        if (_inventoryItems == null) //Если объект отсутствует - значит сейв не загружался и это первый запуск.
        {
            availableSlot = new bool[MAX_ITEMS_IN_INVENTORY] { false, false, false, true, true, true };
            saveBlockData = true;
            blockData = new DBParametrData(1450);
            if (defaultItemsInventory != null && defaultItemsInventory.Any()) {
                // Default bag items are placed one unit at a time. When the bag has no usable
                // slot, GetSlotForBuy throws, and the catch places that unit in the chest instead.
                // There, SetItemToSlot with onlyInventory false falls back to
                // GetSlotForBuyInChest.
                defaultItemsInventory.ToList().ForEach(data => {
                    for (int i = 0; i < data.count; i++) {
                        try {
                            //Ищем пустой слот среди 6. Если все занято - будет ошибка
                            int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuy(data.item.ItemGUID);
                            Singleton<InventoryItemsController>.Instance.SetItemToSlot(data.item, true, 1);
                        } catch (Exception) {
                            int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuy(data.item.ItemGUID, false);
                            Singleton<InventoryItemsController>.Instance.SetItemToSlot(data.item, false, 1);
                        }
                    }
                });
            }
            if (defaultItemsChest != null && defaultItemsChest.Any()) {
                AbstractItem tmp = null;
                defaultItemsChest.ToList().ForEach(data => {
                    for (int i = 0; i < data.count; i++) {
                        tmp = data.item;
                        // RandomDefaultItem acts as a marker in the default chest list: each
                        // occurrence is replaced by a random entry of RandomReplaceDefaultItems.
                        // More units than free chest slots make GetSlotForBuyInChest throw, and
                        // nothing here catches that.
                        if (tmp == RandomDefaultItem) {
                            tmp = RandomReplaceDefaultItems[UnityEngine.Random.Range(0, RandomReplaceDefaultItems.Length)];
                        }
                        int slot = Singleton<InventoryItemsController>.Instance.GetSlotForBuyInChest(tmp.ItemGUID);
                        Singleton<InventoryItemsController>.Instance.SetItemToChestSlot(tmp, slot);
                    }
                });
            }
            return;
        }

        // A save that has a bag record but no lock record gets all six slots unlocked. Otherwise
        // the first six characters of the stored string are read, and '1' means locked.
        if (blockData == null) {
            availableSlot = new bool[MAX_ITEMS_IN_INVENTORY] { false, false, false, false, false, false };
            saveBlockData = true;
            blockData = new DBParametrData(1450);
        } else {
            availableSlot = new bool[MAX_ITEMS_IN_INVENTORY];
            for (int i = 0; i < MAX_ITEMS_IN_INVENTORY; i++)
            {
                availableSlot[i] = blockData.StringValue[i] == '1';
            }
        }

        for (int i = 0; i < availableSlot.Length; i++)
        {
            itemPanelController.elements[i].SetBlocked(availableSlot[i]);
        }

        _keys = Singleton<DBController>.Instance.GetParamData(1500);
        if (_keys != null) {
            masterKeyBought = _keys.BoolValue;
        }
        _chestItems = Singleton<DBController>.Instance.GetParamData(1300);
        // The bag record is known to exist at this point. A missing chest or key record yields an
        // empty list instead.
        invData = (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_inventoryItems.StringValue);
        chestData = _chestItems == null ? new List<SaveItemData>() : (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_chestItems.StringValue);
        keysData = _keys == null ? new List<SaveItemData>() : (List<SaveItemData>)DBController.DeserializeObject<List<SaveItemData>>(_keys.StringValue);

        chestItems = new Dictionary<int, ItemData>();
        chestData.ForEach(pair => {
            // Each saved GUID is resolved through the catalogue. An unregistered GUID or a
            // repeated slot index makes the dictionary throw and stops the rest of Load.
            chestItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count));
        });

        keyItems  = new Dictionary<string, int>();
        keysData.ToList().ForEach(pair => {
            keyItems.Add(pair.item, pair.count);
        });

        inventoryItems = new Dictionary<int, ItemData>();
        invData.ForEach(pair => {
            inventoryItems.Add(pair.pairKey, new ItemData(items[pair.item.ToString()], pair.count));
        });


        // The sticker is filled and shown only when at least one key has a positive count, and
        // then every stored key is added to it.
        if (keyItems.Any(pair => {
            return pair.Value > 0;
        })) {
            foreach (var keyItem in keyItems) {
                keySticker.AddKey(keysPrefabs.FirstOrDefault(behaviour => behaviour.ItemGUIDString.Equals(keyItem.Key)), false);
            }
            keySticker.gameObject.SetActive(true);
        }
        if (itemPanelController != null) {
            itemPanelController.UpdatePanel();
        }
    }

    public KeyBehaviour GetNextKey() {
        return Singleton<ChestController>.Instance.GetNextKey();
    }

    /// <summary>
    /// Loads every asset under the path and registers each GameObject that has an AbstractItem
    /// component. It then rebuilds the catalogue by inserting the entries in ascending Name order.
    /// </summary>
    private void RegisterAllItemsAssets(string path) {
        UnityEngine.Object[] prefabs = Resources.LoadAll(path);
        foreach (var prefab in prefabs) {
            if (prefab is GameObject) {
                var item = (prefab as GameObject).GetComponent<AbstractItem>();
                if (item != null) {
                    RegisterPrefab(item);
                }
            }
        }

        var temp = items;
        items = new Dictionary<string, AbstractItem>();
        foreach (var entry in temp.OrderBy(entry => entry.Value.Name)) {
            items.Add(entry.Key, entry.Value);
        }
    }
    /// <summary>
    /// The first prefab registered for a GUID is kept and later ones are ignored. A prefab with no
    /// GuidForObject is only logged.
    /// </summary>
    protected void RegisterPrefab(AbstractItem item) {
        if (item != null) {
            var guidForObject = item.GuidForObject;
            if (guidForObject == null) {
                Debug.LogWarning("GUID of " + item.name + " is empty");
            } else if (!items.ContainsKey(guidForObject.ItemGUID.ToString())) {
                items.Add(guidForObject.ItemGUID.ToString(), item);
            }
        }
    }

    public List<GoldAsGoods> GetListofGoldasGoods() {
        if (cachedGoldGoods != null) {
            return cachedGoldGoods;
        }
        var list = items.Values.Where(i => i is GoldAsGoods).ToList();
        cachedGoldGoods = new List<GoldAsGoods>();
        list.ForEach(item => { cachedGoldGoods.Add(item as GoldAsGoods); });
        return cachedGoldGoods;
    }

    public event Action<KeyBehaviour> OnAddKey;
    public event Action<int, bool> OnChangeBlockOfInventorySlot;

    /// <summary>
    /// Ignores null keys and keys whose GUID is already stored. A new key is stored with count 1,
    /// shown on the sticker, and its data passed to DBController.AddToDeletableList before OnAddKey
    /// fires. Unlike the overload below, it leaves ChestController untouched and keeps key.data.
    /// </summary>
    public void AddKeyInBag(KeyBehaviour key) {
        if (key == null) {
            return;
        }
        if (keyItems.ContainsKey(key.ItemGUID.ToString())) {
            return;
        }
        keyItems.Add(key.ItemGUID.ToString(), 1);

        keySticker.AddKey(key, false);
        keysChanged = true;
        Singleton<DBController>.Instance.AddToDeletableList(key.data);
        if (!keySticker.gameObject.activeInHierarchy) {
            keySticker.gameObject.SetActive(true);
        }

        if (OnAddKey != null) {
            OnAddKey(key);
        }
    }

    /// <summary>
    /// Same as the one-argument version, but it also removes the key from ChestController and
    /// passes true to the sticker. It clears key.data only after the OnAddKey listeners have run.
    /// </summary>
    public void AddKeyInBag(KeyBehaviour key, bool delay) {
        if (key == null) {
            return;
        }
        if (keyItems.ContainsKey(key.ItemGUID.ToString())) {
            Debug.Log("contains");
            return;
        }
        keyItems.Add(key.ItemGUID.ToString(), 1);

        keysChanged = true;
        Singleton<DBController>.Instance.AddToDeletableList(key.data);
        Singleton<ChestController>.Instance.Remove(key);
        keySticker.AddKey(key, true);
        if (!keySticker.gameObject.activeInHierarchy) {
            keySticker.gameObject.SetActive(true);
        }

        if (OnAddKey != null) {
            OnAddKey(key);
        }
        key.data = null;
    }

    public bool CheckKey(KeyBehaviour key) {
        return keyItems.ContainsKey(key.ItemGUID.ToString());
    }

    /// <summary>
    /// Returns the slot of the first bag entry holding a MasterKey, or -1 when there is none.
    /// </summary>
    private int GetIndexOfMasterKey() {
        List<KeyValuePair<int, ItemData>> itemDatas = inventoryItems.ToList();

        for (int i = 0; i < itemDatas.Count; i++) {
            if (itemDatas[i].Value != null) {
                if (itemDatas[i].Value.item != null) {
                    if (itemDatas[i].Value.item is MasterKey) {
                        return itemDatas[i].Key;
                    }
                }
            }
        }

        return -1;
    }

    public bool IsHaveMasterKey() {
        return GetIndexOfMasterKey() != -1;
    }

    public void DeleteMasterKey() {
        itemPanelController.RemoveItem(GetIndexOfMasterKey());
    }

    /// <summary>
    /// The sticker entry is removed and the key record is marked dirty even when the GUID was not
    /// stored.
    /// </summary>
    public void RemoveKey(KeyBehaviour key) {
        Debug.Log("Removekey");

        keySticker.RemoveKey(key);
        keysChanged = true;
        if (keyItems.ContainsKey(key.ItemGUIDString)) {
            keyItems.Remove(key.ItemGUIDString); 
        }
    }

    /// <summary>
    /// Setting keysChanged makes the next Save rewrite the key record, whose BoolValue holds this
    /// flag.
    /// </summary>
    public void SaveBuyInfoMasterKey() {
        masterKeyBought = true;
        keysChanged = true;
    }

    public bool IsMasterKeyWasBought() {
        return masterKeyBought;
    }

    /// <summary>
    /// Picks uniformly among catalogue items that are buyable for gold.
    /// </summary>
    public AbstractItem GetRandomItem() {
        var buyableItems = items.Values.Where(item => item != null && item.IsBuyable() && item.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold).ToArray();
        return buyableItems[UnityEngine.Random.Range(0, buyableItems.Count())];
    }

    #region Slots

    /// <summary>
    /// True means locked, following the meaning of availableSlot.
    /// </summary>
    public bool IsBlocked(int i)
    {
        return availableSlot[i];
    }

    /// <summary>
    /// If the player has at least the slot's crystal price, the price is deducted through
    /// AddCrystals with a negative amount. The slot is then unlocked, marked for saving, refreshed
    /// on the panel, announced and given a sound. For example, a price of 50 with 80 crystals
    /// leaves 30. Otherwise the panel is closed and the DONAT popup is shown.
    /// </summary>
    public void UnBlockInventorySlot(int i)
    {
        if (crystalsForUnlockBlock[i] <= Singleton<CrystalController>.Instance.Crystals)
        {
            Singleton<CrystalController>.Instance.AddCrystals(-crystalsForUnlockBlock[i]);
            availableSlot[i] = false;
            saveBlockData = true;
            itemPanelController.elements[i].SetBlocked(false);
            if (OnChangeBlockOfInventorySlot != null)
            {
                OnChangeBlockOfInventorySlot.Invoke(i, false);
            }
            SoundsController.instance.PlaySoundUI(AudioTypes.BUY, 0f, null);
        } else {
            ItemPanelController.blockAnything = false;
            itemPanelController.Close(true);
            Singleton<DonatPopup>.Instance.ForceShow(DonatType.DONAT);
        }
    }

    #endregion

    /// <summary>
    /// Collects catalogue beacons that are neither in the bag nor in UseableItemController's beacon
    /// list, and returns one of them at random. Returns null when every beacon is held.
    /// </summary>
    public AbstractItem GetNotSoldBeacons()
    {
        var beacons = items.Where(pair => pair.Value is BeaconBehaviour).ToList();
        var sellibleBeacons = new List<BeaconBehaviour>();
        for (int i = 0; i < beacons.Count; i++)
        {
            var bb = beacons[i].Value as BeaconBehaviour;
            if (inventoryItems.Any(pair =>  pair.Value.item != null && pair.Value.item.GuidForObject.ItemGUIDString.Equals(bb.ItemGUIDString)))
            {
                continue;
            }
            if (UseableItemController.Instance.GetBeaconsList().Any(behaviour=> behaviour.ItemGUIDString.Equals(bb.ItemGUIDString)))
            {
                continue;
            }
            sellibleBeacons.Add(bb);
        }
        if (sellibleBeacons.Any())
        {
            if (sellibleBeacons.Count == 1)
            {
                return sellibleBeacons.FirstOrDefault();
            }
            return sellibleBeacons[UnityEngine.Random.Range(0, sellibleBeacons.Count)];
        }
        return null;
    }

    /// <summary>
    /// True when the beacon's GUID is found in the bag or in UseableItemController's beacon list.
    /// </summary>
    public bool HaveBeacon(BeaconBehaviour b)
    {
        if (inventoryItems.Any(pair => pair.Value.item != null && pair.Value.item.GuidForObject.ItemGUIDString.Equals(b.ItemGUIDString)))
        {
            return true;
        }
        if (UseableItemController.Instance.GetBeaconsList().Any(behaviour => behaviour.ItemGUIDString.Equals(b.ItemGUIDString)))
        {
            return true;
        }
        return false;
    }
}
