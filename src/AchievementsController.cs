/*
 * Owns the runtime state of all achievements: one AchievementStage per achievement, each created
 * as a child GameObject, plus save records keyed by achievement Guid. Load rebuilds the stages
 * from saved records, and when none exist FirstInit creates stage 0 for every achievement. Event
 * handlers collect changed stages in saveStagesInNextTime, and Save writes them into their records
 * and empties the list. Claiming an award pays out the items and marks the stage AWARDED; if
 * another stage follows, a new stage object replaces the old one and events let the window
 * refresh. The sticker stays active while any stage is COMPLETED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AchievementsController : ExEvent.EventBehaviour
{
    public static AchievementsController instance;
    public AchievementData[] achievements;
	public AchievementWindow windowInfo;
	public QuestAwardWindow windowAward;
	public GameObject sticker;
	public Transform positionForSpawnItems;

	List<AchievementStage> stages = new List<AchievementStage>();
	Dictionary<string, DBAchievementData> achievementsData = new Dictionary<string, DBAchievementData>();
	/// <summary>
	/// Stages whose state is written on the next Save; every handler checks Contains before adding,
	/// so each stage is queued at most once.
	/// </summary>
	List<AchievementStage> saveStagesInNextTime = new List<AchievementStage>();

    override protected void Awake()
    {
        base.Awake();
        instance = this;
        Load();
    }

    void Callback(bool f)
    {
        
    }

    private void FirstInit()
    {
        foreach (var ach in achievements)
        {
            // New stages are queued here so that the first Save creates their database records.
            saveStagesInNextTime.Add(CreateAchievementStage(ach, 0));

            // Dictionary.Add throws if two achievements share a Guid.
            achievementsData.Add(ach.Guid, new DBAchievementData() { progress = 0, achievementGuid = ach.Guid, status = AchievementStageStatus.IN_PROGRESS, currentStageIndex = 0 });
        }
    }

    private AchievementStage CreateAchievementStage(AchievementData ach, int index)
    {
        var achStage = new GameObject().AddComponent<AchievementStage>();
        achStage.transform.SetParent(transform);
        achStage.Init(ach, index);
        stages.Add(achStage);

        return achStage;
    }

    /// <summary>
    /// Builds a stage with the progress and status restored from a save record, rather than
    /// starting fresh.
    /// </summary>
    private AchievementStage CreateAchievementStage(AchievementData ach, int index, float progress, AchievementStageStatus status)
    {

        AchievementStage achStage = null;
            
            achStage = new GameObject().AddComponent<AchievementStage>();
            achStage.Init(ach, index, progress,status);

            achStage.transform.SetParent(transform);
            stages.Add(achStage);

        return achStage;
    }

    private void Load()
    {
        if (Singleton<DBController>.Instance.GetObjectsAny<DBAchievementData>())
        {
            var allData = Singleton<DBController>.Instance.GetObjects<DBAchievementData>();

            foreach (var dbAchievementData in allData)
            {
                // A saved record with no matching achievement is passed over.
                var achievementData = achievements.FirstOrDefault(data => data.Guid == dbAchievementData.achievementGuid);
                if (achievementData == null)
                    continue;
                CreateAchievementStage(achievementData, dbAchievementData.currentStageIndex, dbAchievementData.progress, dbAchievementData.status);
                achievementsData.Add(dbAchievementData.achievementGuid, dbAchievementData);
               
            }
            CheckCompletedSticker();
        }
        else
            FirstInit();
    }


    public void Save()
    {
        DBAchievementData achievementDbData = null;

        foreach (var stage in saveStagesInNextTime)
        {
            // Each queued stage must have a record under its Guid, or the indexer throws.
            achievementDbData = achievementsData[stage.achievementData.Guid];
            achievementDbData.progress = stage.progress;
            achievementDbData.status = stage.status;
            achievementDbData.currentStageIndex = stage.indexInAchievement;
            Singleton<DBController>.Instance.AddObject<DBAchievementData>(achievementDbData, false);
        }

        saveStagesInNextTime.Clear();
    }

    public List<AchievementStage> GetStages()
    {
        return stages;
    }

	public void ShowWindow()
	{
		windowInfo.Show();
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnChangeAchievementStageData))]
	public void OnChangeStage(AchievementEvents.OnChangeAchievementStageData e)
	{
		if (!saveStagesInNextTime.Contains (e.stage)) {
			saveStagesInNextTime.Add(e.stage);
		}
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnCompleteAchievementStage))]
	public void OnCompleteAchievement(AchievementEvents.OnCompleteAchievementStage e)
	{
		CheckCompletedSticker ();
        GameCenterController.ReportAchievement(e.stage, Callback);
	    if (!saveStagesInNextTime.Contains(e.stage))
	        saveStagesInNextTime.Add(e.stage);
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnClickGetAwardForAchievementStage))]
	public void OnClickGetAwardItem(AchievementEvents.OnClickGetAwardForAchievementStage e)
	{
		windowAward.Show (e.stage);
	}

	[ExEvent.ExEventHandler(typeof(AchievementEvents.OnGetAwardAchievementStage))]
	public void OnClickGetAwardItem(AchievementEvents.OnGetAwardAchievementStage e)
	{
		// Only a COMPLETED stage can be claimed, so a second claim on the same stage does nothing.
		if (e.stage == null || e.stage.status != AchievementStageStatus.COMPLETED) {
			return;
		}

		Vector2 pos = positionForSpawnItems.position;
		foreach(AchivementAwardEntry entry in e.stage.award)
		{
		entry.item.OnGetByRoll(entry.count, true, pos);
		}

		e.stage.status = AchievementStageStatus.AWARDED;

	    if (!saveStagesInNextTime.Contains(e.stage))
	        saveStagesInNextTime.Add(e.stage);

		// On an achievement's last stage the AWARDED stage is kept in the list; otherwise it is
		// replaced. With three conditions, index 2 is the last, since 2 + 1 == 3.
		if (e.stage.indexInAchievement + 1 == e.stage.achievementData.conditions.Length) {
			if(!HaveCompletedAchievements())
				sticker.SetActive (false);
		} else {
			stages.Remove(e.stage);
			if (saveStagesInNextTime.Contains(e.stage)) {
				saveStagesInNextTime.Remove (e.stage);
			}
			// Unity's Destroy takes effect at the end of the frame, so the old stage's fields can
			// still be read on the next line.
			Destroy (e.stage.gameObject);
			var newAch = CreateAchievementStage (e.stage.achievementData, e.stage.indexInAchievement + 1);

			AchievementEvents.OnStartNewStage.Call (newAch);
			// This event reaches OnChangeStage, which queues the new stage so its index and
			// progress overwrite the shared record on Save.
			AchievementEvents.OnChangeAchievementStageData.Call (newAch);
			CheckCompletedSticker();
		}
	}

	private void CheckCompletedSticker()
	{
		sticker.SetActive(HaveCompletedAchievements());
	}
	public bool HaveCompletedAchievements()
	{
		return stages.Any (stage => stage.status == AchievementStageStatus.COMPLETED);
	}
}
