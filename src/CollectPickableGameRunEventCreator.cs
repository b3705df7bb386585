/*
 * Builds a CollectPickableGameRunEvent holding the data of the PickableObjectBehavior that fired
 * the action. For any other caller it logs an error, with the caller as context, and returns null.
 */
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;

public class CollectPickableGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        var ui = actionCaller as PickableObjectBehavior;
        if ( ui != null )
        {
            return new CollectPickableGameRunEvent( eventValue, ui.Data );
        }
        else
        {
            MagicDebug.DebugLogError( "Can't create CollectPickableEvent from non PickableObjectBehavior caller !", actionCaller );
        }
        return null;
    }
}
