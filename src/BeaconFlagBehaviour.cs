using UnityEngine;

/// <summary>
/// An on-screen arrow that follows a world object (Parent): it sits over the object while the
/// object is on screen and stays at the screen edge toward it while it is off screen.
/// </summary>
public class BeaconFlagBehaviour : MonoBehaviour
{
    public float border = 0.05f;

    public GameObject Parent { get; set; }

    void LateUpdate()
    {
        if (Parent == null)
        {
            return;
        }
        Vector3 v = Camera.main.WorldToViewportPoint(Parent.transform.position);
        v.x = Mathf.Clamp(v.x, border, 1 - border);
        v.y = Mathf.Clamp(v.y, border, 1 - border);
        RectTransform canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        transform.localPosition = new Vector3(canvas.rect.width * v.x - canvas.rect.width / 2, canvas.rect.height * v.y - canvas.rect.height / 2, 0);
    }
}
