/*
 * Runs the daily bonus chest. On Start it loads the streak record and the pending reward record,
 * advances or resets the streak from the stored date, and removes the chest unless a bonus is
 * still claimable. Opening the chest or showing its window generates a reward by streak day if
 * none is pending. Claiming grants the item and marks today as claimed. The needSave flag tells
 * Save whether either record changed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Core;
using SeventyOneSquared;

public class DailyBonusController : MonoBehaviour
{
    /// <summary>
    /// Streak days 0 to 10 take their reward from Award; from day 11 on, the reward is gold.
    /// </summary>
    public const int MAX_DAY = 11;
    public static DailyBonusController instance;
    public Vector2[] coordinates;
    public AudioSource source;
    public DailyBonusTrigger trigger;
    public DailyBonusAwrdEntry[] Award;
    public int goldCountAfterMAXDAY;
    public Animation animator;
    public PDUnity particles;
    private bool openingNow = false;

    /// <summary>
    /// Pending reward record: StringValue holds the item guid and IntValue the count. Null means no
    /// reward has been chosen yet.
    /// </summary>
    private DBParametrData Item1Data;
    /// <summary>
    /// Streak record: IntValue is the day streak, DateTimeValue the last visit or claim, and
    /// BoolValue whether today's bonus was claimed.
    /// </summary>
    private DBParametrData data;
    private bool needSave = false;
    public SpriteRenderer sr;
    public SpriteRenderer srShadow;
    public Sprite spriteOpened;

    private bool canOpenToday = true;
    public bool openAnim;

    private Queue<int> countItems = new Queue<int>();

    public void OnApplicationPause()
    {

    }

    /// <summary>
    /// Counts toward the daily bonus achievement and makes sure a reward exists. It then disables
    /// the trigger so the chest cannot be opened twice, and plays the chest animation.
    /// </summary>
    public void Open()
    {
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_DAILY_BONUS, 1);
        instance.CheckAndMaybeGenerateBonus();
        trigger.enabled = false;
        animator.Play();
    }

    public void ChangeIcon()
    {
        sr.sprite = spriteOpened;
        DonatPopup.Instance.Show(DonatType.BONUS);
    }

    // Use this for initialization
    void Start ()
    {
        instance = this;
        Load();

		if(!CanGetBonus())
        {
			Destroy(gameObject);
            return;
        }

		if(data == null)
        {
			transform.position = new Vector3(GenerateXPos(), transform.position.y);
		}
        else
        {
			transform.position = new Vector3(GenerateXPos(), transform.position.y);
        }

        particles.gameObject.SetActive(false);
    }

    public void Save()
    {
        if(!needSave)
            return;

        // The pending reward is stored only while it can still be claimed. The streak record is
        // stored on every save that has changes.
        if (CanGetBonus())
        {
            if (Item1Data != null)
            {
                DBController.Instance.AddObject<DBParametrData>(Item1Data);
            }
        }

        DBController.Instance.AddObject<DBParametrData>(data);
    }

    public void Load()
    {
        Item1Data = DBController.Instance.GetParamData((int)DBParamID.DAILY_BONUS_ITEM_1);
        data = DBController.Instance.GetParamData((int)DBParamID.DAILY_BONUS_INFO);
        if (data == null)
        {
            data = new DBParametrData((int) DBParamID.DAILY_BONUS_INFO);
            data.DateTimeValue = DateTime.Now;
        }

        // A date gap over one day, in either direction, breaks the streak. A last visit two days
        // ago resets to 0, while yesterday falls to the next branch.
        if(Mathf.Abs((float)(data.DateTimeValue.Date - DateTime.Now.Date).TotalDays) > 1)
        {
            ResetDaily();
        }
        else if (data.DateTimeValue.Date != DateTime.Now.Date)
        {
            // A visit on the next day extends the streak, for example day 3 becomes day 4. It also
            // reopens the claim and queues the old reward for deletion, so a new one is chosen.
            data.DateTimeValue = DateTime.Now;

            data.IntValue++;

            needSave = true;
            data.BoolValue = false;
            if (Item1Data != null)
            {
                DBController.Instance.AddToDeletableList(Item1Data);
            }
            Item1Data = null;
        }
    }

    private void ResetDaily()
    {
        data.IntValue = 0;
        data.DateTimeValue = DateTime.Now;
        data.BoolValue = false;
        if (Item1Data != null)
        {
            DBController.Instance.AddToDeletableList(Item1Data);
        }
        Item1Data = null;

        needSave = true;
    }

    /// <summary>
    /// Grants the pending reward once and deletes its record. It then marks today as claimed, so
    /// CanGetBonus returns false until a later day's Load.
    /// </summary>
    public void OnGetBonus()
    {
        if (!canOpenToday)
        {
            return;
        }

        canOpenToday = false;

        GetItem().OnGetByRoll(GetItemCount());
        DBController.Instance.AddToDeletableList(Item1Data);
        Item1Data = null;

        if (data == null)
            data = new DBParametrData((int) DBParamID.DAILY_BONUS_INFO);
        data.DateTimeValue = DateTime.Now;
        data.BoolValue = true;
        needSave = true;

        gameObject.SetActive(false);
    }

    void Update()
    {
        if (openAnim)
        {
            openAnim = false;
            animator.Play("ChestOpen");
        }
    }

    public void CheckAndMaybeGenerateBonus()
    {
        if (Item1Data == null)
        {
            needSave = true;

            if (data == null)
                data = new DBParametrData((int) DBParamID.DAILY_BONUS_INFO);

            Item1Data = new DBParametrData((int)DBParamID.DAILY_BONUS_ITEM_1);

            var day = GetDayCombo();

            // For example, with goldCountAfterMAXDAY at 100, any streak of 11 or more days yields
            // 100 gold.
            if (day >= MAX_DAY)
            {
                Item1Data.StringValue = InventoryItemsController.Instance.GoldAsGood.GuidForObject.ItemGUIDString;
                Item1Data.IntValue = goldCountAfterMAXDAY;
            }
            else
            {
                AbstractItem item = null;

                // Award must hold an entry for each day below MAX_DAY, because day indexes it
                // directly.
                if (Award[day].wear)
                {
                    item = WearController.Instance.GetNotSoldItemByBuff(Award[day].wearBuff);
                }

                // A beacon is tried only when no wear item was found. A found beacon is always
                // given as one unit, and the method returns early.
                if (item == null && Award[day].beacon)
                {
                    item = InventoryItemsController.Instance.GetNotSoldBeacons();
                    if (item != null)
                    {
                        Item1Data.StringValue = item.ItemGUID.ToString();
                        Item1Data.IntValue = 1;
                        return;
                    }
                }
                
                // With neither found, the day's configured item is used. The count comes from the
                // day's entry, also when a wear item was found.
                if(item == null)
                {
                    item = Award[day].item;
                }

                Item1Data.StringValue = item.ItemGUID.ToString();
                Item1Data.IntValue = Award[day].count;
            }
        }
        else
        {
            var bonusItem = GetItem();

            // An existing reward is dropped when its wear item is in any state other than NONE, or
            // when its beacon is already owned. A new reward is then generated.
            if(bonusItem is WearBehaviour)
            {
                if(WearController.Instance.GetStateOfWear(bonusItem as WearBehaviour) != WearState.NONE)
                {
                    DBController.Instance.AddToDeletableList(Item1Data);
                    Item1Data = null;
                }
            }

            if(bonusItem is BeaconBehaviour)
            {
                if (InventoryItemsController.Instance.HaveBeacon(bonusItem as BeaconBehaviour))
                {
                    DBController.Instance.AddToDeletableList(Item1Data);
                    Item1Data = null;
                }
            }

            // The recursive call enters the generate branch because Item1Data is now null, so it
            // goes only one level deep.
            if(Item1Data == null)
                CheckAndMaybeGenerateBonus();
                
        }

        

    }

    /// <summary>
    /// Resolves the stored guid by checking the crystal, then item prefabs, then wear items. It
    /// falls back to the gold usable item when none of these match.
    /// </summary>
    public AbstractItem GetItem()
    {
        if(InventoryItemsController.Instance.crystalItem.GuidForObject.ItemGUIDString == Item1Data.StringValue)
        {
            return InventoryItemsController.Instance.crystalItem;
        }

        AbstractItem result = InventoryItemsController.Instance.GetItemPrefab(Item1Data.StringValue);

        if(result != null)
        {
            return result;
        }

        result = WearController.Instance.GetWearBehaviour(Item1Data.StringValue);

        if(result != null)
        {
            return result;
        }

        return InventoryItemsController.Instance.GoldAsGood.useableItem;
    }

    /// <summary>
    /// Each Vector2 holds a min and max x. The last range containing the dog's x is removed from
    /// coordinates for good, then a random x is drawn from a random remaining range.
    /// </summary>
    private float GenerateXPos()
    {
        Vector2 invalidCoords = Vector2.zero;

        foreach (var t in coordinates)
        {
            if (DogBehaviour.instance.transform.position.x >= t.x)
            {
                if (DogBehaviour.instance.transform.position.x <= t.y)
                {
                    invalidCoords = t;
                }
            }
        }

        if (coordinates.Contains(invalidCoords))
        {
            var list = coordinates.ToList();
            list.Remove(invalidCoords);
            coordinates = list.ToArray();
        }

        var range = coordinates[UnityEngine.Random.Range(0, coordinates.Length)];
        return UnityEngine.Random.Range(range.x, range.y);
    }

    public int GetItemCount()
    {
        return Item1Data.IntValue;
    }

    /// <summary>
    /// Returns false once today's bonus is claimed in the record or in this session. With no record
    /// yet, only the session flag decides.
    /// </summary>
    public bool CanGetBonus()
    {
        if (data == null)
            return canOpenToday;

        if (data != null && data.BoolValue)
            return false;

        if (!canOpenToday)
            return false;

        return true;
    }

    public int GetDayCombo()
    {
        if (data == null)
        {
            return 0;
        }

        return data.IntValue;
    }
}
