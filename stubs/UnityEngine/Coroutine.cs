// Stand-in for the Unity engine's coroutine and yield types (the engine is not here): a Coroutine
// steps its enumerator and waits on what it yields; EngineHost resumes it in the frame's phases.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    /// <summary>Resumes once this many seconds of scaled game time have passed.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Resumes after the frame's LateUpdate.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Resumes after the next fixed step (after FixedUpdate and physics).</summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    /// <summary>Keeps a coroutine waiting while keepWaiting is true (checked once a frame).</summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    /// <summary>Resumes once this many seconds of unscaled time have passed.</summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;

        public WaitForSecondsRealtime(float time)
        {
            until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { Frame, Seconds, Custom, Fixed, EndOfFrame, Nested }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Wait wait;
        internal int sinceFrame;           // frame of the yield; Frame, Seconds and Custom resume in a later one
        internal float until;              // for Seconds, in Time.time
        internal CustomYieldInstruction custom;
        internal Coroutine parent;         // waits for this one to end

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>Runs the routine to its next yield and records what it waits for.</summary>
        internal void Advance()
        {
            if (done) return;
            bool more;
            try
            {
                more = routine.MoveNext();
            }
            catch (Exception e)
            {
                // A routine that throws is logged and ends; whoever waits for it waits on.
                Debug.LogException(e);
                done = true;
                return;
            }
            if (done) return;
            if (!more)
            {
                done = true;
                if (parent != null && !parent.done) parent.Advance();
                return;
            }
            object y = routine.Current;
            sinceFrame = Time.frameCount;
            wait = Wait.Frame;
            if (y is WaitForSeconds)
            {
                wait = Wait.Seconds;
                until = Time.time + ((WaitForSeconds)y).seconds;
            }
            else if (y is WaitForFixedUpdate)
                wait = Wait.Fixed;
            else if (y is WaitForEndOfFrame)
                wait = Wait.EndOfFrame;
            else if (y is CustomYieldInstruction)
            {
                wait = Wait.Custom;
                custom = (CustomYieldInstruction)y;
            }
            else if (y is IEnumerator || y is Coroutine)
            {
                // A nested routine runs as its own coroutine; this one goes on when it ends (or next
                // frame if it ended at once).
                Coroutine inner = y as Coroutine ?? EngineHost.StartCoroutine(owner, (IEnumerator)y);
                if (inner != null && !inner.done)
                {
                    inner.parent = this;
                    wait = Wait.Nested;
                }
            }
        }

        /// <summary>Whether the wait started in an earlier frame is over (for the after-Update phase).</summary>
        internal bool ReadyAfterUpdate()
        {
            if (sinceFrame >= Time.frameCount) return false;
            switch (wait)
            {
                case Wait.Frame: return true;
                case Wait.Seconds: return Time.time >= until;
                case Wait.Custom: return !custom.keepWaiting;
                default: return false;
            }
        }
    }
}
