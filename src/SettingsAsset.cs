using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Finds the one settings asset of a type where the engine keeps assets: the asset named after
/// the type in Resources, else the first of that type there, else a new one with its defaults
/// (of the first concrete subclass when the type is abstract).
/// </summary>
public static class SettingsAsset
{
    public static T Load<T>() where T : ScriptableObject
    {
        T asset = Resources.Load<T>(typeof(T).Name);
        if (asset == null)
        {
            T[] all = Resources.LoadAll<T>("");
            asset = all != null && all.Length > 0 ? all[0] : null;
        }
        if (asset != null)
            return asset;

        Type type = typeof(T);
        if (type.IsAbstract)
            type = type.Assembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(T).IsAssignableFrom(t));
        return type == null ? null : (T)ScriptableObject.CreateInstance(type);
    }
}
