/*
 * A short moment after each enable, checks whether the sprite is visible and calls the matching
 * visibility handler, which Unity also calls when a renderer on this object changes visibility.
 */
using UnityEngine;

public class TutorialArrow : MonoBehaviour
{
    public SpriteRenderer image;

    void OnEnable()
    {
        Invoke("CheckSideArrow",0.01f);
    }
    
    void CheckSideArrow()
    {
        if (image.isVisible)
        {
            OnBecameVisible();
        }
        else
        {
            OnBecameInvisible();
        }
    }

    public void OnBecameInvisible()
    {
    }

    public void OnBecameVisible()
    {
    }
}
