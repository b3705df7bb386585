/*
 * Elevator menu that offers the worlds reachable from the player's previous level. Each Init
 * rebuilds the card list and keeps only cards whose world is unlocked. Validation passes the
 * chosen world's info to OnValidateLevel.
 */
using DeathAP.RunGenerator;
using Magic;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorWorldSelectionUI : ElevatorSelectionUI
{
    public Action<DALevelManagerData.DALevelInfo> OnValidateLevel;

    private List<DALevelManagerData.DALevelInfo> possiblelevelInfos = new List<DALevelManagerData.DALevelInfo>();

    public override void Init()
    {
        var currentLevelName = (PlayerData.instance.GetPlayerData() as DeathApPlayerData.DeathApData).previousLevel;
        possiblelevelInfos = DALevelManager.Instance.data.GetNextPossibleLevel(currentLevelName);
        // An empty list only logs an error; every card then stays hidden.
        if (possiblelevelInfos == null || possiblelevelInfos.Count <= 0)
            Debug.LogError($"No transition found from level {currentLevelName}");

        activeCards.Clear();
        for (int i = 0; i < availableCards.Length; i++)
            availableCards[i].gameObject.SetActive(false);

        for (int i = 0; i < possiblelevelInfos.Count; i++)
        {
            // Index is set before SetupWorld, so even a locked card maps back to its position in
            // possiblelevelInfos.
            availableCards[i].Index = i;
            if (availableCards[i].SetupWorld(possiblelevelInfos[i]))
                activeCards.Add(availableCards[i]);
        }
    }

    public override void ValidateLevel(ElevatorSelectionCardUI elevatorSelectionCardUI)
    {
        base.ValidateLevel(elevatorSelectionCardUI);
        OnValidateLevel?.Invoke(possiblelevelInfos[elevatorSelectionCardUI.Index]);
    }
}
