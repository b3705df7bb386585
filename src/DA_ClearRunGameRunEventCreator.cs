/*
 * Builds a DA_ClearRunGameRunEvent from the persisted difficulty index and easy-mode flag, the
 * current run timer, and a success flag that is true for a full or a partial successful run.
 */
using Magic.Gameplay.GameRunEvents;

public class DA_ClearRunGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent( int eventValue, UnityEngine.MonoBehaviour actionCaller, UnityEngine.MonoBehaviour giver )
    {
        return new DA_ClearRunGameRunEvent( eventValue, PersistentGameData.instance.allData.currentDifficultyIndex, 
            PersistentGameData.instance.allData.easyModeEnabled, SingletonNoEdit<GameRunManager>.singleton.CurrentRunTimer, 
            SingletonNoEdit<GameRunManager>.singleton.HasSucceedRun || SingletonNoEdit<GameRunManager>.singleton.HasSucceedPartialRun );
    }
}
