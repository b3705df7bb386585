using UnityEngine;

/// <summary>
/// SingletonMagic for components whose fields the editor serializes in full: the live T,
/// registered when it wakes and cleared when it is destroyed, else the first T found in the
/// loaded scenes.
/// </summary>
public class SerializedSingletonMagic<T> : MonoBehaviour where T : MonoBehaviour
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
