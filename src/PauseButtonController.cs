using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HUD pause button's icon: the pause sign while playing, the play sign while the pause screen is
/// up. change marks that the pause state changed and the icon must follow.
/// </summary>
public class PauseButtonController : MonoBehaviour
{
    public static bool change;

    public Image icon;
    public Sprite pauseSprite;
    public Sprite playSprite;

    void Update()
    {
        OnIconChangeForce();
    }

    public void OnIconChangeForce()
    {
        if (!change)
        {
            return;
        }
        change = false;
        icon.sprite = PausePanel.Instance.pauseGO.activeSelf ? playSprite : pauseSprite;
    }
}
