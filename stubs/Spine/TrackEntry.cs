// Stand-in for the Spine runtime's TrackEntry (the runtime is not here): one animation set or queued
// on a track of an AnimationState, with its loop flag and the time it has played.
namespace Spine
{
    public class TrackEntry
    {
        public Animation animation;
        public int trackIndex;
        public bool loop;
        public float trackTime;
        /// <summary>Queued: the time of the entry before it at which it starts; set on an empty track:
        /// the seconds it waits before playing.</summary>
        public float delay;
        public TrackEntry next;

        public Animation Animation { get { return animation; } }
        public int TrackIndex { get { return trackIndex; } }

        /// <summary>Seconds played since the entry started (looping on past the animation's length).</summary>
        public float TrackTime
        {
            get { return trackTime; }
            set { trackTime = value; }
        }

        /// <summary>True once the animation has played to its end at least once.</summary>
        public bool IsComplete { get { return trackTime >= animation.duration; } }
    }
}
