/*
 * Fades a playing AudioSource linearly with its distance from the dog's transform, down to silence
 * at maxDistance. If no dog transform is assigned, it falls back to the PlayerController
 * singleton. StartPlay begins either a given clip or a random clip from randomClips.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RandomAudioSourceDistance : MonoBehaviour 
{
    private Transform cachedTransform;
    public Transform dogTransform;

    public float maxDistance;

    public AudioSource source;

    public AudioClip[] randomClips;

    public bool isTreeSource;

    public bool autoWork = true;

    private void OnEnable()
    {
        cachedTransform = transform;

        if (!dogTransform)
            dogTransform = Singleton<PlayerController>.Instance.transform;
    }

    void Update()
    {
        if (source.isPlaying == false)
            return;

        // Volume is updated only while the source is playing; a stopped source keeps its last
        // volume.
        float distance = Vector3.Distance(dogTransform.position, cachedTransform.position);

        if (distance > maxDistance)
        {
            source.volume = 0;
            return;
        }
        else
        {
            // Linear falloff: with maxDistance 10, a distance of 3 gives volume 0.7, and exactly
            // 10 gives 0.
            source.volume = 1 - distance / maxDistance;
        }

        if (isTreeSource)
            return;

        if (source.isPlaying == false)
        {
            source.clip = randomClips[Random.Range(0, randomClips.Length)];
            source.Play();
        }

        if (!autoWork)
            return;
    }

    public void StartPlay(AudioClip clip)
    {
        source.clip = clip;
        source.Play();
        // Calling Update right away sets the distance volume before the first audible frame.
        Update();
    }

    public void StartPlay()
    {
        // randomClips must not be empty; Random.Range with int bounds excludes the upper bound, so
        // any index is valid.
        source.clip = randomClips[Random.Range(0, randomClips.Length)];
        source.Play();

        if (!isTreeSource)
            Update();
    }
}
