using System.Collections;
using UnityEngine;

/// <summary>
/// The pause screen: ShowPause stops game time and shows pauseGO with its touch area, touchGO; Close
/// hides pauseGO and brings time back (the touch area hides itself when the finger is lifted),
/// raising the speed over half a second while SpeedRaiseUp allows it (a frame tutorial that freezes
/// time turns it off).
/// </summary>
public class PausePanel : Singleton<PausePanel>
{
    public GameObject pauseGO;
    public GameObject touchGO;
    public static bool SpeedRaiseUp = true;

    public PausePanel()
    {
        Instance = this;
    }

    public void ShowPause(bool withSound)
    {
        pauseGO.SetActive(true);
        touchGO.SetActive(true);
        Time.timeScale = 0;
        InterfaceController.instance.OnPause(true);
        PauseButtonController.change = true;
        if (withSound)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.POPUP_APPEAR);
        }
    }

    /// <summary>
    /// Does nothing while the pause is not shown, so repeated calls are harmless.
    /// </summary>
    public void Close(bool raiseSpeed)
    {
        if (!pauseGO.activeSelf)
        {
            return;
        }
        pauseGO.SetActive(false);
        InterfaceController.instance.OnPause(false);
        PauseButtonController.change = true;
        if (raiseSpeed)
        {
            StartCoroutine(RaiseSpeed());
        }
        else
        {
            Time.timeScale = 1;
        }
    }

    IEnumerator RaiseSpeed()
    {
        while (SpeedRaiseUp && Time.timeScale < 1 && !pauseGO.activeSelf)
        {
            yield return null;
            Time.timeScale = Mathf.Min(1f, Time.timeScale + Time.unscaledDeltaTime * 2f);
        }
    }
}
