/*
 * Shows a quest-stage reward window and plays its Spine open, idle and close animations. Show
 * stores the stage, fills one icon slot per award entry and calls ContinueShow to activate the
 * window and play the open sound. Hide starts the "Out" animation. StateOnStart and StateOnEnd
 * watch the animation state and deactivate the object once "Out" finishes. On disable, the close
 * event is raised for the stored stage and the particle objects are switched off. OKButton claims
 * the award, plays the reward particles and closes the window.
 */
using System.Linq;
using Spine.Unity;
using UnityEngine;
using Spine;

public class QuestAwardWindow : AbstractWindow<QuestAwardWindow>
{
    public SkeletonAnimation animator;

    public UnityEngine.UI.Image[] itemAward;
    public GameObject[] itemAwardGO;

    public UnityEngine.UI.Text[] itemAwardCount;

    public UnityEngine.UI.AspectRatioFitter[] itemAwardAspect;

    public string[] slotsToDisable;

    public ParticleSystem[] particles;
    public ParticleSystem[] particlesAfterShow;

    /// <summary>
    /// Set when "Out" starts and cleared when it ends, so only the end of an actual closing
    /// animation deactivates the window.
    /// </summary>
    private bool hiding;

	public GameObject firstQuestaward;
    private AchievementStage currentStage;
    /// <summary>
    /// True until Start has queued the first idle loop; while true, ContinueShow skips restarting
    /// the "In" animation.
    /// </summary>
    private bool showAnimOnStart = true;

    private void Start()
    {
        animator.state.Start += StateOnStart;
        animator.state.End += StateOnEnd;
        // Complete is routed to the same handler as End, so a finished non-looping "Out" also
        // closes the window.
        animator.state.Complete += StateOnEnd;

        ContinueShow();
		slotsToDisable.ToList ().ForEach (s => {
			animator.skeleton.SetAttachment (s, null);
		});
        if (showAnimOnStart)
        {
            animator.state.AddAnimation(0, "Idol", true, 0);
            showAnimOnStart = false;
        }
    }

    void PlayParticles()
    {
        for (int i = 0; i < particlesAfterShow.Length; i++)
        {
            particlesAfterShow[i].gameObject.SetActive(true);
            particlesAfterShow[i].Play();
            // The reward sound is requested once for each entry in particlesAfterShow.
            SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD);
        }
    }

    public void OKButton()
    {
        AchievementEvents.OnGetAwardAchievementStage.Call(currentStage);
        PlayParticles();
        Hide();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // currentStage must have been set by Show before the object is disabled, because its
        // achievementData is read here.
        AchievementEvents.OnCloseAwardWindow.Call(currentStage.achievementData);

        for (int i = 0; i < particles.Length; i++)
        {
            particles[i].gameObject.SetActive(false);
        }
    }
        
    public override void Hide()
    {
		animator.state.SetAnimation(0,"Out", false);
    }

	void StateOnStart(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == "Out")
        {
            hiding = true;
        }
    }

    void StateOnEnd(TrackEntry trackEntry)
    {
        // Both the hiding flag and the animation name must match, so "In" or "Idol" ending does
        // not close the window.
        if (hiding && trackEntry.animation.name == "Out")
        {
            hiding = false;
            gameObject.SetActive(false);
        }
    }

    protected override void ContinueShow()
    {
        gameObject.SetActive(true);

        if (showAnimOnStart == false)
        {
            animator.state.SetAnimation(0, "In", false);
            // Resetting trackTime and calling Update applies the first frame of "In" at once, so
            // the previous pose does not flash for a frame.
            animator.state.GetCurrent(0).trackTime = 0;
            animator.state.AddAnimation(0, "Idol", true, 0);
            animator.Update();
        }

        if(openSound != AudioTypes.NONE)
            SoundsController.instance.PlaySoundUI(openSound);
    }

    private void Disable()
    {
        OnHide();

        gameObject.SetActive (false);
    }

    internal void Show(AchievementStage stage)
    {
        currentStage = stage;
        var award = stage.award;

        foreach (var go in itemAwardGO)
        {
            go.SetActive(false);
        }


        // itemAward, itemAwardCount, itemAwardAspect and itemAwardGO are indexed in parallel, so
        // each must have at least award.Length elements.
        for (int i = 0; i < award.Length; i++)
        {
            itemAward[i].sprite = award[i].item.GetIcon();
            
            itemAwardCount[i].text = award[i].count.ToString();

            // Width over height of the sprite bounds; for example, a 2 by 1 sprite gives an aspect
            // ratio of 2.
            itemAwardAspect[i].aspectRatio = itemAward[i].sprite.bounds.size.x / itemAward[i].sprite.bounds.size.y;

            itemAwardGO[i].gameObject.SetActive(true);
        }

        if (award.Length > itemAward.Length)
            for (int i = award.Length; i < itemAward.Length; i++)
            {
                itemAwardGO[i].gameObject.SetActive(false);
            }
        
        ContinueShow();
    }
}
