using System.Collections.Generic;
using UnityEngine;
using DefaultNamespace.General;
using Magic;
using Magic.Helpers;

#if UNITY_EDITOR
#else
using Sirenix.OdinInspector;
#endif

[ModuleConfiguration()]
public class BeforeElevatorData : GameData
{
    [SerializeField]
    HandleInt minChoosableQuests = new HandleInt(1, "minChoosableQuestsBE", typeof(BeforeElevatorData));
    public int MinChoosableQuests => minChoosableQuests.GetValue(PlayerSpawner.GetFirstPlayer().controller);

    [SerializeField]
    HandleInt maxChoosableQuests = new HandleInt(2, "maxChoosableQuestsBE", typeof(BeforeElevatorData));
    public int MaxChoosableQuests => maxChoosableQuests.GetValue(PlayerSpawner.GetFirstPlayer().controller);

    [SerializeField]
    [Collectible]
    int rerollCurrency;
    public int RerollCurrency => rerollCurrency;

    [SerializeField]
    int rerollAmount = 50;
    public int RerollAmount => rerollAmount;

    [SerializeField]
    List<RandomListContainer> possiblesQuestsByDifficulty = new List<RandomListContainer>();

    [SerializeField]
    BeforeElevatorContractData giftWeaponContract;
    public BeforeElevatorContractData GiftWeaponContract => giftWeaponContract;

    public void FillOneContractByDifficulty(ref List<BeforeElevatorContractData> contractsData, CYVATRARandom cyvatraRandom, bool reset)
    {
        if (reset)
        {
            contractsData.Clear();
        }

        for (int i = 0; i < possiblesQuestsByDifficulty.Count; i++)
        {
            if (reset || contractsData.Count <= i)
            {
                RandomListContainer container = possiblesQuestsByDifficulty[i];
                container.RefreshContainerWithCurrentModifier();
                if (container.CurrentActiveState)
                {
                    List<ObjectAndWeight> elementToSpawn = null;
                    BeforeElevatorContractData elementsToGet = null;
                    do
                    {
                        container.GetAssetToSpawn(cyvatraRandom.GetSeededRandom(), ref elementToSpawn, true);
                        if (elementToSpawn.Count == 0)
                        {
                            container.ReinitTemporaryDisable();
                            elementsToGet = null;
                        }
                        else
                        {
                            elementsToGet = (elementToSpawn[0] as BE_ContractAndWeight).item;
                        }
                    }
                    while (elementsToGet == null);

                    if (elementsToGet != null)
                    {
                        contractsData.Add(elementsToGet);
                    }
                }
            }
        }
    }

    public int GetNbPossibleDifficulties()
    {
        int nb = 0;
        for (int i = 0; i < possiblesQuestsByDifficulty.Count; i++)
        {
            ObjectContainer container = possiblesQuestsByDifficulty[i];
            container.RefreshContainerWithCurrentModifier();
            if (container.CurrentActiveState)
            {
                nb++;
            }
        }
        return nb;
    }
}
