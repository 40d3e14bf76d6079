/*
 * Plays a looping sound whose volume falls off with the dog's distance and turns the AudioSource
 * off when the dog is far. Awake silences and stops the source, then starts it after a one second
 * delay unless auto play is off or it has no clip. Update reads the dog position shared through
 * DogBehaviour each frame. Beyond maxDistance + 3 the source is disabled. When the dog comes back
 * it is enabled and restarted, and from there volume scales linearly down to zero at maxDistance.
 */
using UnityEngine;

public class AudioDistanceSource : MonoBehaviour {

    public AudioSource source;
    public float maxDistance;
    float maxDistanceEnabled;

    public float maxValue = 1;

    public bool AutoPlayDisabled = false;

    void Awake() {
        // The 3-unit band past maxDistance keeps the source enabled but silent, so it is not
        // toggled on and off right at the audible edge.
        maxDistanceEnabled = maxDistance + 3;
        source.volume = 0;
        source.Stop();

        if (AutoPlayDisabled) return;

        if (source.clip == null) {
            source.enabled = false;
            return;
        }

        source.PlayDelayed(1);
    }

    void Update() {

        // A source that was disabled stops playing; it is still followed here, so that it is
        // enabled and played again when the dog comes back.
        if (!source.isPlaying && source.enabled) return;

        float dist = Vector3.Distance(DogBehaviour.DOG_POS_IN_CURRENT_FRAME, transform.position);

        if (dist > maxDistanceEnabled) {

            if (source.enabled) source.enabled = false;
            return;
        }
        else {
            if (dist < maxDistanceEnabled)
                if (!source.enabled) { source.enabled = true; source.Play(); }
        }

        if (dist > maxDistance) {
            source.volume = 0;
            return;
        }

        // Linear falloff, e.g. maxValue 1, maxDistance 10, dist 4 gives 1 - 0.4 = 0.6; dist 0
        // gives maxValue.
        source.volume = maxValue - dist / maxDistance * maxValue;
    }

    public void StartPlay(AudioClip clip) {
        source.enabled = true;
        source.clip = clip;
        source.Play();
        // Runs Update at once so the volume matches the current distance before the first frame
        // plays.
        Update();
    }

    public void StartPlay() {
        source.enabled = true;
        source.Play();
        Update();
    }
}
