// Stand-in for spine-unity's SkeletonAnimation (the runtime is not here): the component that holds a
// skeleton and its AnimationState and advances the state with the engine's frames; nothing is drawn.
using UnityEngine;

namespace Spine.Unity
{
    /// <summary>
    /// Awake builds the skeleton and the state (Initialize(false)); a copy made by Instantiate builds
    /// its own. Each frame's Update advances the state by Time.deltaTime * timeScale. Without a
    /// skeletonDataAsset the skeleton gets an empty one of its own (every animation nominal).
    /// </summary>
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName = "default";
        public bool loop;
        public float timeScale = 1f;
        [SerializeField] string _animationName;

        public Skeleton skeleton;
        public Spine.AnimationState state;

        public Skeleton Skeleton
        {
            get
            {
                Initialize(false);
                return skeleton;
            }
        }

        bool valid { get { return skeleton != null && skeleton.owner == this; } }

        /// <summary>
        /// Read: the name of the animation playing on track 0 (before Initialize, the one set).
        /// Set to a new name: plays it on track 0 with loop (null or empty clears the track); setting
        /// the name last set again does nothing.
        /// </summary>
        public string AnimationName
        {
            get
            {
                if (!valid) return _animationName;
                TrackEntry entry = state.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (_animationName == value) return;
                _animationName = value;
                if (!valid) return;
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        void Awake()
        {
            Initialize(false);
        }

        /// <summary>Builds a new skeleton (setup pose, initial skin) and a new AnimationState (so the old
        /// state's handlers are gone), then plays AnimationName on track 0 if set; with overwrite false,
        /// only if not built yet.</summary>
        public void Initialize(bool overwrite)
        {
            if (valid && !overwrite) return;
            if (skeletonDataAsset == null) skeletonDataAsset = new SkeletonDataAsset { name = name };
            SkeletonData data = skeletonDataAsset.GetSkeletonData(false);
            skeleton = new Skeleton(data) { owner = this };
            if (!string.IsNullOrEmpty(initialSkinName) && initialSkinName != "default") skeleton.SetSkin(initialSkinName);
            state = new Spine.AnimationState(data);
            if (!string.IsNullOrEmpty(_animationName))
            {
                state.SetAnimation(0, _animationName, loop);
                Update(0);
            }
        }

        public void Update()
        {
            Update(Time.deltaTime);
        }

        public void Update(float deltaTime)
        {
            if (!valid) return;
            state.Update(deltaTime * timeScale);
        }
    }
}
