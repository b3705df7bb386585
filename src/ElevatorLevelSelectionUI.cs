/*
 * Elevator menu that offers the chunks for the next sub-level as cards. Init reads the player's
 * current level and sub-level and asks the level data for the candidate chunks. It fills one card
 * per chunk, each with a randomly picked generation descriptor, and lays out the sub-level
 * progress markers. When a card is validated, the base class hides the other cards and locks
 * input. The chosen chunk and its descriptor are then passed to OnValidateLevel.
 */
using Magic.Helpers;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorLevelSelectionUI : ElevatorSelectionUI
{
    public Action<LevelChunkData, LevelChunkData.GenDescriptorInfo> OnValidateLevel;
    public ElevatorChunkLevelUI[] chunkLevels;

    List<LevelChunkData> possibleChunks = new List<LevelChunkData>();

    public override void Init()
    {
        // Once chunks are cached, later Init calls keep the cards already set up, so their random
        // descriptors are not picked again.
        if (possibleChunks.Count > 0) return;

        // The sub-level being chosen is the one after the player's current sub-level.
        var subLevelIndex = DeathApPlayerData.Instance.GetCurrentSubLevelIndex() + 1;
        var levelInfo = DALevelManager.Instance.data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel());
        possibleChunks = levelInfo.GetPossibleChunkForSubLevel(subLevelIndex);
        activeCards.Clear();

        var isIconic = levelInfo.IsSubLevelIconic(subLevelIndex);


        for (int i = 0; i < availableCards.Length; i++)
            availableCards[i].gameObject.SetActive(false);

        for (int i = 0; i < possibleChunks.Count; i++)
        {
            // Chunks beyond the card pool are logged and dropped, so a card's Index always equals
            // its chunk's position in possibleChunks.
            if (i >= availableCards.Length)
            {
                MagicDebug.DebugLogError($"ElevatorLevelSelectionUI : Not enought available card for possible chunks (availableCards = {availableCards.Length} | possibleChunck = {possibleChunks.Count}");
                continue;
            }

            availableCards[i].Index = i;
            var genDesc = possibleChunks[i].GetRandomLevelGenInfo(subLevelIndex, isIconic);
            availableCards[i].SetupChunk(possibleChunks[i], genDesc);
            RunModelerManager.singleton.OnChunkProposed(possibleChunks[i], genDesc);
            activeCards.Add(availableCards[i]);
        }

        if (chunkLevels != null)
        {
            for (int i = 0; i < chunkLevels.Length; i++)
            {
                if (i < levelInfo.subLevels.Length)
                {
                    chunkLevels[i].gameObject.SetActive(true);
                    // Example with 4 sub-levels and subLevelIndex 2: marker 2 is current, marker 3
                    // is the boss, and markers 0 and 1 are cleared.
                    chunkLevels[i].InitVisual(i == subLevelIndex, i == (levelInfo.subLevels.Length - 1), i < subLevelIndex);
                }
                else
                {
                    chunkLevels[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public override void ValidateLevel(ElevatorSelectionCardUI elevatorSelectionCardUI)
    {
        base.ValidateLevel(elevatorSelectionCardUI);
        // Category status is updated with the whole proposed list, not only the chosen chunk.
        DALevelManager.Instance.data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel()).UpdateCategoryStatus(possibleChunks);
        // The card's Index maps it back to the chunk it was set up from.
        OnValidateLevel?.Invoke(possibleChunks[elevatorSelectionCardUI.Index], elevatorSelectionCardUI.GenDescInfo);
    }
}
