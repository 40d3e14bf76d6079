// Stand-in for the Unity engine's player loop (the engine is not here): the host side that loads a
// scene, steps frames, pauses, resumes and quits, and the lifecycle and scheduling it runs.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: the start, the example and tests call it, the game never does.
    /// A frame (Step) runs as Unity orders it: Start for components that have not started; per fixed
    /// step FixedUpdate, FixedStepped and WaitForFixedUpdate coroutines; Start again; Update; Invoke
    /// calls that are due; coroutines waiting on null, WaitForSeconds or a custom yield;
    /// AnimationStep; LateUpdate; OnBecameVisible / OnBecameInvisible; WaitForEndOfFrame coroutines;
    /// then the destroys due (OnDisable, OnDestroy). An exception in a callback is logged and the
    /// frame goes on.
    ///
    /// Hooks for the other stand-in parts (same assembly):
    /// - FixedStepped(step): after FixedUpdate in each fixed step; physics moves bodies and sends its
    ///   collision and trigger messages here (SendMessage below, with DontRequireReceiver).
    /// - AnimationStep(deltaTime): after the coroutines, before LateUpdate; animators advance here
    ///   and send their clips' events (FindMessage below).
    /// - Resetting: at Reset, after the core has forgotten its state; each part forgets its own.
    /// - Component.EngineCreated / EngineEnabled / EngineDisabled / EngineDestroyed (internal virtual):
    ///   a stand-in component learns of its own life there (e.g. keep a list of live colliders).
    /// - SendMessage(gameObject, name, value, hasValue, options) below, as GameObject.SendMessage.
    /// </summary>
    public static class EngineHost
    {
        internal static event Action<float> FixedStepped;
        internal static event Action<float> AnimationStep;
        internal static event Action Resetting;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Component> held = new List<Component>();
        static readonly List<Component> startQueue = new List<Component>();
        static readonly List<Invocation> invocations = new List<Invocation>();
        static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        static readonly Dictionary<Type, Dictionary<string, Message>> messages = new Dictionary<Type, Dictionary<string, Message>>();
        static readonly Dictionary<Type, FrameCalls> frameCalls = new Dictionary<Type, FrameCalls>();
        static int holdDepth;
        static float fixedLag;

        internal sealed class Message
        {
            internal MethodInfo method;
            internal Type arg;      // the parameter's type, null if none
        }

        /// <summary>A behaviour class's per-frame messages, looked up once.</summary>
        internal sealed class FrameCalls
        {
            internal Message[] frame;   // FixedUpdate, Update, LateUpdate
            internal bool watchesView;  // has OnBecameVisible or OnBecameInvisible
        }

        sealed class Invocation
        {
            internal MonoBehaviour owner;
            internal string name;
            internal float at;
        }

        /// <summary>Forgets every object, scheduled call, coroutine, the time, the PlayerPrefs cache,
        /// Resources, layer names and the folders, and seeds Random with 0: a clean start.</summary>
        public static void Reset()
        {
            foreach (Component c in components) c.destroyed = true;
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            components.Clear();
            behaviours.Clear();
            coroutines.Clear();
            held.Clear();
            startQueue.Clear();
            invocations.Clear();
            destroys.Clear();
            holdDepth = 0;
            fixedLag = 0;
            Time.Reset();
            Random.InitState(0);
            PlayerPrefs.Forget();
            Resources.Reset();
            LayerMask.Reset();
            Application.Reset();
            Camera.Reset();
            if (Resetting != null) Resetting();
        }

        /// <summary>Runs build with waking held back (no Awake while it sets fields), then wakes every
        /// object it made in creation order, as a scene load does: Awake and OnEnable for the active
        /// ones now, Start before their first Update.</summary>
        public static void LoadScene(Action build, string sceneName = "Main")
        {
            Application.loadedLevelName = sceneName;
            Hold();
            try
            {
                build();
            }
            finally
            {
                Release();
            }
        }

        /// <summary>Makes go a prefab: kept out of the scene and never woken (mark it before adding
        /// components, or inside LoadScene); Instantiate makes live copies of it.</summary>
        public static GameObject MarkPrefab(GameObject go)
        {
            go.prefab = true;
            RefreshTree(go);
            return go;
        }

        /// <summary>One frame of delta seconds (unscaled; game time advances by delta * timeScale).</summary>
        public static void Step(float delta)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = delta;
            Time.unscaledTime += delta;
            Time.realtimeSinceStartup += delta;
            Time.frameDelta = delta * Time.timeScale;
            Time.time += Time.frameDelta;

            RunStarts();
            fixedLag += Time.frameDelta;
            while (Time.fixedDeltaTime > 0 && fixedLag >= Time.fixedDeltaTime)
            {
                fixedLag -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                CallAll(0);
                Raise(FixedStepped, Time.fixedDeltaTime);
                ResumeWaiting(Coroutine.Wait.Fixed);
                Time.inFixedStep = false;
            }
            RunStarts();
            CallAll(1);
            RunInvocations();
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && c.ReadyAfterUpdate()) c.Advance();
            Raise(AnimationStep, Time.deltaTime);
            CallAll(2);
            CheckVisibility();
            ResumeWaiting(Coroutine.Wait.EndOfFrame);
            RunDestroys();

            coroutines.RemoveAll(c => c.done);
            components.RemoveAll(c => c.destroyed);
            behaviours.RemoveAll(c => c.destroyed);
            objects.RemoveAll(go => go.destroyed);
        }

        /// <summary>Steps frames of delta seconds until seconds have passed.</summary>
        public static void Run(float seconds, float delta)
        {
            int frames = (int)Math.Ceiling(seconds / delta - 1e-4);
            for (int i = 0; i < frames; i++) Step(delta);
        }

        /// <summary>OnApplicationPause(true) to every awake behaviour on an active object.</summary>
        public static void Pause()
        {
            Broadcast("OnApplicationPause", true, true);
        }

        /// <summary>OnApplicationPause(false) to every awake behaviour on an active object.</summary>
        public static void Resume()
        {
            Broadcast("OnApplicationPause", false, true);
        }

        /// <summary>OnApplicationQuit to every awake behaviour on an active object.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit", null, false);
        }

        static void Broadcast(string message, object value, bool hasValue)
        {
            foreach (MonoBehaviour c in behaviours.ToArray())
                if (c.awake && !c.destroyed && c.go.Alive) Send(c, message, value, hasValue);
        }

        static void Raise(Action<float> hook, float delta)
        {
            if (hook == null) return;
            try
            {
                hook(delta);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        // ---- lifecycle ----

        internal static void Hold()
        {
            holdDepth++;
        }

        /// <summary>Ends a Hold; the outermost one wakes what was made meanwhile, in creation order.</summary>
        internal static void Release()
        {
            if (--holdDepth > 0) return;
            Component[] woken = held.ToArray();
            held.Clear();
            foreach (Component c in woken) c.held = false;
            foreach (Component c in woken) Refresh(c);
        }

        internal static void Added(Component c)
        {
            components.Add(c);
            if (c is MonoBehaviour)
            {
                behaviours.Add((MonoBehaviour)c);
                c.calls = Calls(c.GetType());
            }
            c.EngineCreated();
            if (holdDepth > 0)
            {
                c.held = true;
                held.Add(c);
            }
            else Refresh(c);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.children.ToArray()) RefreshTree(child.gameObject);
        }

        /// <summary>Brings the component's state in line with its object: Awake once the object is
        /// active in the scene, OnEnable / OnDisable as it comes alive or stops being so (leaving an
        /// active object also stops its coroutines).</summary>
        internal static void Refresh(Component c)
        {
            if (c.destroyed || c.held) return;
            bool alive = c.go.Alive;
            if (alive && !c.awake)
            {
                c.awake = true;
                Send(c, "Awake", null, false);
                if (c.destroyed) return;
                alive = c.go.Alive;
            }
            bool live = alive && c.awake && c.SelfEnabled;
            if (live == c.live) return;
            c.live = live;
            if (live)
            {
                c.EngineEnabled();
                Send(c, "OnEnable", null, false);
                if (!c.started && c is MonoBehaviour) startQueue.Add(c);
            }
            else
            {
                c.EngineDisabled();
                Send(c, "OnDisable", null, false);
                if (!c.go.Alive) StopCoroutines(c);
            }
        }

        static void RunStarts()
        {
            while (startQueue.Count > 0)
            {
                Component[] queue = startQueue.ToArray();
                startQueue.Clear();
                foreach (Component c in queue)
                    if (c.live && !c.started)
                    {
                        c.started = true;
                        Send(c, "Start", null, false);
                    }
            }
        }

        // FixedUpdate (0), Update (1) or LateUpdate (2) on every started, live behaviour.
        static void CallAll(int which)
        {
            foreach (MonoBehaviour c in behaviours.ToArray())
                if (c.live && c.started && c.calls.frame[which] != null) Call(c, c.calls.frame[which], null);
        }

        // Objects in Camera.main's view get OnBecameVisible when they come into it and
        // OnBecameInvisible when they leave it (everything starts unseen).
        static void CheckVisibility()
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            foreach (MonoBehaviour c in behaviours.ToArray())
            {
                if (!c.calls.watchesView || !c.awake || c.destroyed || !c.go.Alive) continue;
                bool seen = cam.InView(c.transform.position);
                if (seen == c.seen) continue;
                c.seen = seen;
                Send(c, seen ? "OnBecameVisible" : "OnBecameInvisible", null, false);
            }
        }

        // ---- destroying ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if ((object)obj != null) destroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<float, Object> d in destroys.ToArray())
                if (Time.time >= d.Key)
                {
                    destroys.Remove(d);
                    DestroyNow(d.Value);
                }
        }

        /// <summary>OnDisable then OnDestroy for the object's components (a GameObject's whole
        /// hierarchy), then it counts as destroyed (== null).</summary>
        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            Component component = obj as Component;
            if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            if (component != null)
            {
                Kill(new List<Component> { component });
                component.go.components.Remove(component);
                return;
            }
            GameObject go = obj as GameObject;
            if (go == null)
            {
                obj.destroyed = true;
                return;
            }
            List<GameObject> tree = new List<GameObject>();
            CollectTree(go, tree);
            List<Component> parts = new List<Component>();
            foreach (GameObject g in tree) parts.AddRange(g.components);
            Kill(parts);
            foreach (GameObject g in tree) g.destroyed = true;
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
        }

        static void CollectTree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform child in go.transform.children) CollectTree(child.gameObject, tree);
        }

        static void Kill(List<Component> parts)
        {
            foreach (Component c in parts)
                if (c.live)
                {
                    c.live = false;
                    c.EngineDisabled();
                    Send(c, "OnDisable", null, false);
                }
            foreach (Component c in parts)
            {
                if (c.awake) Send(c, "OnDestroy", null, false);
                c.EngineDestroyed();
                c.destroyed = true;
                StopCoroutines(c);
            }
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, System.Collections.IEnumerator routine)
        {
            if (!owner.go.Alive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(Component owner)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == owner) c.done = true;
        }

        static void ResumeWaiting(Coroutine.Wait wait)
        {
            foreach (Coroutine c in coroutines.FindAll(c => !c.done && c.wait == wait))
                if (!c.done && c.wait == wait) c.Advance();
        }

        internal static void Invoke(MonoBehaviour owner, string methodName, float time)
        {
            invocations.Add(new Invocation { owner = owner, name = methodName, at = Time.time + time });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            invocations.RemoveAll(i => i.owner == owner && (methodName == null || i.name == methodName));
        }

        static void RunInvocations()
        {
            foreach (Invocation i in invocations.ToArray())
            {
                if (Time.time < i.at || !invocations.Remove(i) || i.owner.destroyed) continue;
                if (!Send(i.owner, i.name, null, false))
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.name + " couldn't be called.");
            }
        }

        // ---- messages ----

        /// <summary>Calls the named method (private ones too) on each MonoBehaviour of the object, if
        /// the object is active; with RequireReceiver, logs an error when none has it.</summary>
        internal static void SendMessage(GameObject go, string methodName, object value, bool hasValue, SendMessageOptions options)
        {
            bool received = false;
            if (go.Alive)
                foreach (Component c in go.components.ToArray())
                    if (!c.destroyed && Send(c, methodName, value, hasValue)) received = true;
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>Calls a message on a MonoBehaviour if its class has it; false if not.</summary>
        static bool Send(Component c, string name, object value, bool hasValue)
        {
            if (!(c is MonoBehaviour)) return false;
            Message m = Lookup(c.GetType(), name, hasValue ? 1 : 0);
            if (m == null) return false;
            Call(c, m, value);
            return true;
        }

        static void Call(Component c, Message m, object value)
        {
            try
            {
                m.method.Invoke(c, m.arg == null ? null : new[] { value ?? (m.arg.IsValueType ? Activator.CreateInstance(m.arg) : null) });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
        }

        internal static MethodInfo FindMessage(Type type, string name, int argCount)
        {
            Message m = Lookup(type, name, argCount);
            return m == null ? null : m.method;
        }

        /// <summary>The method of that name with at most one parameter, declared nearest on the class
        /// and its bases (private ones too); one taking argCount parameters is preferred.</summary>
        static Message Lookup(Type type, string name, int argCount)
        {
            Dictionary<string, Message> byName;
            if (!messages.TryGetValue(type, out byName)) messages[type] = byName = new Dictionary<string, Message>();
            string key = argCount == 0 ? name : name + "/1";
            Message found;
            if (byName.TryGetValue(key, out found)) return found;
            MethodInfo[] named = new MethodInfo[0];
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && named.Length == 0; t = t.BaseType)
                named = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
                    m => m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters);
            foreach (MethodInfo m in named)
                if (found == null || m.GetParameters().Length == argCount)
                {
                    ParameterInfo[] ps = m.GetParameters();
                    found = new Message { method = m, arg = ps.Length == 1 ? ps[0].ParameterType : null };
                }
            return byName[key] = found;
        }

        static FrameCalls Calls(Type type)
        {
            FrameCalls calls;
            if (!frameCalls.TryGetValue(type, out calls))
                frameCalls[type] = calls = new FrameCalls
                {
                    frame = new[] { Lookup(type, "FixedUpdate", 0), Lookup(type, "Update", 0), Lookup(type, "LateUpdate", 0) },
                    watchesView = Lookup(type, "OnBecameVisible", 0) != null || Lookup(type, "OnBecameInvisible", 0) != null
                };
            return calls;
        }
    }
}
