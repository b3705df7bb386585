/*
 * Fills the boss elevator screen with one card per boss from PermanentUpgradesManager's list,
 * skipping bosses locked behind the time boss. It shows as many chunk level markers as there are
 * remaining bosses. Each card's Index points into the filtered local list, and ValidateLevel uses
 * it to set the gift pack level and to pass the chosen level name to OnValidateLevel.
 */
using UnityEngine;
using Magic.Helpers;
using System;
using System.Collections.Generic;

public class BossElevatorSelectionUI : ElevatorSelectionUI
{
    [Serializable]
    public class BossElevatorData
    {
        [I2Term]
        public string bossName;
        public string levelName;
        public bool hasOtherPossibleWorlds;
        public BossElevatorData[] otherWorlds;

        public int giftPackLevel;

        public string chunkName;
        public bool needToBeatTimeBoss;
    }

    public System.Action<string> OnValidateLevel;

    List<BossElevatorData> bossList = new List<BossElevatorData>();

    public ElevatorChunkLevelUI[] chunkLevels;
    [I2Term]
    public string bradV2Name;

    public override void Init()
    {
        // This is a copy of the manager's list, so removals below stay local to this UI.
        bossList = new List<BossElevatorData>(SingletonMagic<PermanentUpgradesManager>.singleton.bossElevatorList);
        activeCards.Clear();
        for (int i = 0; i < availableCards.Length; i++)
        {
            availableCards[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < bossList.Count; i++)
        {
            if(bossList[i].needToBeatTimeBoss && !PersistentGameData.instance.allData.hasBeattenTimeBoss) // Si le niveau requiert que le time boss ait été battu et que le joueur ne l'est pas 
            {
                // Removing an entry shifts the later ones down, so i steps back to check the same
                // slot again. Kept bosses take card slots by their filtered index: with bosses A,
                // B (locked) and C, boss C takes card 1.
                bossList.RemoveAt(i);
                --i;
            }
            else
            {
                // availableCards needs at least as many entries as there are kept bosses.
                availableCards[i].Index = i;
                if (bossList[i].chunkName == "BossW1_A") // Cas spécial pour Brad car il apparait soit comme le premier boss comme tous les autres; Soit en V2;
                {
                    // The current level's first boss chunk decides the name. If that chunk matches
                    // this entry, the list's boss name is shown; otherwise bradV2Name is shown.
                    // Either way, the card is set up with that chunk's category.
                    var chunkData = DALevelManager.Instance.data.GetLevelInfo(DeathApPlayerData.Instance.GetCurrentLevel()).GetBossChunkForSubLevel();
                    var bradName = chunkData[0].category == bossList[i].chunkName ? bossList[i].bossName : bradV2Name;
                    availableCards[i].SetupChunk(chunkData[0].category, bradName);
                }
                else
                {
                    availableCards[i].SetupChunk(bossList[i].chunkName, bossList[i].bossName);
                }

                activeCards.Add(availableCards[i]);
            }
        }
        if (chunkLevels != null)
        {
            for (int i = 0; i < chunkLevels.Length; i++)
            {
                // Markers beyond the boss count are hidden, so 3 bosses with 5 markers leaves the
                // last 2 turned off.
                if (i < bossList.Count)
                {
                    chunkLevels[i].gameObject.SetActive(true);
                    chunkLevels[i].InitVisual(false, true, false);
                }
                else
                {
                    chunkLevels[i].gameObject.SetActive(false);
                }
            }
        }
    }

    void BradSpecialCase()
    {

    }

    public override void ValidateLevel(ElevatorSelectionCardUI elevatorSelectionCardUI)
    {
        base.ValidateLevel(elevatorSelectionCardUI);
        SingletonMagic<PermanentUpgradesManager>.singleton.GiftPackLevel = bossList[elevatorSelectionCardUI.Index].giftPackLevel;

        OnValidateLevel?.Invoke(bossList[elevatorSelectionCardUI.Index].levelName);
    }
}
