// Stand-in for the game engine: called around serializing (Instantiate's copy calls it).
namespace UnityEngine
{
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }
}
