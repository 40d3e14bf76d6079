// Stand-in for the Unity engine's UI Image (the engine is not here): holds its sprite and fill amount;
// SetNativeSize sizes its RectTransform to the sprite's pixels. Nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        float fill = 1f;

        public Sprite sprite { get; set; }

        /// <summary>How much of a filled image shows, 0..1.</summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }

        /// <summary>Makes the RectTransform the size of the sprite in canvas units (the sprite's
        /// pixels at the canvas's 100 pixels per unit).</summary>
        public void SetNativeSize()
        {
            if (sprite == null || rectTransform == null) return;
            float scale = 100f / sprite.pixelsPerUnit;
            rectTransform.anchorMax = rectTransform.anchorMin;
            rectTransform.sizeDelta = new Vector2(sprite.rect.width * scale, sprite.rect.height * scale);
        }
    }
}
