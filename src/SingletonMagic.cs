using UnityEngine;

/// <summary>
/// The live component of type T: registered when it wakes, cleared when it is destroyed.
/// singleton falls back on the first T found in the loaded scenes; singletonNoGet does not look.
/// </summary>
public class SingletonMagic<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T singleton
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<T>();
            return instance;
        }
    }

    public static T singletonNoGet => instance == null ? null : instance;

    public virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }
}
