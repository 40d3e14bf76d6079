using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Holds the player's roll count and whether the roulette has been opened. Both values are stored
/// in database parameter 2200, and the time of the last rewarded video is stored in parameter 3200.
/// Load reads them on Start. NewSave writes them back and skips the write when nothing has changed.
/// OnGetBall and OnRoll change the count and show or hide the sticker. GenerateSlotsContent builds
/// each slot's item and count for the dog's current level, and GetWinSlot picks a slot by
/// percentage ranges.
/// </summary>
public class RollController : MonoBehaviour, ISaveObjectOnPause 
{
    public static RollController instance;

    public bool wasOpened;

    public Sprite onRoll;

    public SpriteRenderer renderer;
    public GameObject sticker;

    public static Vector2 itemsSpawnPlace = new Vector2(8.83f, 2.02f);

    DBParametrData lastVideoTimeData;

    bool needSave = false;

    DBParametrData countData;

    public int _count = 3;

    public int count
    {
        get{ return _count; }
        set { _count = value; }
    }

    void Awake(){
		instance = this;
	}

    void Start()
    {
        Load();
    }

    public int GetBallsCount()
    {
        return count;
    }

    public void OnRoll(SlotContentEntry resultItem)
    {
        AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.ROLL, 1);

        // The count can go below zero; the sticker is hidden at zero or less.
        count--;

        if (count <= 0)
        {
            sticker.SetActive(false);
        }

        // An entry with no item still uses up a roll and counts for achievement progress.
        if (resultItem.item == null)
            return;
        
        resultItem.item.OnGetByRoll(resultItem.count, true);

        Singleton<RollWindowController>.Instance.UpdateInfo();
    }

    public void OnGetBall()
    {
        count++;

        if (count > 0)
        {
            sticker.SetActive(true);
        }
        
        // Receiving a ball opens the roulette the first time.
        if(wasOpened == false)
            Open();
    }

    public void NewSave()
    {
        if(countData == null)
            countData = DBController.Instance.GetParamData(2200);

        if (countData == null)
            countData = new DBParametrData(2200);

        // A write is skipped only when the stored count and opened flag match and no video time is
        // waiting to be saved.
        if (countData.IntValue == count && countData.BoolValue == wasOpened && !needSave)
            return;

        countData.IntValue = count;
        countData.BoolValue = wasOpened;

        DBController.Instance.AddObject<DBParametrData>(countData);

        if (needSave)
        {
            needSave = false;
            if (lastVideoTimeData != null)
                DBController.Instance.AddObject<DBParametrData>(lastVideoTimeData);
        }
    }

	public void Load()
    {
        var param = DBController.Instance.GetParamData(2200);

        lastVideoTimeData = DBController.Instance.GetParamData(3200);

        if (param == null)
        {
            // With no stored record, the count is 0 and wasOpened keeps its current value.
            count = 0;
            return;
        }

        count = param.IntValue;
        wasOpened = param.BoolValue;

        if(wasOpened == true)
            Open();
		if(count > 0){
			sticker.SetActive (true);
			if(wasOpened == false)
				Open();
		}
	}

    public bool CanShowVideo()
    {
        // A video is offered when none has been recorded or the last one was more than four hours
        // ago, and only if an ad is ready.
        if (lastVideoTimeData == null || (DateTime.UtcNow - lastVideoTimeData.DateTimeValue).TotalHours > 4)
            return InGameAdController.IsReady();

        return false;
    }

    public void OnShowVideoFinish()
    {
        if (lastVideoTimeData == null)
        {
            lastVideoTimeData = new DBParametrData(3200) { DateTimeValue = DateTime.UtcNow };
        }
        else
        {
            lastVideoTimeData.DateTimeValue = DateTime.UtcNow;
        }

        // The new time is written on the next NewSave, even if the count and opened flag are
        // unchanged.
        needSave = true;
    }

    public void Open()
    {
        wasOpened = true;
        // Opening hides the renderer's GameObject.
        renderer.gameObject.SetActive(false);
    }

    public SlotContentEntry[] GenerateSlotsContent()
    {
        var currentLevel = UpgradeBehaviour.GetCurrentLevelOfDog();
        SlotContentEntry[] sce = new SlotContentEntry[slotContent.Count];
        for (int i = 0; i < slotContent.Count; i++)
        {
            var allContent = slotContent[i];
            var entry = new SlotContentEntry();
            sce[i] = entry;

            var shouldbeNull = false;

            if (shouldbeNull)
            {
                entry.item = null;
                continue;
            }

            // currentLevel is used as an array index, so every slot's itemsByLevel and
            // countByLevel must have an entry for it.
            entry.item = allContent.itemsByLevel[currentLevel];
            entry.count = allContent.countByLevel[currentLevel];
        }

        return sce;
    }

    public List<SlotAllContentEntry> slotContent;

    public int GetWinSlot()
    {
        // Reseeds Unity's global random generator from the current tick count, cast to int, before
        // each draw.
        UnityEngine.Random.InitState((int)System.DateTime.Now.Ticks);
        var whoWin = UnityEngine.Random.Range(0, 100);

        // The draw is an integer from 0 to 99 inside a slot's [min, max) range; with ranges 0–50,
        // 50–80 and 80–100, a draw of 63 gives index 1, and a draw that no range covers gives -1.
        return slotContent.IndexOf(slotContent.FirstOrDefault(entry => entry.winProbabilityMinBorder <= whoWin && entry.winProbabilityMaxBorder > whoWin));
    }
}

/// <summary>
/// The win range is in percent, lower bound included and upper bound excluded; the per-level arrays
/// are indexed by dog level.
/// </summary>
[Serializable]
public class SlotAllContentEntry
{
    public AbstractItem[] itemsByLevel;
    public int[] countByLevel;
    public float winProbabilityMinBorder;
    public float winProbabilityMaxBorder;
}

[Serializable]
public class SlotContentEntry
{
    public AbstractItem item;
    public int count;
    public bool itWillBeWin;
}
