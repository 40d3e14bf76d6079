// Stand-in for the Unity engine's Resources (the engine is not here): answers from the objects the host
// registers under a path (Resources.Register); an unregistered Sprite is a blank placeholder named after
// the path's last part.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host side: makes obj loadable under path (a GameObject becomes a prefab).</summary>
        public static void Register(string path, Object obj)
        {
            if (obj is GameObject) EngineHost.MarkPrefab((GameObject)obj);
            assets[path] = obj;
        }

        internal static void Reset()
        {
            assets.Clear();
        }

        public static Object Load(string path)
        {
            Object obj;
            return assets.TryGetValue(path, out obj) ? obj : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            T obj = Load(path) as T;
            if (obj == null && typeof(T) == typeof(Sprite))
            {
                obj = (T)(Object)new Sprite { name = path.Substring(path.LastIndexOf('/') + 1) };
                assets[path] = obj;
            }
            return obj;
        }

        /// <summary>The object registered at path and every one registered below it.</summary>
        public static Object[] LoadAll(string path)
        {
            string folder = path.TrimEnd('/') + "/";
            List<Object> found = new List<Object>();
            foreach (KeyValuePair<string, Object> asset in assets)
                if (asset.Key == path || asset.Key.StartsWith(folder)) found.Add(asset.Value);
            return found.ToArray();
        }

        /// <summary>Frees an asset's data; the stand-in keeps none beyond the object itself.</summary>
        public static void UnloadAsset(Object assetToUnload)
        {
        }

        /// <summary>Frees assets nothing uses; the stand-in keeps only what the host registered.</summary>
        public static void UnloadUnusedAssets()
        {
        }
    }
}
