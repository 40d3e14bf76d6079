using System;
using UnityEngine;

/// <summary>
/// Plays the game's sounds through its own AudioSources: one-off sounds on the main, secondary,
/// third and UI sources, the dog's looping idle sounds, the run (eating) loop and the fear sounds.
/// The snapshots (sleep, comics, tutorial, slow dog) set how loud the game sources are; the UI
/// source always plays at full volume.
/// </summary>
public class SoundsController : Singleton<SoundsController>
{
    /// <summary>The dog's looping sounds; IdleClips holds one clip for each, in this order.</summary>
    public enum IdleTypes
    {
        IDLE,
        RUN,
        FALLING,
        SLEEP,
        FLYING_TO_HOLE,
        SMELL,
        FEAR,
        JET_PACK,
        DIG
    }

    /// <summary>The clips of one sound type; one of them is picked at random to play.</summary>
    [Serializable]
    public class SoundClips
    {
        public AudioTypes Type;
        public AudioClip[] Clips;
    }

    public SoundClips[] Sounds = new SoundClips[0];
    public AudioClip[] IdleClips = new AudioClip[9];
    public AudioClip IdlePeeClip;
    public AudioClip IdleOfOfClip;
    public AudioClip FearClip;
    public AudioClip DamageFearClip;

    // The game sources' volume under each snapshot, and the seconds a snapshot takes to be reached.
    public float SleepVolume = 0.3f;
    public float ComicsVolume = 0f;
    public float TutorialVolume = 0.3f;
    public float SlowVolume = 0.6f;
    public float SnapshotTime = 0.5f;

    private AudioSource soundSource, secondarySource, thirdSource, uiSource, idleSource, runSource, fearSource;
    private AudioSource[] gameSources;
    private bool sleepSnapshot, comicsSnapshot, tutorialSnapshot, slowSnapshot;
    private float volume = 1f, targetVolume = 1f, fadeSpeed;

    public SoundsController()
    {
        Instance = this;
    }

    protected override void Awake()
    {
        base.Awake();
        soundSource = gameObject.AddComponent<AudioSource>();
        secondarySource = gameObject.AddComponent<AudioSource>();
        thirdSource = gameObject.AddComponent<AudioSource>();
        uiSource = gameObject.AddComponent<AudioSource>();
        idleSource = gameObject.AddComponent<AudioSource>();
        runSource = gameObject.AddComponent<AudioSource>();
        fearSource = gameObject.AddComponent<AudioSource>();
        gameSources = new[] { soundSource, secondarySource, thirdSource, idleSource, runSource, fearSource };
    }

    // Snapshots fade on unscaled time, as comics and windows stop the game's time.
    void Update()
    {
        if (volume == targetVolume)
            return;
        float step = fadeSpeed * Time.unscaledDeltaTime;
        SetVolume(volume < targetVolume ? Mathf.Min(volume + step, targetVolume) : Mathf.Max(volume - step, targetVolume));
    }

    public void PlaySound(AudioTypes type, bool loop = false)
    {
        Play(soundSource, GetRandomSoundClip(type), loop, 0f);
    }

    public void PlaySoundSecondary(AudioTypes type)
    {
        Play(secondarySource, GetRandomSoundClip(type), false, 0f);
    }

    public void PlaySoundThird(AudioTypes type)
    {
        Play(thirdSource, GetRandomSoundClip(type), false, 0f);
    }

    /// <summary>Plays after delay seconds on the UI source, or on source when one is given.</summary>
    public void PlaySoundUI(AudioTypes type, float delay = 0f, AudioSource source = null)
    {
        Play(source ?? uiSource, GetRandomSoundClip(type), false, delay);
    }

    public void PlayRandomSound(AudioTypes[] types)
    {
        PlaySound(GetRandomSoundType(types));
    }

    public AudioTypes GetRandomSoundType(params AudioTypes[] types)
    {
        return types[UnityEngine.Random.Range(0, types.Length)];
    }

