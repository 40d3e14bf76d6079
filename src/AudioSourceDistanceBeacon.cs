/*
 * Drives an AudioSource's volume from the player's distance, shaped by an AnimationCurve and
 * checked each physics step. OnEnable caches this transform and falls back to the PlayerController
 * singleton's transform when no dog transform is assigned. FixedUpdate depends on both. Past
 * maxDistance + 3 the source is disabled. Inside that band it is only re-enabled, not restarted,
 * and between maxDistance and the band it is silent. StartPlay assigns or replays a clip and
 * applies the volume immediately.
 */
using UnityEngine;

public class AudioSourceDistanceBeacon : MonoBehaviour {


    private Transform cachedTransform;

    public Transform dogTransform;
    float maxDistanceEnabled;
    public float maxDistance;

    public float maxValue = 1;

    public AudioSource source;


    public AnimationCurve curve;

    void Start() {
        // Sets the silent band that starts at maxDistance and ends 3 units beyond it, where the
        // source stays enabled but muted.
        maxDistanceEnabled = maxDistance + 3;
        source.volume = 0;
        source.Stop();
        source.PlayDelayed(1);

        if (source.clip == null) {
            source.enabled = false;
            return;
        }
    }

    void OnEnable() {
        cachedTransform = transform;

        if (dogTransform == null) {
            // Falls back to the player only when no transform was assigned in the inspector.
            dogTransform = Singleton<PlayerController>.Instance.transform;
        }
    }

    void FixedUpdate() {

        float dist = Vector3.Distance(dogTransform.position, cachedTransform.position);

        if (dist > maxDistanceEnabled) {

            if (source.enabled) source.enabled = false;
            return;
        }
        else {
            if (dist < maxDistanceEnabled)
                if (!source.enabled) source.enabled = true;
        }

        if (dist > maxDistance) {
            source.volume = 0;
            return;
        }

        // Maps distance to 0..1 with 1 at the source and 0 at maxDistance, e.g. maxDistance 10,
        // dist 4 gives 0.6, then volume = curve(0.6) * maxValue.
        float input = 1 - dist / maxDistance;
        source.volume = curve.Evaluate(input) * maxValue;
    }

    public void StartPlay(AudioClip clip) {
        source.enabled = true;
        source.clip = clip;
        source.Play();
        // Needs OnEnable to have run first, since FixedUpdate reads the cached transforms.
        FixedUpdate();
    }

    public void StartPlay() {
        source.enabled = true;
        source.Play();
        FixedUpdate();
    }
}
