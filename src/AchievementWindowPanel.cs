/*
 * Shows one achievement stage: its localized name, task text, award count, progress as either a
 * toggle or a counter, medals for earlier stages, and claim buttons chosen by status. Init can run
 * again on the same panel for a new stage, and the localized text components are only added on the
 * first call. The two-argument Init reruns the full Init with the stored stage. Update plays a
 * scroll sound when the panel's world y crosses zero.
 */
using SmartLocalization.Editor;
using UnityEngine;
using UnityEngine.UI;

public class AchievementWindowPanel : MonoBehaviour {
	public Text nameText;
	public Text progress;
	public Text task;
	public Toggle toggle;
	public GameObject[] medals;
	public Text award;
	public Image awardIcon;
	public GameObject onButton;
	public GameObject offButton;

	public AnimationClip showMedalAnimation;

	public AchievementStage stage;
	private LocalizedText name_loc;
	private LocalizedText task_loc;

	public void Init(AchievementStage stage, bool animatedMedals = false, bool changeMedals = true)
	{
		this.stage = stage;
		if (name_loc == null) {
			name_loc = nameText.gameObject.AddComponent<LocalizedText>();
		}
		name_loc.SetKey(string.Format("Achievement.Name.{0}", stage.achievementData.numberInGameCenter));
		if (task_loc == null) {
			task_loc = task.gameObject.AddComponent<LocalizedText>();
			task_loc.onlyFont = true;
		}
		task.text = stage.GetTaskText();
		award.gameObject.SetActive(stage.status != AchievementStageStatus.AWARDED);
		awardIcon.gameObject.SetActive(stage.status != AchievementStageStatus.AWARDED);
		award.text = stage.award[0].count.ToString();

		// Single-step stages, or those marked ShowAsBool, show a toggle that is on once the stage
		// is no longer IN_PROGRESS. Other stages show a whole-number fraction, so a progress of
		// 3.7 out of 10 reads 3/10.
		if (stage.maxProgress == 1 || stage.achievementData.ShowAsBool) {
			toggle.gameObject.SetActive(stage.status != AchievementStageStatus.AWARDED);	
			progress.gameObject.SetActive(false);
			toggle.isOn = !(stage.status == AchievementStageStatus.IN_PROGRESS);
		} else {
			toggle.gameObject.SetActive(false);
			progress.gameObject.SetActive(stage.status != AchievementStageStatus.AWARDED);
			progress.text = string.Format("{0}/<color=#F4CA33FF>{1}</color>", (int)stage.progress, (int)stage.maxProgress);
		}
		// Medals are only ever switched on here, never off. Each medal below indexInAchievement
		// turns on, and the current one only turns on when AWARDED; with index 2 and status
		// AWARDED, medals 0, 1 and 2 are on.
		if (changeMedals) {
			for (int i = 0; i < stage.indexInAchievement; i++) {
				if (!medals[i].activeSelf) {
					medals[i].SetActive(true);
					if (animatedMedals) {
						AddAnimationToMedal(medals[i]);
					}
				}
			}
			if (!medals[stage.indexInAchievement].activeSelf && stage.status == AchievementStageStatus.AWARDED) {
				medals[stage.indexInAchievement].SetActive(true);
				if (animatedMedals) {
					AddAnimationToMedal(medals[stage.indexInAchievement]);
				}
			}
		}

		offButton.SetActive(stage.status == AchievementStageStatus.IN_PROGRESS);
		onButton.SetActive(stage.status == AchievementStageStatus.COMPLETED);
	}

	private void AddAnimationToMedal(GameObject medal)
	{
		Animation anim = medal.AddComponent<Animation>();
		anim.playAutomatically = false;
		anim.AddClip(showMedalAnimation, "In");
		anim.clip = anim["In"].clip;
		anim.Play();
		anim.Sample();
	}
	
	public void GetAward()
	{
		AchievementEvents.OnClickGetAwardForAchievementStage.Call(stage);
	}

	bool wasSounded = false;
	float lastPos = 0;
	public void Init(bool animatedMedals, bool changeMedals)
	{
		Init(stage, animatedMedals, changeMedals);
	}

	void Update()
	{
		float pos = transform.position.y;
		// wasSounded blocks a repeat sound until a frame passes with no crossing of zero.
		if ((lastPos > 0 && pos < 0) || (lastPos < 0 && pos > 0)) {
			if (!wasSounded) {
				SoundsController.instance.PlaySound (AudioTypes.SCROLL,false);
				wasSounded = true;				
			}
		} else {
			wasSounded = false;
		}
		lastPos = pos;
	}
}
