/*
 * Fills one tutorial page with a title, body text and a sprite, and lowers the font size for long
 * texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameTutorialWindowElement : MonoBehaviour
{
    public Image image;
    public Text name;
    public Text text;

    public void Init(string name, string text, Sprite sprite)
    {
        // The two checks run in order, so the larger one wins. A 150-character text gets size 120,
        // a 250-character text ends at 96, and a text of 140 characters or fewer keeps the
        // prefab's settings.
        if (text.Length > 140)
        {
            this.text.resizeTextForBestFit = false;
            this.text.fontSize = 120;
            this.text.verticalOverflow = VerticalWrapMode.Overflow;
        }

        if (text.Length > 200)
        {
            this.text.resizeTextForBestFit = false;
            this.text.fontSize = 96;
            this.text.verticalOverflow = VerticalWrapMode.Overflow;
        }
        
        this.text.text = text;
        this.name.text = name;
        this.image.sprite = sprite;
        // Sizes the image to the sprite's own pixel dimensions.
        image.SetNativeSize();
    }
}
