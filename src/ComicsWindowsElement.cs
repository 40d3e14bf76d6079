/*
 * Menu entry for a comic: clicking opens comic comicsIndex, and SetEnableState toggles its objects
 * once, since the flag makes repeat calls return early.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComicsWindowsElement : MonoBehaviour
{

    public int comicsIndex;
    public GameObject[] enableOnEnable;
    public GameObject[] disableOnEnable;
    private bool enabled;

    public void ClickButton()
    {
        ComicsController.instance.ShowComics(comicsIndex); 
    }

    public void SetEnableState()
    {
        if (enabled) return;
        enabled = true;
        foreach (var param in enableOnEnable)
            param.SetActive(true);
        foreach (var param in disableOnEnable)
            param.SetActive(false);
    }
}
