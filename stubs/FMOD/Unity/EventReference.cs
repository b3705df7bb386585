// Stand-in for FMOD for Unity: a reference to an event by id (and path), as the game's data stores it.
namespace FMODUnity
{
    [System.Serializable]
    public struct EventReference
    {
        public FMOD.GUID Guid;
        public string Path;

        public bool IsNull => Guid.IsNull;

        public override string ToString()
        {
            return Guid + " " + Path;
        }
    }
}
