using UnityEngine;

/// <summary>
/// Base of the popup windows: Show registers the window with InterfaceController as opened, lets the
/// window show itself (ContinueShow) and plays its open sound; OnHide, run by the window once it is
/// hidden, unregisters it. Going to the background closes the window at once (OnForceClose).
/// </summary>
public abstract class AbstractWindow<T> : Singleton<T>
{
    public AudioTypes openSound;

    public virtual void Show()
    {
        InterfaceController.instance.RegisterOpenedValue(gameObject, true);
        ContinueShow();
        if (openSound != AudioTypes.NONE)
        {
            SoundsController.instance.PlaySoundUI(openSound);
        }
        UIEvents.OnWindowShow.Call(gameObject);
    }

    /// <summary>
    /// Starts closing; the window calls OnHide when its closing has ended.
    /// </summary>
    public virtual void Hide()
    {
        UIEvents.OnWindowHide.Call(gameObject);
    }

    protected abstract void ContinueShow();

    public virtual void OnHide()
    {
        InterfaceController.instance.RegisterOpenedValue(gameObject, false);
    }

    /// <summary>
    /// Closes without the closing animation.
    /// </summary>
    protected virtual void OnForceClose()
    {
        gameObject.SetActive(false);
        OnHide();
    }

    public virtual void OnEnable()
    {
    }

    public virtual void OnDisable()
    {
    }

    public virtual void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            OnForceClose();
        }
    }

    /// <summary>
    /// Whether the window sits on InterfaceController's popup canvas.
    /// </summary>
    public virtual bool IsPopupCanvasPopup()
    {
        return true;
    }
}
