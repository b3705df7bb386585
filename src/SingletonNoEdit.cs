using UnityEngine;

/// <summary>
/// The live component of type T: registered when it wakes, cleared when it is destroyed; until
/// then the first T found in the loaded scenes answers.
/// </summary>
public class SingletonNoEdit<T> : MonoBehaviour where T : MonoBehaviour
{
    protected static T instance;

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
