// Stand-in for the Unity engine's Component (the engine is not here): a part of a GameObject, with
// the lifecycle state the host keeps and the hooks through which the other stand-in parts learn of
// their components' life.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        // Lifecycle state (core-internal; Instantiate does not copy it).
        internal GameObject go;
        internal bool held;     // created during LoadScene or Instantiate, not yet woken
        internal bool awake;    // Awake has run
        internal bool live;     // OnEnable has run and OnDisable not since
        internal bool started;  // Start has run
        internal bool seen;     // inside Camera.main's view at the last check
        internal EngineHost.FrameCalls calls;  // a MonoBehaviour's per-frame messages

        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go.transform; } }

        public override string name
        {
            get { return go.name; }
            set { go.name = value; }
        }

        public T GetComponent<T>()
        {
            return go.GetComponent<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return go.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return go.GetComponentInParent<T>();
        }

        /// <summary>Whether the component itself is switched on (Behaviour.enabled); plain components always are.</summary>
        internal virtual bool SelfEnabled { get { return true; } }

        // Hooks for the other stand-in parts (physics, animation, rendering, UI), called by EngineHost:
        // EngineCreated when the component is attached to its object (fields not yet set, nothing woken);
        // EngineEnabled when it comes alive (awake, object active in the scene, Behaviour enabled),
        // before OnEnable; EngineDisabled when it stops being alive, before OnDisable; EngineDestroyed
        // when it is destroyed, after OnDestroy. Prefabs' components are created but never enabled.
        internal virtual void EngineCreated() { }
        internal virtual void EngineEnabled() { }
        internal virtual void EngineDisabled() { }
        internal virtual void EngineDestroyed() { }
    }
}
