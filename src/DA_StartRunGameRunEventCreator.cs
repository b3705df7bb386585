/*
 * Builds a DA_StartRunGameRunEvent from the persisted current difficulty index and easy-mode flag;
 * the caller and the giver are unused.
 */
using Magic.Gameplay.GameRunEvents;

public class DA_StartRunGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new DA_StartRunGameRunEvent( eventValue, PersistentGameData.instance.allData.currentDifficultyIndex, PersistentGameData.instance.allData.easyModeEnabled );
    }
}
