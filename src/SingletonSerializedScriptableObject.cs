using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// The one settings asset of T whose fields Odin serializes: the asset named after T in
/// Resources, else the first T there, else a new T with its defaults.
/// </summary>
public class SingletonSerializedScriptableObject<T> : SerializedScriptableObject where T : ScriptableObject
{
    private static T instance;

    public static T Instance
    {
        get
        {
            if (instance == null)
                instance = SettingsAsset.Load<T>();
            return instance;
        }
    }
}
