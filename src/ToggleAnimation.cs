using UnityEngine;

/// <summary>
/// A HUD sticker that opens and closes on a tap, playing "Open" or "Close" on its Animation. Only one
/// sticker is open at a time: opening one closes currentOpenAnimation.
/// </summary>
public class ToggleAnimation : MonoBehaviour
{
    public static ToggleAnimation currentOpenAnimation;

    public Animation toggleAnimation;
    public bool visible;

    /// <summary>
    /// A tap of the player's finger also counts as activity for the auto sleep.
    /// </summary>
    public virtual void Toggle(bool clickFromFinger)
    {
        if (clickFromFinger)
        {
            VegetableAutoSleepController.instance.RegisterAction(false);
        }
        visible = !visible;
        toggleAnimation.Play(visible ? "Open" : "Close");
        if (visible)
        {
            if (currentOpenAnimation != null && currentOpenAnimation != this && currentOpenAnimation.visible)
            {
                currentOpenAnimation.Toggle(false);
            }
            currentOpenAnimation = this;
        }
    }

    public void ForceClose()
    {
        if (visible)
        {
            Toggle(false);
        }
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// A hidden sticker is no longer the open one.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (currentOpenAnimation == this)
        {
            currentOpenAnimation = null;
        }
    }
}
