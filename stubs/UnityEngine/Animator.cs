// Stand-in for the Unity engine's Animator and AnimatorStateInfo (the engine is not here): a state
// machine of named states, each playing an AnimationClip (a length and events; nothing is animated).
// The states and transitions are the controller asset's data: the start declares them per Animator
// (AddState, AddTransition). Time advances on EngineHost's animation step (scaled time, times speed
// and the state's speed) and by Update(delta); the clip's events are sent to the object's scripts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly List<Animator> enabledAnimators = new List<Animator>();

        static Animator()
        {
            EngineHost.AnimationStep += delta =>
            {
                foreach (Animator a in enabledAnimators.ToArray())
                    if (a.live) a.Advance(delta);
            };
            EngineHost.Resetting += () => enabledAnimators.Clear();
        }

        sealed class State
        {
            internal string name;
            internal AnimationClip clip;
            internal float speed;

            /// <summary>A state without a clip (or with an empty one) lasts one second, as an empty
            /// state does in Unity.</summary>
            internal float Length
            {
                get { return clip != null && clip.length > 0 ? clip.length : 1f; }
            }

            internal bool Loop
            {
                get { return clip != null && clip.isLooping; }
            }
        }

        // Taken when from's (non-looping) clip has played to its end.
        sealed class Transition
        {
            internal State from;
            internal State to;
        }

        // The controller's data, shared with Instantiate's copies as the asset is.
        sealed class Controller
        {
            internal readonly List<State> states = new List<State>();
            internal readonly List<Transition> transitions = new List<Transition>();

            internal State Find(string name)
            {
                return states.Find(s => s.name == name);
            }
        }

        Controller controller = new Controller();
        State current;
        float time;                 // seconds into the current state (clip time, not wrapped)
        bool entered;               // the state was just entered: events at its start time are due
        string pendingState;        // Play: applied at the next evaluation, as Unity does
        float pendingTime;
        List<string> triggers = new List<string>();

        public float speed { get; set; } = 1f;

        // ---- host side (the start declares the controller) ----

        /// <summary>Declares a state playing clip (null: an empty one-second state) at speed; the
        /// first state declared is the default one, entered when the Animator comes alive.</summary>
        public void AddState(string name, AnimationClip clip, float speed = 1f)
        {
            controller.states.Add(new State { name = name, clip = clip, speed = speed });
            if (live && current == null) Enter(controller.states[0], 0f);
        }

        /// <summary>Declares a transition from the state named from to the state named to, taken
        /// when from's (non-looping) clip has played to its end.</summary>
        public void AddTransition(string from, string to)
        {
            State fromState = controller.Find(from), toState = controller.Find(to);
            if (fromState == null || toState == null)
                throw new ArgumentException("Declare the states of a transition first: " + from + " -> " + to);
            controller.transitions.Add(new Transition { from = fromState, to = toState });
        }

        // ---- the game's side ----

        /// <summary>Goes to the state at the next evaluation; with normalizedTime left out, a state
        /// that is already playing goes on from where it is.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (!Ready()) return;
            if (controller.Find(stateName) == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            pendingState = stateName;
            pendingTime = normalizedTime;
        }

        public void SetTrigger(string name)
        {
            if (Ready() && !triggers.Contains(name)) triggers.Add(name);
        }

        /// <summary>Stops recorder playback; the stand-in records nothing, so there is none to stop.</summary>
        public void Stop()
        {
        }

        /// <summary>Evaluates the animator now, deltaTime seconds on (times speed), as the engine
        /// does each frame.</summary>
        public void Update(float deltaTime)
        {
            if (Ready()) Advance(deltaTime);
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null) return new AnimatorStateInfo();
            return new AnimatorStateInfo(current.name, current.speed);
        }

        // ---- evaluation ----

        bool Ready()
        {
            if (go.Alive) return true;
            Debug.LogWarning("Animator is not playing an AnimatorController");
            return false;
        }

        internal override void EngineEnabled()
        {
            enabledAnimators.Add(this);
            if (current == null && pendingState == null && controller.states.Count > 0) Enter(controller.states[0], 0f);
        }

        /// <summary>Leaving the scene (or being switched off) resets the animator, as Unity
        /// rebinds it on the next enable: default state, parameters cleared.</summary>
        internal override void EngineDisabled()
        {
            enabledAnimators.Remove(this);
            current = null;
            pendingState = null;
            triggers.Clear();
        }

        void Enter(State state, float normalizedTime)
        {
            current = state;
            time = normalizedTime * state.Length;
            entered = true;
        }

        void Advance(float deltaTime)
        {
            if (pendingState != null)
            {
                State target = controller.Find(pendingState);
                if (target != current || !float.IsNegativeInfinity(pendingTime))
                    Enter(target, float.IsNegativeInfinity(pendingTime) ? 0f : pendingTime);
                pendingState = null;
            }
            if (current == null)
            {
                if (controller.states.Count == 0) return;
                Enter(controller.states[0], 0f);
            }

            State next = TriggerTarget();
            if (next != null) Enter(next, 0f);

            State state = current;
            float from = time;
            time += deltaTime * speed * state.speed;
            bool includeFrom = entered;
            entered = false;
            if (state.clip != null) state.clip.SendEvents(go, from, time, includeFrom);

            if (current == state && !state.Loop && time >= state.Length)
            {
                Transition exit = controller.transitions.Find(t => t.from == state);
                if (exit != null) Enter(exit.to, 0f);
            }
        }

        // The state a set trigger leads to: the state of the trigger's own name, if there is one.
        State TriggerTarget()
        {
            foreach (string trigger in triggers.ToArray())
            {
                State named = controller.Find(trigger);
                if (named == null) continue;
                triggers.Remove(trigger);
                return named;
            }
            return null;
        }
    }

    public struct AnimatorStateInfo
    {
        readonly string name;
        readonly float stateSpeed;

        internal AnimatorStateInfo(string name, float speed)
        {
            this.name = name;
            stateSpeed = speed;
        }

        /// <summary>The state's name, alone or with its layer ("Base Layer.Hide").</summary>
        public bool IsName(string name)
        {
            return this.name != null && (name == this.name || name == "Base Layer." + this.name);
        }

        public float speed { get { return stateSpeed; } }
    }
}
