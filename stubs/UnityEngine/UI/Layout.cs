// Stand-in for the Unity engine's UI layout components and CanvasScaler (the engine is not here): the
// layout groups, elements, fitters and scaler hold their settings; no layout is computed and the UI
// is not scaled.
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
        /// <summary>0 matches the screen's width to the reference, 1 its height, between them a blend.</summary>
        public float matchWidthOrHeight { get; set; }
    }
}
