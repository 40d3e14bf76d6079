/*
 * Plays the source once each time setSound is ticked, clearing the flag and then seeking playback
 * to delay seconds.
 */
using UnityEngine;

public class TestSoundController : MonoBehaviour
{
    public AudioSource source;
    public AudioClip sound;
    public bool setSound;
    public float delay;

    void Update () {
        if(setSound)
        {
            setSound = false;
            source.Play();
            source.time = delay;
        }
	}
}
