// Stand-in for the Unity engine's Camera (the engine is not here): an orthographic camera looking down
// the z axis at its position, its view orthographicSize high and as wide as the Screen's aspect; it
// renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> enabledCameras = new List<Camera>();

        /// <summary>Half the view's height in world units.</summary>
        public float orthographicSize = 5f;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>The first enabled camera tagged "MainCamera", else the first enabled camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in enabledCameras)
                    if (c.gameObject.tag == "MainCamera") return c;
                return enabledCameras.Count > 0 ? enabledCameras[0] : null;
            }
        }

        internal override void EngineEnabled()
        {
            enabledCameras.Add(this);
        }

        internal override void EngineDisabled()
        {
            enabledCameras.Remove(this);
        }

        internal static void Reset()
        {
            enabledCameras.Clear();
        }

        /// <summary>Pixels (from the bottom left) to world; z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorld(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
        }

        /// <summary>World to the view's 0..1 square (from the bottom left); z is the distance in front.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float h = 2f * orthographicSize, w = h * aspect;
            return new Vector3((position.x - c.x) / w + 0.5f, (position.y - c.y) / h + 0.5f, position.z - c.z);
        }

        Vector3 ViewportToWorld(Vector3 v)
        {
            Vector3 c = transform.position;
            float h = 2f * orthographicSize, w = h * aspect;
            return new Vector3(c.x + (v.x - 0.5f) * w, c.y + (v.y - 0.5f) * h, c.z + v.z);
        }

        /// <summary>Whether a world point is inside the view.</summary>
        internal bool InView(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1;
        }
    }
}
