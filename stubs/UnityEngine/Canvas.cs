// Stand-in for the Unity engine's Canvas, CanvasGroup and RectOffset (the engine is not here): they hold
// their values (sorting, scale factor, group alpha and flags, padding); Selectable and the EventSystem
// host read the group flags; no layout is computed and nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }

        /// <summary>1: the stand-in's UI is not scaled.</summary>
        public float scaleFactor { get; } = 1f;

        /// <summary>Brings the canvases' layout up to date; layout is not computed in the stand-in.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;

        /// <summary>False makes the Selectables below it not interactable.</summary>
        public bool interactable { get; set; } = true;

        /// <summary>False hides the objects below it from the pointer.</summary>
        public bool blocksRaycasts { get; set; } = true;
    }

    public class RectOffset
    {
        public int left { get; set; }
        public int right { get; set; }
    }
}
