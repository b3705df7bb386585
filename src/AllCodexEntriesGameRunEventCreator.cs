/*
 * Builds an AllCodexEntriesGameRunEvent that carries only the event value and ignores both the
 * caller and the giver.
 */
using Magic.Gameplay.GameRunEvents;

public class AllCodexEntriesGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new AllCodexEntriesGameRunEvent( eventValue );
    }
}
