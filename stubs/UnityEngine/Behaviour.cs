// Stand-in for the Unity engine's Behaviour (the engine is not here): a component that can be
// switched off; switching runs OnEnable / OnDisable through EngineHost.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool on = true;

        public bool enabled
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                EngineHost.Refresh(this);
            }
        }

        /// <summary>True while enabled on an active object (after OnEnable, before OnDisable).</summary>
        public bool isActiveAndEnabled { get { return live; } }

        internal override bool SelfEnabled { get { return on; } }
    }
}
