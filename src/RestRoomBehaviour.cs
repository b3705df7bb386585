/*
 * Runs when the rest room loads. It sets the player's current level to "RestRoom", refreshes the
 * level UI, and tells the game run manager that the breakroom was entered, then that it was left
 * on destroy. After the player spawns and can play, it shows a contractor insight once.
 */
using DeathAP.Level;
using Sirenix.OdinInspector;
using UnityEngine;

public class RestRoomBehaviour : MonoBehaviour
{
    private void Start()
    {
        // Reads the saved data of player index 0 to get the name of the level just left.
        DeathApPlayerData.DeathApData previousData = (PlayerData.instance.GetPlayerData(0) as DeathApPlayerData.DeathApData);
        string currentLevelName = previousData.previousLevel;
        DALevelManager.Instance.data.GetNextPossibleLevel(currentLevelName);
        (PlayerData.instance as DeathApPlayerData).SetCurrentLevel("RestRoom", 0);
        DALevelManager.Instance.UpdateUI();
        DA_GameRunManager.singleton.OnEnterBreakroom();
    }

    private void OnDestroy()
    {
        // The null check allows for the run manager already being gone during teardown.
        DA_GameRunManager.singleton?.OnLeaveBreakroom();
    }

    public void OnEnable()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
    }

    public void OnDisable()
    {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
    }

    private void OnPlayerSpawned()
    {
        // Unsubscribes on the first call, so the insight is shown only once per enable.
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
        ContractorInsightManager.singleton.DisplayInsight();
    }
}
