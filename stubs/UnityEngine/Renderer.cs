// Stand-in for the Unity engine's Renderer (the engine is not here): it draws nothing and holds what is
// set on it (enabled, sorting layer and order, material); it counts as visible while enabled on an
// active object whose position is inside Camera.main's view.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Sorting layers by id, as the project settings list them (each name gets an id when first used).
        static readonly List<string> sortingLayers = new List<string> { "Default" };

        bool rendererEnabled = true;
        string layerName = "Default";
        Material sharedMat;
        bool ownMaterial;   // sharedMat is this renderer's own instance

        public bool enabled
        {
            get { return rendererEnabled; }
            set { rendererEnabled = value; }
        }

        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                return rendererEnabled && go.Alive && cam != null && cam.InView(transform.position);
            }
        }

        public string sortingLayerName
        {
            get { return layerName; }
            set { layerName = value; }
        }

        public int sortingLayerID
        {
            get
            {
                if (!sortingLayers.Contains(layerName)) sortingLayers.Add(layerName);
                return sortingLayers.IndexOf(layerName);
            }
            set { layerName = value >= 0 && value < sortingLayers.Count ? sortingLayers[value] : "Default"; }
        }

        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return sharedMat; }
            set
            {
                sharedMat = value;
                ownMaterial = false;
            }
        }

        /// <summary>This renderer's own material: the shared one is copied on first use, as Unity does.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMat != null)
                {
                    sharedMat = new Material(sharedMat) { name = sharedMat.name + " (Instance)" };
                    ownMaterial = true;
                }
                return sharedMat;
            }
            set
            {
                sharedMat = value;
                ownMaterial = true;
            }
        }
    }
}
