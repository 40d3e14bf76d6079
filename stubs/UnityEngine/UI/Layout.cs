// Stand-in for the Unity engine's UI layout components and CanvasScaler (the engine is not here): the
// layout groups, elements and fitters hold their settings (no layout is computed); a CanvasScaler that
// scales with the screen size sets its Canvas's scaleFactor each frame from Screen and its reference
// resolution, as Unity's does.
namespace UnityEngine.UI
{
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class LayoutElement : EventSystems.UIBehaviour
    {
        public bool ignoreLayout { get; set; }
        public float minWidth { get; set; } = -1;
    }

    public class ContentSizeFitter : EventSystems.UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        public FitMode horizontalFit { get; set; }
    }

    public class AspectRatioFitter : EventSystems.UIBehaviour
    {
        public float aspectRatio { get; set; } = 1f;
    }

    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public enum ScaleMode
        {
            ConstantPixelSize,
            ScaleWithScreenSize
        }

        public ScaleMode uiScaleMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);

        /// <summary>0 matches the screen's width to the reference, 1 its height, between them a blend.</summary>
        public float matchWidthOrHeight { get; set; }

        void Update()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas == null) return;
            if (uiScaleMode == ScaleMode.ConstantPixelSize)
            {
                canvas.scaleFactor = 1f;
                return;
            }
            double logWidth = System.Math.Log(Screen.width / referenceResolution.x, 2);
            double logHeight = System.Math.Log(Screen.height / referenceResolution.y, 2);
            canvas.scaleFactor = (float)System.Math.Pow(2, logWidth + (logHeight - logWidth) * matchWidthOrHeight);
        }
    }
}
