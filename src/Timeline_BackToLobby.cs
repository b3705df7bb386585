/*
 * Clears the current level and resets the player data, then unloads everything and loads the lobby
 * once the unload completes.
 */
using MagicUI;
using UnityEngine;

public class Timeline_BackToLobby : MonoBehaviour
{
    public void BackToLobby()
    {
        DeathApPlayerData.Instance.SetCurrentLevel("",0);
        DeathApPlayerData.Instance.ResetAllPlayerData(false);
        LoadScheduler.UnloadAll(UnloadCallback);
    }

    void UnloadCallback()
    {
        DALevelManager.Instance.LoadLobby();
    }
}
