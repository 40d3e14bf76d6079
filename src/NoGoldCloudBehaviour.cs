using UnityEngine;

/// <summary>
/// The "no gold" thought cloud over the kennel, shown when the dog can't pay for food; it is shown
/// while its object is active.
/// </summary>
public class NoGoldCloudBehaviour : MonoBehaviour
{
    public Animator anim;
    public float showTime = 3f;

    /// <summary>
    /// With autoHide the cloud hides itself after showTime seconds.
    /// </summary>
    public void Show(bool autoHide)
    {
        gameObject.SetActive(true);
        anim.Play("CloudAnim");
        if (autoHide)
        {
            Invoke("Hide", showTime);
        }
    }

    public void Hide()
    {
        CancelInvoke("Hide");
        gameObject.SetActive(false);
    }
}
