/*
 * Drives a dog character's look with four Spine skeletons: a base, fear, sleep and eat skeleton,
 * of which ShowAnimation keeps one active as currentAnimator and plays the requested animation on
 * track 0. The skeleton is chosen per animation. On each switch the wear attachments are applied
 * again and the ears are set by FixEars. Idle and run modes start a coroutine that keeps writing
 * nextAnimation, and OnComplete swaps it in at the end of each loop. Flags for dig, death and
 * jetpack move wear between slots as the dog enters and leaves those animations. Requests made
 * before Start are queued on OnStart and replayed there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;
using TrackEntry = Spine.TrackEntry;
using Random = UnityEngine.Random;

public class DogAnimator : MonoBehaviour
{
    /// <summary>
    /// Animations in GetAnimatorForAnimation's eat, fear and sleep lists play on the matching
    /// skeleton; every other animation plays on baseAnimations.
    /// </summary>
    public SkeletonAnimation baseAnimations;
    public SkeletonAnimation fearAnimations;
    public SkeletonAnimation sleepAnimations;
    public SkeletonAnimation eatAnimations;

    /// <summary>
    /// Cached by SetSkinsToSkeletons from each skeleton's initial skin; SetAttach and the ear code
    /// look attachments up here, so they must be set before any wear is applied.
    /// </summary>
    public Skin baseSkin;
    public Skin fearSkin;
    public Skin sleepSkin;
    public Skin eatSkin;

    /// <summary>
    /// The skeleton now shown; ShowAnimation deactivates the previous one, so at most one of the
    /// four is active after a switch.
    /// </summary>
    private SkeletonAnimation currentAnimator;

    public DogAnimations currentAnim;

    /// <summary>
    /// Invoked at most once per ShowAnimation call: OnComplete and StateOnEnd both null it after
    /// invoking, and ShowAnimation clears it before adding the new callback.
    /// </summary>
    public Action<DogAnimations> OnEndAnim;

    /// <summary>
    /// While true, ShowAnimation ignores every request, though it still stops the jetpack effects
    /// for non-JetPack requests.
    /// </summary>
    public bool blocked;

    public ChestsSearcher chestsSearcher;

    private Dictionary<DogAnimations, string> DogAnimationDictionary;
    /// <summary>
    /// Track times on the Pi animation that Update uses to hold Pi in Pi_idle and then resume it;
    /// see Update for a worked run.
    /// </summary>
    public float piTimeOfStartEnd;
    public float piTimeOfEndIdle;
    public float piTimeofEndStart;

    /// <summary>
    /// Built on first use, mapping every DogAnimations value to its own enum name, so each Spine
    /// animation name must match the enum member name exactly.
    /// </summary>
    private Dictionary<DogAnimations, string> _DogAnimationDictionary()
    {
        if (DogAnimationDictionary == null)
        {
            DogAnimationDictionary = new Dictionary<DogAnimations, string>(new DogAnimationsComparer());
            Array values = Enum.GetValues(typeof(DogAnimations));
            foreach (var anim in values)
            {
                DogAnimationDictionary.Add((DogAnimations) anim, anim.ToString());
            }
        }

        return DogAnimationDictionary;
    }

    /// <summary>
    /// MinValue makes the first 15-minute check pass: MinValue plus 15 minutes is earlier than any
    /// current time, so Pi is allowed from the start.
    /// </summary>
    private DateTime lastPeeAnimationTime = DateTime.MinValue;

    /// <summary>
    /// Name of the animation whose End event may fire OnEndAnim; ShowAnimation sets it to each
    /// requested animation's name.
    /// </summary>
    private string waitCallbackState = DogAnimations.None.ToString();
    /// <summary>
    /// Wear applied to the current skeleton, kept so the dig, death, jetpack and revive handlers
    /// and ResetWears can move or reapply it.
    /// </summary>
    private List<WearBehaviour> activeWears = new List<WearBehaviour>();
    /// <summary>
    /// Keyed by slot string form; holds the attachment a slot had before some wear in
    /// disableIfUsing emptied it, so it can be put back later.
    /// </summary>
    private Dictionary<string, Attachment> disabledSlots = new Dictionary<string, Attachment>();

    /// <summary>
    /// Raised once at the end of Start; ShowAnimation subscribes here when called before Start has
    /// run.
    /// </summary>
    public event Action OnStart;

    /// <summary>
    /// Both jetpack effects start stopped; ShowAnimation plays one only for JetPack.
    /// </summary>
    private void Awake()
    {
        jetPackJoyRideRight.Stop();
        jetPackJoyRideLeft.Stop();

        firstUpdate = true;
    }

    public bool resetEars;
    private bool firstUpdate;

    public string[] slot;
    public string[] attach;

    private bool wasStarted;

    /// <summary>
    /// While resetEars is set, each frame gives both ear slots their named attachment and then
    /// empties them, so they end up empty. The rest of the method runs the Pi hold on the base
    /// skeleton.
    /// </summary>
    private void Update()
    {
        if (resetEars)
        {
            currentAnimator.skeleton.SetAttachment("Thor_png/lEar", "Thor_png/lEar");
            currentAnimator.skeleton.SetAttachment("Thor_png/rEar", "Thor_png/rEar");
            
            currentAnimator.skeleton.SetAttachment("Thor_png/lEar", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/rEar", null);
        }

        if (currentAnimator == baseAnimations)
        {
            // Example with piTimeOfStartEnd 1, piTimeofEndStart 2 and piTimeOfEndIdle 3: Pi
            // reaches 1.0 s and is swapped for Pi_idle, whose new entry starts from zero. At 3.0 s
            // of Pi_idle, Pi is set again and jumped to 2.0 s. At that point the first check no
            // longer matches, so the rest of Pi plays out.
            if (currentAnimator.AnimationName == _DogAnimationDictionary()[DogAnimations.Pi])
            {
                var time = currentAnimator.state.GetCurrent(0).TrackTime;

                if (time >= piTimeOfStartEnd && time < piTimeofEndStart)
                {
                    currentAnimator.AnimationName = _DogAnimationDictionary()[DogAnimations.Pi_idle];
                }
            }

            if (currentAnimator.AnimationName == _DogAnimationDictionary()[DogAnimations.Pi_idle])
            {
                var currentTrackTime = currentAnimator.state.GetCurrent(0).TrackTime;
                if (currentTrackTime >= piTimeOfEndIdle)
                {
                    currentAnimator.AnimationName = _DogAnimationDictionary()[DogAnimations.Pi];
                    // Jumping to piTimeofEndStart places the track past the window checked above,
                    // which keeps Pi from falling straight back into Pi_idle.
                    currentAnimator.state.GetCurrent(0).TrackTime = piTimeofEndStart;
                }
            }
        }
    }

    public string GetCurrentAnimation()
    {
        return currentAnimator.AnimationName;
    }

    private void SetSkinsToSkeletons()
    {
        // Each skeleton gets its initialSkinName skin first, so the cached Skin objects below are
        // the ones its slots draw from.
        baseAnimations.skeleton.SetSkin(baseAnimations.initialSkinName);
        fearAnimations.skeleton.SetSkin(fearAnimations.initialSkinName);
        sleepAnimations.skeleton.SetSkin(sleepAnimations.initialSkinName);
        eatAnimations.skeleton.SetSkin(eatAnimations.initialSkinName);

        baseSkin = baseAnimations.skeleton.skin;
        fearSkin = fearAnimations.skeleton.skin;
        sleepSkin = sleepAnimations.skeleton.skin;
        eatSkin = eatAnimations.skeleton.skin;
    }

    /// <summary>
    /// Start hooks all four states, hides all four skeletons and sets wasStarted before raising
    /// OnStart. Deferred ShowAnimation calls therefore run for real instead of queueing again, and
    /// they activate only the skeleton they pick.
    /// </summary>
    private void Start()
    {
        // Only the base state gets the Start handler here; ShowAnimation hooks Start on whichever
        // skeleton it switches to.
        baseAnimations.state.Start += StateOnStart;
        baseAnimations.state.End += StateOnEnd;
        fearAnimations.state.End += StateOnEnd;
        sleepAnimations.state.End += StateOnEnd;
        eatAnimations.state.End += StateOnEnd;

        baseAnimations.state.Complete += OnComplete;
        fearAnimations.state.Complete += OnComplete;
        sleepAnimations.state.Complete += OnComplete;
        eatAnimations.state.Complete += OnComplete;
        
        baseAnimations.gameObject.SetActive(false);
        fearAnimations.gameObject.SetActive(false);
        sleepAnimations.gameObject.SetActive(false);
        eatAnimations.gameObject.SetActive(false);

        wasStarted = true;

        WearController.Instance.OnWearChange += InstanceOnOnWearChange;

        if (currentAnimator != null)
        {
            currentAnimator.Initialize(false);
        }
        
        if (OnStart != null)
        {
            OnStart();
        }
    }

    private void LoadWearAndSet()
    {
        List<WearBehaviour> usedWears = WearController.Instance.GetUsedWears();
        usedWears.ForEach(SetWear);
    }

    /// <summary>
    /// Looks through the current skin's attachments for the slot and assigns the one whose Name
    /// equals attach. When attach is null or not found, FirstOrDefault gives null and the slot is
    /// emptied. A missing slot, an empty attachment list, or a currentAnimator that is none of the
    /// four leaves the slot untouched.
    /// </summary>
    private void SetAttach(string slot, string attach)
    {
        List<Attachment> attachments = new List<Attachment>();

        if (currentAnimator == baseAnimations)
            baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(slot), attachments);
        else if (currentAnimator == fearAnimations)
            fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(slot), attachments);
        else if (currentAnimator == sleepAnimations)
            sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(slot), attachments);
        else if (currentAnimator == eatAnimations)
            eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(slot), attachments);

        Slot bodySlot = currentAnimator.skeleton.FindSlot(slot);
        if (bodySlot == null || !attachments.Any())
            return;

        bodySlot.attachment = attachments.FirstOrDefault(attachment => attachment.Name.Equals(attach));
    }

    /// <summary>
    /// Runs when an entry starts: IdleOfOf and FearIdle play their sounds. Pi plays its sound, adds
    /// achievement progress when QuestBushTrigger.triggered is set, and stamps lastPeeAnimationTime
    /// for the 15-minute gate.
    /// </summary>
    private void StateOnStart(TrackEntry trackEntry)
    {
        if (trackEntry.Animation.name.Equals(_DogAnimationDictionary()[DogAnimations.IdleOfOf]))
        {
            SoundsController.instance.PlayIdleOfOf();
        }

        if (trackEntry.Animation.name.Equals(_DogAnimationDictionary()[DogAnimations.Pi]))
        {
            if (QuestBushTrigger.triggered)
            {
                AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.PEE_ON_TREE, 1f);
            }
            
            SoundsController.instance.PlayIdlePee();
            lastPeeAnimationTime = DateTime.UtcNow;
        }

        if (trackEntry.animation.Name.Equals(_DogAnimationDictionary()[DogAnimations.FearIdle]))
        {
            SoundsController.instance.PlayFear();
        }
    }

    /// <summary>
    /// Only End and Complete are unhooked here; ShowAnimation adds them back with remove-then-add
    /// the next time it runs.
    /// </summary>
    private void OnDisable()
    {
        baseAnimations.state.End -= StateOnEnd;
        fearAnimations.state.End -= StateOnEnd;
        sleepAnimations.state.End -= StateOnEnd;
        eatAnimations.state.End -= StateOnEnd;

        baseAnimations.state.Complete -= OnComplete;
        fearAnimations.state.Complete -= OnComplete;
        sleepAnimations.state.Complete -= OnComplete;
        eatAnimations.state.Complete -= OnComplete;
    }

    public void ShowAnimation(DogAnimations anim, bool flipX, bool loop)
    {
        ShowAnimation(anim, null, flipX, loop);
    }

    /// <summary>
    /// Keeps the current facing by passing the stored flipped value.
    /// </summary>
    public void ShowAnimation(DogAnimations anim, bool loop)
    {
        ShowAnimation(anim, null, flipped, loop);
    }

    private DogAnimations _nextAnimation;

    private DogAnimations nextAnimation
    {
        get { return _nextAnimation; }
        set { _nextAnimation = value; }
    }

    /// <summary>
    /// Runs at the end of every loop or play-through and is where queued nextAnimation values take
    /// effect.
    /// </summary>
    private void OnComplete(TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == _DogAnimationDictionary()[DogAnimations.Pi_idle])
        {
            // Pi_idle's completions are ignored, so nothing queued or pending replaces it; only
            // Update ends the hold.
            return;
        }

        if (trackEntry.animation.name == _DogAnimationDictionary()[DogAnimations.FoodEnd])
        {
            AutoEatController.Instance.CreateMisk();
        }

        // After Pi the skeleton is reinitialized, which keeps the built skeleton and its state, so
        // the handlers are added once (removed first), the paw attachment and facing are restored,
        // and wear is reapplied.
        if (trackEntry.animation.name.Equals("Pi"))
        {
            currentAnimator.AnimationName = null;
            currentAnimator.Initialize(false);

            currentAnimator.state.Complete -= OnComplete;
            currentAnimator.state.Complete += OnComplete;
            currentAnimator.state.End -= StateOnEnd;
            currentAnimator.state.End += StateOnEnd;

            var flipX = currentAnimator.skeleton.flipX;

            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");
            
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            currentAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");

            currentAnimator.skeleton.flipX = flipX;
            LoadWearAndSet();
        }

        if (nextAnimation != DogAnimations.None)
        {
            // Pi playing with Pi queued again becomes Idle, so Pi never repeats back to back from
            // the queue.
            if (currentAnimator.AnimationName == _DogAnimationDictionary()[nextAnimation]
                && nextAnimation == DogAnimations.Pi)
            {
                currentAnimator.AnimationName = _DogAnimationDictionary()[DogAnimations.Idle];
                return;
            }

            if (nextAnimation == DogAnimations.Pi)
            {
                // Within 15 minutes of the last pee, idle is shown instead.
                if (lastPeeAnimationTime.AddMinutes(15) < DateTime.UtcNow)
                {
                    SoundsController.instance.PlayIdlePee();
                }
                else
                {
                    // ShowIdle re-enters ShowAnimation, which stops the idle coroutine and starts
                    // it afresh.
                    ShowIdle(flipped);
                    return;
                }
            }

            // Clearing to null first means the next assignment is always a change from null, even
            // when nextAnimation names the animation already playing.
            currentAnimator.AnimationName = null;
            if (nextAnimation != DogAnimations.None)
            {
                currentAnimator.AnimationName = _DogAnimationDictionary()[nextAnimation];
            }
        }
        else if (OnEndAnim != null)
        {
            OnEndAnim(currentAnim);
            OnEndAnim = null;
        }

        // Checked after the swap, so the fear sound repeats on every FearIdle loop completion.
        if (currentAnimator.AnimationName == _DogAnimationDictionary()[DogAnimations.FearIdle])
        {
            SoundsController.instance.PlayFear();
        }
    }

    /// <summary>
    /// Yields one frame, then every second writes nextAnimation, which OnComplete applies at the
    /// next loop end. Random.Range(0, 32) gives 0 to 31. Values 0-1 pick IdleOfOf (1 in 16), 2-3
    /// pick IdleSmell (1 in 16), and 31 picks Pi or Idle (1 in 32) unless Pi is playing. Everything
    /// else picks Idle. A near chest overrides the roll with IdleSmell.
    /// </summary>
    private IEnumerator IdleSwitchAnimationsCoroutine()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(1f);
            if (chestsSearcher != null && chestsSearcher.chestIsNear)
            {
                nextAnimation = DogAnimations.IdleSmell;
                continue;
            }
            if (chestsSearcher == null)
            {
                Debug.Log("Chest seatcher is null");
            }
            int random = Random.Range(0, 32);
            if (random < 2)
            {
                nextAnimation = DogAnimations.IdleOfOf;
            }
            else if (random < 4)
            {
                nextAnimation = DogAnimations.IdleSmell;
            }
            else if (random >= 31 && currentAnimator.AnimationName != _DogAnimationDictionary()[DogAnimations.Pi])
            {
                // Pi only when more than 15 minutes have passed since the last Pi start; otherwise
                // Idle.
                nextAnimation = lastPeeAnimationTime.AddMinutes(15) < DateTime.UtcNow
                    ? DogAnimations.Pi
                    : DogAnimations.Idle;
            }
            else
            {
                nextAnimation = DogAnimations.Idle;
            }
        }
    }

    /// <summary>
    /// Same pattern as the idle switcher at 0.1-second steps with no randomness: slow mode wins,
    /// then a near chest gives Scent, else Run.
    /// </summary>
    private IEnumerator RunSwitchAnimationsCoroutine()
    {
        yield return null;
        while (true)
        {
            yield return new WaitForSeconds(0.1f);
            if (SlowDogController.IsSlowDog())
            {
                nextAnimation = DogAnimations.SlowRun;
                continue;
            }
            if (chestsSearcher != null && chestsSearcher.chestIsNear)
            {
                nextAnimation = DogAnimations.Scent;
            }
            else
            {
                nextAnimation = DogAnimations.Run;
            }
        }
    }

    /// <summary>
    /// Priority is sleep, then fear, then chest smell, then plain idle. The sleep and fear branches
    /// return early without starting the idle switcher and keep the stored facing instead of the
    /// flipped argument.
    /// </summary>
    public void ShowIdle(bool flipped)
    {
        if (SleepController.Instance != null && SleepController.Instance.IsSleeping)
        {
            ShowAnimation(DogAnimations.SleepIdle, true);
            return;
        }

        // Fear idle is shown when GetScare() is below 0.1 and the dog is not in the air; all four
        // checks must pass.
        if (ScareController.Instance != null 
            && ScareController.Instance.GetScare() < 0.1f
            && DogBehaviour.instance != null
            && !DogBehaviour.instance.InAir())
        {
            ShowAnimation(DogAnimations.FearIdle, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.FEAR);
            return;
        }

        // The idle sound plays for both the smell and the plain case; the smell case then also
        // plays the SMELL sound.
        SoundsController.instance.PlayIdle(SoundsController.IdleTypes.IDLE);

        if (chestsSearcher != null && chestsSearcher.chestIsNear)
        {
            ShowAnimation(DogAnimations.IdleSmell, flipped, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SMELL);
        }
        else
        {
            ShowAnimation(DogAnimations.Idle, flipped, true);
        }

        // Started after ShowAnimation because ShowAnimation calls StopAllCoroutines; in the other
        // order the switcher would be stopped at once.
        StartCoroutine(IdleSwitchAnimationsCoroutine());
    }

    public void ShowRun(bool flipped)
    {
        if (SlowDogController.IsSlowDog())
        {
            ShowAnimation(DogAnimations.SlowRun, flipped, true);
        }
        else if (chestsSearcher != null && chestsSearcher.chestIsNear)
        {
            ShowAnimation(DogAnimations.Scent, flipped, true);
            SoundsController.instance.PlayIdle(SoundsController.IdleTypes.SMELL);
        }
        else
        {
            ShowAnimation(DogAnimations.Run, flipped, true);
        }

        StartCoroutine(RunSwitchAnimationsCoroutine());
    }

    private SkeletonAnimation GetAnimatorForAnimation(DogAnimations anim)
    {
        // EatIdle, FoodIsComing and FoodEnd use the eat skeleton, FearIdle the fear one, SleepIdle
        // the sleep one, and all else the base skeleton.
        if (anim == DogAnimations.EatIdle || anim == DogAnimations.FoodIsComing || anim == DogAnimations.FoodEnd)
            return eatAnimations;
        if(anim == DogAnimations.FearIdle)
            return fearAnimations;
        if (anim == DogAnimations.SleepIdle)
            return sleepAnimations;
        return baseAnimations;
    }

    /// <summary>
    /// Facing last requested through ShowAnimation, Flip or SetFlip; the two-argument ShowAnimation
    /// and the queued idle reuse it.
    /// </summary>
    private bool flipped;

    /// <summary>
    /// Skips Dig, DigDown, EatIdle and FoodEnd, so ears hidden by the dig handling stay hidden
    /// while digging.
    /// </summary>
    public void FixEars(DogAnimations anim = DogAnimations.Idle)
    {
        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown || anim == DogAnimations.EatIdle || anim == DogAnimations.FoodEnd)
        {
            return;
        }
        
        // Puts back the slots that wear hid and forgets their records before reapplying wear, so
        // SetWear hides those slots again on this skeleton and records their real attachments.
        foreach (KeyValuePair<string, Attachment> disabledSlot in disabledSlots)
            currentAnimator.skeleton.FindSlot(disabledSlot.Key).attachment = disabledSlot.Value;
        disabledSlots.Clear();
        LoadWearAndSet();

        // If any used wear has disableEars, both ear slots are emptied. Otherwise each ear slot
        // gets the first attachment the current skin holds for it.
        WearBehaviour wear = WearController.Instance.GetUsedWears()
            .FirstOrDefault(behaviour => behaviour.disableEars);
        if (wear == null)
        {
            Slot rEar = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            Slot lEar = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            List<Attachment> rEarAttachments = new List<Attachment>();
            List<Attachment> lEarAttachments = new List<Attachment>();

            // Both ear slots must exist on the current skeleton or neither is changed.
            if (rEar != null && lEar != null)
            {
                if (currentAnimator == baseAnimations)
                {
                    baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == fearAnimations)
                {
                    fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == sleepAnimations)
                {
                    sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == eatAnimations)
                {
                    eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }

                rEar.attachment = rEarAttachments.FirstOrDefault();
                lEar.attachment = lEarAttachments.FirstOrDefault();
            }
        }
        else
        {
            Slot rEar = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            Slot lEar = currentAnimator.skeleton.FindSlot("Thor_png/lEar");

            if (rEar != null)
                rEar.attachment = null;
            if (lEar != null)
                lEar.attachment = null;
        }
    }

    /// <summary>
    /// Central entry point for every animation change. In order it defers before Start, switches
    /// skeletons, applies the wear transitions for dig, jetpack and death, sets facing, plays the
    /// animation, then arms the end callback and fixes the ears.
    /// </summary>
    public void ShowAnimation(DogAnimations anim, Action<DogAnimations> callback, bool flipX, bool loop)
    {
        // Runs before the blocked check, so a blocked non-JetPack request still stops the jetpack
        // effects.
        if (anim != DogAnimations.JetPack)
        {
            jetPackJoyRideRight.Stop();
            jetPackJoyRideLeft.Stop();
        }

        if (blocked)
        {
            return;
        }

        if (!wasStarted)
        {
            // Several early calls each subscribe. Raising OnStart runs the whole invocation list
            // fixed at that moment, so all of them run in order and the last one decides what
            // shows; nulling OnStart keeps them from running again.
            OnStart += () =>
            {
                ShowAnimation(anim, callback, flipX, loop);
                OnStart = null;
            };
            return;
        }

        // Captured before any switch, because the transition checks below compare against the
        // animation that was playing, which is an empty string on the first call.
        string prevAnim = currentAnimator == null ? string.Empty : currentAnimator.AnimationName;
        SkeletonAnimation newAnimator = GetAnimatorForAnimation(anim);
        
        // Cancels the idle and run switchers; ShowIdle and ShowRun start theirs again after this
        // call returns.
        StopAllCoroutines();

        // Dropping the queued animation and the previous callback means a pending OnEndAnim from
        // the replaced animation never fires.
        nextAnimation = DogAnimations.None;
        OnEndAnim = null;
        currentAnim = anim;

        if (anim.Equals(DogAnimations.JetPack))
        {
            (flipX ? jetPackJoyRideRight : jetPackJoyRideLeft).Play();
        }
        
        SkeletonAnimation oldAnimator = currentAnimator;
        if (currentAnimator != newAnimator)
        {
            oldAnimator = currentAnimator;
            if (currentAnimator != null)
                currentAnimator.gameObject.SetActive(false);

            // The skins are cached lazily on the first skeleton switch, and baseSkin being null
            // marks that they were never filled.
            if (baseSkin == null)
                SetSkinsToSkeletons();

            currentAnimator = newAnimator;
            newAnimator.gameObject.SetActive(true);
            
            // The handlers are removed before being added, so repeated switches to the same
            // skeleton never hook them twice.
            newAnimator.Initialize(false);
            newAnimator.state.Start -= StateOnStart;
            newAnimator.state.Start += StateOnStart;
            newAnimator.state.End -= StateOnEnd;
            newAnimator.state.End += StateOnEnd;
            newAnimator.state.Complete -= OnComplete;
            newAnimator.state.Complete += OnComplete;

            if (oldAnimator != null)
                newAnimator.skeleton.flipX = oldAnimator.Skeleton.flipX;

            // The records describe the old skeleton's slots, so they are dropped before
            // LoadWearAndSet hides slots on the new one.
            disabledSlots.Clear();

            if (currentAnimator == fearAnimations)
            {
                // On the fear skeleton these wear slots are emptied before the current wear is
                // applied.
                currentAnimator.skeleton.SetAttachment("GlassesLeft", null);
                currentAnimator.skeleton.SetAttachment("HatTop2", null);
                currentAnimator.skeleton.SetAttachment("MustacheLeft", null);
                currentAnimator.skeleton.SetAttachment("NoseAtributeLeft", null);
                currentAnimator.skeleton.SetAttachment("HatBack2", null);
                currentAnimator.skeleton.SetAttachment("Glasses", null);
                currentAnimator.skeleton.SetAttachment("HatTop", null);
                currentAnimator.skeleton.SetAttachment("Mustache", null);
                currentAnimator.skeleton.SetAttachment("NoseAtribute", null);
                currentAnimator.skeleton.SetAttachment("HatBack", null);
            }

            LoadWearAndSet();
        }

        // Leaving dig, meaning any animation other than Dig or DigDown after one of them, puts
        // disableOnDig wear back.
        if (preAnimWasDig && anim != DogAnimations.Dig && anim != DogAnimations.DigDown)
        {
            CheckStopDigCrutch();
            preAnimWasDig = false;
        }

        // Moving off JetPack returns enableOnJetpack wear from the jet slot to its normal slot.
        if (_DogAnimationDictionary()[DogAnimations.JetPack].Equals(prevAnim) && anim != DogAnimations.JetPack)
        {
            CheckJetOutCrutch();
        }

        if (anim == DogAnimations.JetPack)
        {
            CheckJetCrutch();
        }

        // The animation that follows Death applies the revive placement, and the flag is then
        // reset below unless the new animation is Death again.
        if (preAnimWasDeath)
        {
            CheckReviveCrutch();
        }

        if (anim == DogAnimations.Death)
        {
            CheckDeathCrutch();
            preAnimWasDeath = true;
        }
        else
        {
            preAnimWasDeath = false;
        }

        if (anim == DogAnimations.Dig || anim == DogAnimations.DigDown)
        {
            // Only the first of a Dig/DigDown run hides the wear, so going from Dig to DigDown
            // does not repeat it.
            if (!preAnimWasDig)
            {
                preAnimWasDig = true;
                CheckDigCrutch();
            }
        }

        // Rehooked even when the skeleton did not change, since OnDisable may have removed these
        // handlers.
        newAnimator.state.End -= StateOnEnd;
        newAnimator.state.End += StateOnEnd;
        newAnimator.state.Complete -= OnComplete;
        newAnimator.state.Complete += OnComplete;

        if (newAnimator == baseAnimations)
        {
            baseAnimations.state.Start -= StateOnStart;
            baseAnimations.state.Start += StateOnStart;
        }
        
        this.flipped = flipX;

        newAnimator.skeleton.FlipX = flipX;
        // The name comes from the enum member, so the skeleton data must have an animation by that
        // exact name.
        newAnimator.state.SetAnimation(0, _DogAnimationDictionary()[anim], loop);

        // Applies the new animation to the skeleton at once with one frame's time; food animations
        // get this step and another below, so they advance twice.
        if (anim == DogAnimations.FoodEnd || anim == DogAnimations.FoodIsComing || oldAnimator != newAnimator)
        {
            newAnimator.Update(Time.deltaTime);
        }

        if (anim == DogAnimations.Idle)
        {
            // Setting the paw slot to null and back to the paw attachment resets it for Idle.
            newAnimator.skeleton.SetAttachment("Thor_png/Paw", null);
            newAnimator.skeleton.SetAttachment("Thor_png/Paw", "Thor_png/Paw");
        }

        if (anim == DogAnimations.FoodEnd || anim == DogAnimations.FoodIsComing)
        {
            newAnimator.Update(Time.deltaTime);
        }

        // OnEndAnim was cleared above, so this adds only this call's callback, which may be null.
        OnEndAnim += callback;

        // Limits StateOnEnd to the end of this animation's own entry, not entries ended by earlier
        // ones.
        waitCallbackState = _DogAnimationDictionary()[anim];

        // Ears are refixed after dig, death and FoodIsComing, or on any skeleton switch except
        // into FoodIsComing. On the first call oldAnimator is null, so a switch counts and FixEars
        // runs.
        if (_DogAnimationDictionary()[DogAnimations.Dig].Equals(prevAnim) ||
            _DogAnimationDictionary()[DogAnimations.DigDown].Equals(prevAnim) || 
            _DogAnimationDictionary()[DogAnimations.Death].Equals(prevAnim) ||
            _DogAnimationDictionary()[DogAnimations.DeathIdle].Equals(prevAnim) || 
            _DogAnimationDictionary()[DogAnimations.FoodIsComing].Equals(prevAnim) ||
            (newAnimator != oldAnimator && anim != DogAnimations.FoodIsComing))
        {
            FixEars(anim);
        }

        if (anim == DogAnimations.JetPack)
        {
            // FixEars above may reload wear into normal slots, so the jetpack placement is applied
            // again afterwards.
            CheckJetCrutch();
        }
    }

    private void StateOnComplete(AnimationState state, int trackIndex, int loopCount)
    {
    }

    /// <summary>
    /// End comes when an entry stops being applied, for example when replaced; the callback fires
    /// only if that entry carries the awaited name.
    /// </summary>
    private void StateOnEnd(TrackEntry trackEntry)
    {
        if (!trackEntry.Animation.Name.Equals(waitCallbackState))
            return;

        if (OnEndAnim != null)
        {
            OnEndAnim(currentAnim);
            OnEndAnim = null;
        }
    }

    /// <summary>
    /// Toggles facing; during JetPack the effect on the old side stops and the other side plays,
    /// where flipped true uses the right effect, as in ShowAnimation.
    /// </summary>
    public void Flip()
    {
        flipped = !flipped;
        currentAnimator.skeleton.flipX = flipped;

        if (currentAnim == DogAnimations.JetPack)
        {
            (!flipped ? jetPackJoyRideRight : jetPackJoyRideLeft).Stop();
            (flipped ? jetPackJoyRideRight : jetPackJoyRideLeft).Play();
        }
    }

    public bool FlippedNow()
    {
        return flipped;
    }

    public void SetFlip(bool b)
    {
        flipped = b;
        currentAnimator.skeleton.flipX = b;

        if (currentAnim == DogAnimations.JetPack)
        {
            (!flipped ? jetPackJoyRideRight : jetPackJoyRideLeft).Stop();
            (flipped ? jetPackJoyRideRight : jetPackJoyRideLeft).Play();
        }
    }

    /// <summary>
    /// Reacts to wear changes. Leaving Used removes the wear: its slot gets defaultSlotAttach or is
    /// emptied, and the slots it hid are restored. Entering Used applies it through SetWear. Any
    /// other change only reruns the ear check at the end.
    /// </summary>
    private void InstanceOnOnWearChange(string guid, WearState oldState, WearState newState)
    {
        WearBehaviour wear = WearController.Instance.GetWearBehaviour(guid);

        if (oldState == WearState.Used && newState != WearState.Used)
        {
            if (activeWears.Contains(wear))
                activeWears.Remove(wear);

            if (!string.IsNullOrEmpty(wear.defaultSlotAttach))
            {
                // With a defaultSlotAttach the main slot shows that attachment and the back slot
                // is left as is; without one, both main and back slots are emptied.
                SetAttach(GetSlot(wear), wear.defaultSlotAttach);
            }
            else
            {
                SetAttach(GetSlot(wear), null);
                if (wear.haveBackSprite)
                {
                    SetAttach(wear.slot.backSlot, null);
                }
            }

            foreach (string disableSlot in wear.disableIfUsing)
            {
                var slot = currentAnimator.skeleton.FindSlot(disableSlot);
                // A slot missing on the current skeleton, or given back already by another wear,
                // has nothing to put back.
                if (slot == null || !disabledSlots.ContainsKey(slot.ToString()))
                    continue;
                slot.attachment = disabledSlots[slot.ToString()];
                disabledSlots.Remove(slot.ToString());
            }
        }

        if (oldState != WearState.Used && newState == WearState.Used)
        {
            SetWear(wear);
        }
        
        // Same ear rule as FixEars: any used wear with disableEars empties both ears, otherwise
        // each ear gets its skin's first attachment.
        WearBehaviour earsHidingWear = WearController.Instance.GetUsedWears()
            .FirstOrDefault(behaviour => behaviour.disableEars);
        if (earsHidingWear == null)
        {
            Slot rEar = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            Slot lEar = currentAnimator.skeleton.FindSlot("Thor_png/lEar");
            List<Attachment> rEarAttachments = new List<Attachment>();
            List<Attachment> lEarAttachments = new List<Attachment>();

            if (rEar != null && lEar != null)
            {
                if (currentAnimator == baseAnimations)
                {
                    baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    baseSkin.FindAttachmentsForSlot(baseAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == fearAnimations)
                {
                    fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    fearSkin.FindAttachmentsForSlot(fearAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == sleepAnimations)
                {
                    sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    sleepSkin.FindAttachmentsForSlot(sleepAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }
                else if (currentAnimator == eatAnimations)
                {
                    eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(rEar.ToString()),
                        rEarAttachments);
                    eatSkin.FindAttachmentsForSlot(eatAnimations.skeleton.FindSlotIndex(lEar.ToString()),
                        lEarAttachments);
                }

                rEar.attachment = rEarAttachments.FirstOrDefault();
                lEar.attachment = lEarAttachments.FirstOrDefault();
            }
        }
        else
        {
            Slot rEar = currentAnimator.skeleton.FindSlot("Thor_png/rEar");
            Slot lEar = currentAnimator.skeleton.FindSlot("Thor_png/lEar");

            if (rEar != null)
                rEar.attachment = null;
            if (lEar != null)
                lEar.attachment = null;
        }
    }

    /// <summary>
    /// An overridden slot name takes precedence over the one from the wear's slot definition.
    /// </summary>
    private string GetSlot(WearBehaviour wear)
    {
        if (wear.overrideSlot)
        {
            return wear.overridedSlot;
        }

        return wear.slot.slot;
    }

    /// <summary>
    /// Adds the wear to activeWears once, sets the main attachment, then sets the back attachment
    /// or clears a back slot the wear has no sprite for. Last it empties the disableIfUsing slots.
    /// </summary>
    private void SetWear(WearBehaviour wear)
    {
        if (!activeWears.Contains(wear))
            activeWears.Add(wear);

        SetAttach(GetSlot(wear), wear.attach);

        if (wear.haveBackSprite)
        {
            SetAttach(wear.slot.backSlot, wear.backAttach);
        }
        else if (!string.IsNullOrEmpty(wear.slot.backSlot))
        {
            SetAttach(wear.slot.backSlot, null);
        }

        foreach (string disableSlot in wear.disableIfUsing)
        {
            Slot slot = currentAnimator.skeleton.FindSlot(disableSlot);
            if (slot == null)
                continue;

            // Only the first record for a slot is kept, so a second wear hiding the same slot
            // cannot overwrite the saved attachment with null.
            if (disabledSlots.ContainsKey(slot.ToString()))
                continue;

            disabledSlots.Add(slot.ToString(), slot.attachment);
            slot.attachment = null;
        }
    }

    /// <summary>
    /// Reapplies only the main attachment; back slots and hidden slots are left as they are.
    /// </summary>
    private void ReSetWear(WearBehaviour wear)
    {
        SetAttach(GetSlot(wear), wear.attach);
    }

    public void ResetWears()
    {
        activeWears.ForEach(ReSetWear);
    }

    /// <summary>
    /// For enableOnDeath wear, empties the normal slot and shows the same attachment in
    /// deathAttachSlot.
    /// </summary>
    public void CheckDeathCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.enableOnDeath))
        {
            SetAttach(GetSlot(wearBehaviour), null);
            SetAttach(wearBehaviour.deathAttachSlot, wearBehaviour.attach);
        }
    }
    
    public void CheckJetCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.enableOnJetpack))
        {
            SetAttach(GetSlot(wearBehaviour), null);
            SetAttach(wearBehaviour.jetAttachSlot, wearBehaviour.attach);
        }
    }
    
    /// <summary>
    /// Reverses CheckJetCrutch: the attachment goes back to the normal slot and the jet slot is
    /// emptied.
    /// </summary>
    public void CheckJetOutCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.enableOnJetpack))
        {
            SetAttach(GetSlot(wearBehaviour), wearBehaviour.attach);
            SetAttach(wearBehaviour.jetAttachSlot, null);
        }
    }

    /// <summary>
    /// For enableOnRevive wear, empties the normal slot and the death slot (the latter only when
    /// enableOnDeath is set) and shows the attachment in reviveSlot.
    /// </summary>
    public void CheckReviveCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.enableOnRevive))
        {
            SetAttach(GetSlot(wearBehaviour), null);
            if (wearBehaviour.enableOnDeath)
            {
                SetAttach(wearBehaviour.deathAttachSlot, null);
            }
            SetAttach(wearBehaviour.reviveSlot, wearBehaviour.attach);
        }
    }

    private void CheckDigCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.disableOnDig))
        {
            SetAttach(GetSlot(wearBehaviour), null);
            if (wearBehaviour.haveBackSprite)
            {
                SetAttach(wearBehaviour.slot.backSlot, null);
            }
        }

        // The ears are hidden as well; CheckStopDigCrutch does not restore them, and the FixEars
        // call in ShowAnimation does after a dig.
        SetAttach("Thor_png/lEar", null);
        SetAttach("Thor_png/rEar", null);
    }

    private void CheckStopDigCrutch()
    {
        foreach (WearBehaviour wearBehaviour in activeWears.Where(behaviour => behaviour.disableOnDig))
        {
            SetAttach(GetSlot(wearBehaviour), wearBehaviour.attach);
            if (wearBehaviour.haveBackSprite)
            {
                SetAttach(wearBehaviour.slot.backSlot, wearBehaviour.backAttach);
            }
        }
    }

    /// <summary>
    /// Reinitializing keeps a built state and its handlers, so they are added once (removed first).
    /// </summary>
    public void ReinitCurrentAnimator()
    {
        if (currentAnimator != null)
        {
            currentAnimator.Initialize(false);
        }
        
        currentAnimator.state.Complete -= OnComplete;
        currentAnimator.state.Complete += OnComplete;
        currentAnimator.state.End -= StateOnEnd;
        currentAnimator.state.End += StateOnEnd;
    }
    
    public WearSlot crutchSlot;


    /// <summary>
    /// Set while Death is the current request, so the next ShowAnimation call knows to apply the
    /// revive placement.
    /// </summary>
    private bool preAnimWasDeath;
    /// <summary>
    /// True from the first Dig or DigDown until a different animation is shown.
    /// </summary>
    private bool preAnimWasDig;
    
    /// <summary>
    /// Played for JetPack only, the right one when facing is flipped and the left one otherwise;
    /// Flip and SetFlip swap them.
    /// </summary>
    public BalloonController jetPackJoyRideRight;
    public BalloonController jetPackJoyRideLeft;
}
