using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player have a level up  
/// Can be called manually or by a gameRunEvent   
/// </summary>  
public class LevelUpGameRunEventCreator : GameRunEventCreator
{
    /// <summary>
    /// Carries only the event value; caller and giver are ignored.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        return new LevelUpGameRunEvent(eventValue);
    }
}
