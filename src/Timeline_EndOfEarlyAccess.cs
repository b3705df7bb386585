/*
 * A timeline hook that marks the run as a partial WarSucceed success, triggers the player's death
 * reaction and then runs the onDeathScreen actions.
 */
using UnityEngine;

public class Timeline_EndOfEarlyAccess : MonoBehaviour
{

    public GameAction[] onDeathScreen;
    public void KillPlayer()
    {
        ReloadDeathManager meat;
        // Nothing happens when the player controller has no ReloadDeathManager. The run flags are
        // set before ReactToDeath runs.
        if(PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<ReloadDeathManager>(out meat)){
            DA_GameRunManager.singleton.HasSucceedPartialRun = true;
            DA_GameRunManager.singleton.RunSucceedType = DA_GameRunManager.ERunSucceedType.WarSucceed;
                meat.ReactToDeath();
            if (onDeathScreen != null)
            {
                GameActionExtensions.Execute(onDeathScreen, this);
            }
        }
    }
}
