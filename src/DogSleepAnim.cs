/*
 * Plays a sprite sequence at 20 frames per second from a coroutine, after an optional delay. It
 * loops, or deactivates the object after the last frame when disableAfterFirstPlay is set.
 */
using UnityEngine;
using System.Collections;

public class DogSleepAnim : MonoBehaviour {

    public Sprite[] sprites;
    public SpriteRenderer spriteRenderer;
    

    private int currIndex = 0;

    public float delay;
    public bool disableAfterFirstPlay;
    

    void OnEnable()
    {
        // Each enable restarts from frame 0. The loop ends once the component is no longer active
        // and enabled.
        currIndex = 0;
        StartCoroutine(Coloutine());
    }
    void OnDisable()
    {

    }
    private IEnumerator Coloutine()
    {
        if(delay != 0)
            yield return new WaitForSeconds(delay);
        while (isActiveAndEnabled)
        {
            spriteRenderer.sprite = sprites[currIndex];
            currIndex++;
            if (currIndex >= sprites.Length)
            {
                currIndex = 0;
                if (disableAfterFirstPlay)
                {
                    gameObject.SetActive(false);
                    yield break;
                }
            }
            yield return new WaitForSeconds(1f/20f);
        }
    }

}
