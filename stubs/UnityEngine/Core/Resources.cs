// Stand-in for the game engine: assets by path, from a table that the host fills.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, List<Object>> assets = new Dictionary<string, List<Object>>();

        /// <summary>For the host: makes the asset loadable at that path (without extension, as the game asks).</summary>
        public static void Register(string path, Object asset)
        {
            if (!assets.TryGetValue(path, out List<Object> list))
            {
                assets[path] = list = new List<Object>();
            }
            list.Add(asset);
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (assets.TryGetValue(path, out List<Object> list))
            {
                return list.Find(a => a && systemTypeInstance.IsInstanceOfType(a));
            }
            return null;
        }

        /// <summary>Every registered asset of type T at the path or under it ("" is everything).</summary>
        public static T[] LoadAll<T>(string path) where T : Object
        {
            List<T> found = new List<T>();
            string folder = path.TrimEnd('/');
            foreach (KeyValuePair<string, List<Object>> entry in assets)
            {
                if (folder.Length == 0 || entry.Key == folder || entry.Key.StartsWith(folder + "/", StringComparison.Ordinal))
                {
                    foreach (Object asset in entry.Value)
                    {
                        if (asset is T typed && typed)
                        {
                            found.Add(typed);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
