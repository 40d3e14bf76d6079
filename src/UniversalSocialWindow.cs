using UnityEngine;

/// <summary>
/// The social prompt that SocialWindowsController schedules: either the rate-the-game panel or the
/// share-on-Facebook panel. Its buttons call DonatPopup's RateUs / Share and the controller's
/// WindowCancel.
/// </summary>
public class UniversalSocialWindow : MonoBehaviour
{
    public GameObject rateContent;
    public GameObject fbContent;

    public void ShowAsRateWindow()
    {
        Show(true);
    }

    public void ShowAsFBWindow()
    {
        Show(false);
    }

    void Show(bool rate)
    {
        rateContent.SetActive(rate);
        fbContent.SetActive(!rate);
        gameObject.SetActive(true);
    }
}
