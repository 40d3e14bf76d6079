/*
 * Plays an audio source whose volume falls linearly with distance to the dog, and skips the first
 * delay seconds of the clip.
 */
using UnityEngine;

public class PersonalCrutchableTractorAudioSource : MonoBehaviour
{
    private Transform cachedTransform;
    public Transform dogTransform;
    public float maxDistance;
    public AudioSource source;
    public float delay;
    public float maxVolume = 1f;

    private void Start()
    {
        source.Stop();
        source.PlayDelayed(1f);
        // Overrides the inspector delay; playback begins 1 s after Start.
        delay = 0.121f;
    }

    private void OnEnable()
    {
        cachedTransform = transform;
        if (dogTransform == null)
        {
            // Falls back to the player's transform when no dog is assigned.
            dogTransform = PlayerController.Instance.transform;
        }
    }

    private void Update()
    {
        if (!source.isPlaying)
        {
            return;
        }

        if (source.time < delay)
        {
            source.time = delay;
        }

        float distance = Vector3.Distance(dogTransform.position, cachedTransform.position);
        if (distance > maxDistance)
        {
            source.volume = 0f;
            return;
        }

        // Example: maxDistance 10, distance 4 and maxVolume 1 give a volume of 0.6.
        source.volume = (1f - distance / maxDistance) * maxVolume;
    }

    public void StartPlay(AudioClip clip)
    {
        source.clip = clip;
        source.enabled = true;
        source.Play();
        // Runs Update at once so the volume matches the distance before the next frame.
        Update();
    }

    public void StartPlay()
    {
        source.enabled = true;
        source.Play();
        Update();
    }
}
