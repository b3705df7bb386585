/// <summary>
/// The live component of type T, as SingletonNoEdit holds it; singletonNoGet does not look for
/// one in the loaded scenes.
/// </summary>
public class SingletonMagic<T> : SingletonNoEdit<T> where T : UnityEngine.MonoBehaviour
{
    public static T singletonNoGet => instance == null ? null : instance;
}