    public AudioClip GetSoundClip(AudioTypes type)
    {
        SoundClips sound = Find(type);
        return sound == null || sound.Clips.Length == 0 ? null : sound.Clips[0];
    }

    public AudioClip GetRandomSoundClip(AudioTypes type)
    {
        SoundClips sound = Find(type);
        return sound == null || sound.Clips.Length == 0 ? null : sound.Clips[UnityEngine.Random.Range(0, sound.Clips.Length)];
    }

    /// <summary>Stops the game sources playing a clip of type; NONE stops the main source.</summary>
    public void StopSound(AudioTypes type)
    {
        if (type == AudioTypes.NONE)
        {
            soundSource.Stop();
            return;
        }
        SoundClips sound = Find(type);
        if (sound == null)
            return;
        foreach (AudioSource source in gameSources)
            if (source.isPlaying && Array.IndexOf(sound.Clips, source.clip) >= 0)
                source.Stop();
    }

    /// <summary>Loops the type's sound on the run source (the dog eating).</summary>
    public void PlayRunSound(AudioTypes type)
    {
        Play(runSource, GetRandomSoundClip(type), true, 0f);
    }

    public void StopRunSound()
    {
        runSource.Stop();
    }

    /// <summary>Loops the idle sound of type; one already looping goes on without a restart.</summary>
    public void PlayIdle(IdleTypes type)
    {
        AudioClip clip = IdleClips[(int)type];
        if (idleSource.isPlaying && idleSource.loop && idleSource.clip == clip)
            return;
        Play(idleSource, clip, true, 0f);
    }

    public void StopIdle()
    {
        idleSource.Stop();
    }

    public void PlayIdlePee()
    {
        Play(idleSource, IdlePeeClip, false, 0f);
    }

    public void PlayIdleOfOf()
    {
        Play(idleSource, IdleOfOfClip, false, 0f);
    }

    public void PlayFear()
    {
        Play(fearSource, FearClip, false, 0f);
    }

    public void PlayDamageFear()
    {
        Play(fearSource, DamageFearClip, false, 0f);
    }

    public void SleepSnapshotActive(bool active)
    {
        sleepSnapshot = active;
        TransitionTo(SnapshotTime);
    }

    /// <summary>Goes to the sleep snapshot at once.</summary>
    public void SleepSoundForce()
    {
        sleepSnapshot = true;
        TransitionTo(0f);
    }

    public void EnableComicsSnapshot(bool active)
    {
        comicsSnapshot = active;
        TransitionTo(SnapshotTime);
    }

    public void SetTutorialSnapShot(bool active)
    {
        tutorialSnapshot = active;
        TransitionTo(SnapshotTime);
    }

    public void SetSlowSound(bool slow, float time)
    {
        slowSnapshot = slow;
        TransitionTo(time);
    }

    /// <summary>A closed window or pause ends the comics and tutorial snapshots: back to the game's.</summary>
    public void OnWindoworPauseClose()
    {
        comicsSnapshot = false;
        tutorialSnapshot = false;
        TransitionTo(SnapshotTime);
    }

    // The strongest snapshot active wins: comics, tutorial, sleep, slow dog, else full volume.
    void TransitionTo(float time)
    {
        targetVolume = comicsSnapshot ? ComicsVolume : tutorialSnapshot ? TutorialVolume : sleepSnapshot ? SleepVolume : slowSnapshot ? SlowVolume : 1f;
        if (time <= 0f)
            SetVolume(targetVolume);
        else
            fadeSpeed = Mathf.Abs(targetVolume - volume) / time;
    }

    void SetVolume(float value)
    {
        volume = value;
        foreach (AudioSource source in gameSources)
            source.volume = value;
    }

    SoundClips Find(AudioTypes type)
    {
        foreach (SoundClips sound in Sounds)
            if (sound.Type == type)
                return sound;
        return null;
    }

    static void Play(AudioSource source, AudioClip clip, bool loop, float delay)
    {
        if (clip == null)
            return;
        source.clip = clip;
        source.loop = loop;
        source.PlayDelayed(delay);
    }
}
