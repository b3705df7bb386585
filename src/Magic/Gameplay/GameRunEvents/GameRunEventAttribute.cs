using System;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Marks a field as a game run event, picked from the known events in the editor.
    /// </summary>
    public class GameRunEventAttribute : Attribute
    {
    }
}
