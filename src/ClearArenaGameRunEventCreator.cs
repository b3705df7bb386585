/*
 * Builds a ClearArenaGameRunEvent from the GPEArenaManager behavior found on the calling object.
 * If none is found, the event is still created, with a null arena and a clear time of 0.
 */
using Magic.Gameplay.GameRunEvents;

public class ClearArenaGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        var spawner = actionCaller.GetSpecificMagicBehavior<GPEArenaManager>();
        ArenaSeed seed = null;
        float timeToClearArena = 0f;
        if ( spawner != null )
        {
            seed = spawner.Arena;
            timeToClearArena = spawner.TimeToClearArena;
        }
        return new ClearArenaGameRunEvent( eventValue, seed, timeToClearArena );
    }
}
