using System.Collections.Generic;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// The names of the generic events; a [GenericGameRunEvent] int field holds an index here.
    /// </summary>
    public class GenericGameRunEventList : SingletonSerializedScriptableObject<GenericGameRunEventList>
    {
        public List<string> all = new List<string>();
    }
}
