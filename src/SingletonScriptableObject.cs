using UnityEngine;

/// <summary>
/// The one settings asset of T: the asset named after T in Resources, else the first T there,
/// else a new T with its defaults.
/// </summary>
public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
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
