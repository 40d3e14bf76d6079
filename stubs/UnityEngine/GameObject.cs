// Stand-in for the Unity engine's GameObject (the engine is not here): a named object with a
// Transform and components, active flags, a layer and a tag; AddComponent wakes the new component
// at once on an active object (EngineHost runs the lifecycle).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        /// <summary>A prefab (EngineHost.MarkPrefab): kept out of the scene, never woken.</summary>
        internal bool prefab;

        bool active = true;

        public Transform transform { get; private set; }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }

        /// <summary>"Untagged" unless set; Camera.main looks for "MainCamera".</summary>
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name, params Type[] components)
            : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform())
        {
            foreach (Type type in components)
                if (!typeof(Transform).IsAssignableFrom(type))
                    AddComponent(type);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            EngineHost.objects.Add(this);
            Attach(transform);
        }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy
        {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// <summary>Active in the scene: what the lifecycle runs on.</summary>
        internal bool Alive
        {
            get { return activeInHierarchy && !transform.Root.gameObject.prefab; }
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            EngineHost.RefreshTree(this);
        }

        internal void Attach(Component component)
        {
            component.go = this;
            components.Add(component);
            if (component is Transform) transform = (Transform)component;
            EngineHost.Added(component);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds first any component that the type's RequireComponent asks for and is missing.</summary>
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            Component component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            return component;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T) return (T)(object)c;
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        /// <summary>This object and its children, depth first; inactive ones only when asked.</summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Collect(transform, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components)
                if (c is T) found.Add((T)(object)c);
            foreach (Transform child in t.children)
                Collect(child, includeInactive, found);
        }

        /// <summary>The first T on this active object or an active parent, nearest first.</summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy) continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        /// <summary>Calls the named method (private ones too) on every MonoBehaviour of this active object.</summary>
        public void SendMessage(string methodName)
        {
            EngineHost.SendMessage(this, methodName, null, false, SendMessageOptions.RequireReceiver);
        }
    }
}
