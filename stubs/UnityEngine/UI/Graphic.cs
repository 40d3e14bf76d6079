// Stand-in for the Unity engine's UI Graphic and MaskableGraphic (the engine is not here): the base of
// UI images and texts, holding a colour; one with raycastTarget is what the pointer can hit (see
// EventSystemHost). Nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        static Material defaultGraphicMaterial;

        public Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        /// <summary>The UI's shared default material, drawn in the transparent queue (3000).</summary>
        public virtual Material defaultMaterial
        {
            get
            {
                if (defaultGraphicMaterial == null)
                    defaultGraphicMaterial = new Material((Shader)null) { name = "Default UI Material", renderQueue = 3000 };
                return defaultGraphicMaterial;
            }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
