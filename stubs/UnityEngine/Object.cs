// Stand-in for the Unity engine's Object (the engine is not here): the base of engine objects, with a
// name, Instantiate (a deep copy, see Cloner), Destroy at the end of the frame, and Unity's rule that
// a destroyed object compares equal to null and tests false.
namespace UnityEngine
{
    public class Object
    {
        string objectName = "";

        /// <summary>Set once the object is destroyed (core-internal).</summary>
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public HideFlags hideFlags { get; set; }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        static bool Dead(Object o)
        {
            return (object)o == null || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = Dead(a), deadB = Dead(b);
            return deadA || deadB ? deadA && deadB : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !Dead(o);
        }

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, default(Vector3), default(Quaternion));
        }

        /// <summary>The copy goes under parent, keeping the original's local placement.</summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, default(Vector3), default(Quaternion));
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        /// <summary>Destroys obj at the end of this frame, or of the frame in which t seconds have passed.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            EngineHost.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            EngineHost.DestroyNow(obj);
        }

        /// <summary>There is one scene and no scene change, so every object already outlives its scene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }
    }
}
