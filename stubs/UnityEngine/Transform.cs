// Stand-in for the Unity engine's Transform (the engine is not here): the object hierarchy and the
// local position, rotation and scale; world values are composed through the parents.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;

        /// <summary>Hook for the physics stand-in (it keeps its colliders' world shapes): raised when
        /// the place, turn, scale or parent is set; all below this transform moved with it.</summary>
        internal static event System.Action<Transform> Changed;

        void Moved()
        {
            if (Changed != null) Changed(this);
        }

        public Vector3 localPosition
        {
            get { return localPos; }
            set { localPos = value; Moved(); }
        }

        public Quaternion localRotation
        {
            get { return localRot; }
            set { localRot = value; Moved(); }
        }

        public Vector3 localScale
        {
            get { return localScl; }
            set { localScl = value; Moved(); }
        }

        public Vector3 position
        {
            get { return parentT == null ? localPos : parentT.TransformPoint(localPos); }
            set { localPos = parentT == null ? value : parentT.InverseTransformPoint(value); Moved(); }
        }

        public Quaternion rotation
        {
            get { return parentT == null ? localRot : parentT.rotation * localRot; }
            set { localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; Moved(); }
        }

        internal Vector3 LossyScale
        {
            get { return parentT == null ? localScl : Vector3.Scale(parentT.LossyScale, localScl); }
        }

        internal Transform Root
        {
            get { return parentT == null ? this : parentT.Root; }
        }

        internal Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Vector3.Scale(LossyScale, p);
        }

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 s = LossyScale;
            Vector3 v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
        }

        public Transform parent
        {
            get { return parentT; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        /// <summary>Moves this object under newParent (last child); worldPositionStays keeps its world
        /// position, rotation and scale, else its local ones are kept.</summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = LossyScale;
            if (parentT != null) parentT.children.Remove(this);
            parentT = newParent;
            if (newParent != null) newParent.children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = newParent == null ? Vector3.one : newParent.LossyScale;
                localScl = new Vector3(ps.x == 0 ? 0 : scale.x / ps.x, ps.y == 0 ? 0 : scale.y / ps.y, ps.z == 0 ? 0 : scale.z / ps.z);
            }
            Moved();
            EngineHost.RefreshTree(gameObject);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        /// <summary>foreach over a Transform visits its children, in order.</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return children.GetEnumerator();
        }

        public void SetAsLastSibling()
        {
            if (parentT == null) return;
            parentT.children.Remove(this);
            parentT.children.Add(this);
        }

        /// <summary>Turns by the Euler angles (degrees) about the object's own axes.</summary>
        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            localRot = localRot * Quaternion.Euler(xAngle, yAngle, zAngle);
            Moved();
        }
    }
}
