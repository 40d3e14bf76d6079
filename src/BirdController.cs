/*
 * Drives one spawned bird: plays its path clip on a legacy Animation, mirrors it horizontally and
 * plays its own Animator state. It can move itself up the sprite sorting order or destroy itself.
 */
using UnityEngine;

public class BirdController : MonoBehaviour {

    public Animation animation;
    public Animator BirdAnimator;

    public SpriteRenderer spriteRenderer;
    public bool imageAnim = false;

    void OnFinish()
    {
    }

    public void SetAnim(bool flip, string name, string birdAnim)
    {
        animation.Play(name);
        
        Vector3 scale = transform.localScale;
        // Keeps the current x size and sets only its sign: flip true faces positive, false
        // mirrors, e.g. x 1.5 with flip false becomes -1.5.
        scale.x = Mathf.Abs(scale.x) * (flip ? 1 : -1);
        transform.localScale = scale;

        BirdAnimator.Play(birdAnim);
    }

    public void SetAnim(string birdANim)
    {
        BirdAnimator.Play(birdANim);
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }

    public void EnableImageAnim()
    {
        // Raises the sprite to sorting order 1, used for birds drawn under the title.
        spriteRenderer.sortingOrder = 1;
    }
}
