using System;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Marks a field as a generic game run event, picked from the known events in the editor.
    /// </summary>
    public class GenericGameRunEventAttribute : Attribute
    {
    }
}
