/// <summary>
/// SingletonMagic for components whose fields the editor serializes in full; the same registry of
/// the live T.
/// </summary>
public class SerializedSingletonMagic<T> : SingletonNoEdit<T> where T : UnityEngine.MonoBehaviour
{
}
