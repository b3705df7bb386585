using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player use a level transition to go to another level  
/// Can be called manually by a LevelTransitionBehavior object or a gameRunEvent   
/// </summary>  
public class LevelTransitionGameRunEventCreator : GameRunEventCreator
{
    /// <summary>
    /// Only a LevelTransitionBehaviour caller can supply the transition type, target level and
    /// chunk; any other caller returns null.
    /// </summary>
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        // Can be called by a LevelTransitionBehaviour object, or by event
        if (actionCaller is LevelTransitionBehaviour levelTransition)
        {
            return new LevelTransitionGameRunEvent(eventValue, levelTransition.transitionType, levelTransition.LevelGenInfo, levelTransition.CurrentChunk);
        }
        else
        {
            MagicDebug.DebugLogError("Can't create LevelTransitionEvent from non LevelTransitionBehaviour caller !", actionCaller);
            return null;
        }
    }
}
