using UnityEngine;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// Builds one kind of game run event from the object that raises it.
    /// </summary>
    public abstract class GameRunEventCreator : GameData
    {
        public abstract GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver);
    }
}
