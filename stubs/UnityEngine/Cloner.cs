// Part of the Unity engine stand-in (the engine is not here): Instantiate's deep copy of an object
// with its children and components, copying fields as Unity serializes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    /// <summary>
    /// Copies as Unity does: for the game's scripts (types outside this assembly) the serialized fields
    /// (public or [SerializeField], not [NonSerialized], static, readonly or const, of a type Unity
    /// serializes); for the stand-in's own components every instance field below the core classes.
    /// Arrays, List&lt;T&gt; and [Serializable] plain classes are copied deeply; a reference to an
    /// Object inside the copied hierarchy (or a listener's target there) points at its copy, others
    /// are kept. The copy is woken (Awake, OnEnable) right away when active.
    /// </summary>
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Type[] core = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null)
            {
                // A plain asset (a sprite, a material): a copy of its fields.
                Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                Dictionary<Object, Object> none = new Dictionary<Object, Object>();
                CopyFields(original, copy, none, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            EngineHost.Hold();
            try
            {
                GameObject root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component) CopyComponent((Component)pair.Key, (Component)pair.Value, map);
                Transform t = root.transform, s = source.transform;
                if (parent != null) t.SetParent(parent, false);
                if (placed)
                {
                    t.position = position;
                    t.rotation = rotation;
                }
                else if (parent == null)
                {
                    t.position = s.position;
                    t.rotation = s.rotation;
                }
                return map[original];
            }
            finally
            {
                EngineHost.Release();
            }
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, (Transform)Activator.CreateInstance(source.transform.GetType(), true));
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.hideFlags = source.hideFlags;
            if (!source.activeSelf) copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component c in source.components)
                if (!(c is Transform))
                {
                    Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.Attach(cc);
                    map[c] = cc;
                }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyComponent(Component source, Component copy, Dictionary<Object, Object> map)
        {
            copy.hideFlags = source.hideFlags;
            if (source is Behaviour) ((Behaviour)copy).on = ((Behaviour)source).on;
            if (source is Transform)
            {
                Transform s = (Transform)source, t = (Transform)copy;
                t.localPos = s.localPos;
                t.localRot = s.localRot;
                t.localScl = s.localScl;
            }
            CopyFields(source, copy, map, 0);
        }

        static void CopyFields(object source, object copy, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in Fields(source.GetType()))
                f.SetValue(copy, CopyValue(f.GetValue(source), map, depth));
        }

        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && Array.IndexOf(core, t) < 0; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (t.Assembly == engine || Serialized(f)) list.Add(f);
            return fieldCache[type] = list.ToArray();
        }

        static bool Serialized(FieldInfo f)
        {
            return !f.IsInitOnly && !f.IsNotSerialized
                && (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                && SerializedType(f.FieldType, true);
        }

        // The field types Unity serializes: primitives, enums, strings, Objects, the engine's own
        // values, [Serializable] types of the game, and arrays / Lists of those.
        static bool SerializedType(Type t, bool collectionAllowed)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (collectionAllowed && t.IsArray && t.GetArrayRank() == 1) return SerializedType(t.GetElementType(), false);
            if (collectionAllowed && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return SerializedType(t.GetGenericArguments()[0], false);
            if (t.Assembly == engine) return t.IsValueType || t.IsDefined(typeof(SerializableAttribute), false);
            return t.Assembly != typeof(object).Assembly && !t.IsAbstract && !t.IsGenericType && t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object)
            {
                Object mapped;
                return map.TryGetValue((Object)value, out mapped) ? mapped : value;
            }
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || depth > 7) return value;
            // A listener set on an object of the copied hierarchy (a persistent call) calls its copy.
            Delegate call = value as Delegate;
            if (call != null)
            {
                Object target;
                return call.Target is Object && map.TryGetValue((Object)call.Target, out target)
                    ? Delegate.CreateDelegate(t, target, call.Method) : value;
            }
            if (t.IsArray && t.GetArrayRank() == 1)
            {
                Array a = (Array)value, b = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) b.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return b;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList a = (IList)value, b = (IList)Activator.CreateInstance(t, a.Count);
                foreach (object item in a) b.Add(CopyValue(item, map, depth + 1));
                return b;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                    ? RuntimeHelpers.GetUninitializedObject(t)
                    : Activator.CreateInstance(t, true);
                CopyFields(value, copy, map, depth + 1);
                return copy;
            }
            return value;
        }
    }
}
