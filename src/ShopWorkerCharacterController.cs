using UnityEngine;

/// <summary>
/// The shop worker at home who buys the dog's finds; he says something when a sale starts.
/// </summary>
public class ShopWorkerCharacterController : MonoBehaviour
{
    public static ShopWorkerCharacterController instance;

    public AudioSource source;
    public AudioClip[] sounds;

    void Awake()
    {
        instance = this;
    }

    public void PlayRandomSound()
    {
        source.clip = sounds[Random.Range(0, sounds.Length)];
        source.Play();
    }
}
