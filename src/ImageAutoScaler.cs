using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fits the Image's sprite into the image's size as the scene set it, keeping the sprite's aspect.
/// </summary>
public class ImageAutoScaler : MonoBehaviour
{
    Vector2 box;

    void Awake()
    {
        box = GetComponent<RectTransform>().sizeDelta;
    }

    public void Scale()
    {
        Rect rect = GetComponent<Image>().sprite.rect;
        float factor = Mathf.Min(box.x / rect.width, box.y / rect.height);
        GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width * factor, rect.height * factor);
    }
}
