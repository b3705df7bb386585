/*
 * Keeps the player's permanent progression: level and XP measured against a per-level threshold
 * list. It also keeps values that unlocked upgrades set, such as the gold bonus, shop discount,
 * gift pack level and boss elevator list. GiveXp raises the level, while ApplyUpgrades resets
 * those values, re-applies every non-overridden upgrade at or below a level, then randomises boss
 * elevator variants. FillDataToSave and ApplyLoadedData copy this state to and from
 * PersistentGameData. A one-time cleanup removes obsolete and duplicated modifiers from
 * GlobalDataModifierManager, and the items of item upgrades are preloaded when prepooling ends.
 */
using Magic.Core;
using System.Collections.Generic;
using UnityEngine;
using Magic.Gameplay.GameRunEvents;
using System;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using CUDLR;
using Magic.Gameplay;
using Magic.Gameplay.DropTable;

public class PermanentUpgradesManager : SingletonMagic<PermanentUpgradesManager>
{
    public HandleFloat chanceOfObtainingUpgradedWeapon = new HandleFloat("chanceToGetUpgradedWeapon", typeof(PermanentUpgradesManager));

    public PermanentUpgradeListData upgradeList;

    /// <summary>
    /// Serialized snapshot written by FillDataToSave and read back by ApplyLoadedData.
    /// </summary>
    [System.Serializable]
    public class PermanentUpgradesPlayerData
    {
        public int playerLevel;
        public int currentXP;
        public float bonusGoldPercentage;
        public List<BossElevatorSelectionUI.BossElevatorData> bossElevatorList;
        [HideInInspector]
        public bool shopDiscount;
        public int giftPackLevel;
        public int isCleaningDoneVersion;
    }

    /// <summary>
    /// Items from GiveItemPermaUpgrade entries, gathered for preloading.
    /// </summary>
    private List<MagicAsset> magicDependencies = new List<MagicAsset>();

    public int currentLevel = 0;

    /// <summary>
    /// XP earned toward the next level; set back to 0 on each level up.
    /// </summary>
    private int currentXp = 0;

    public List<BossElevatorSelectionUI.BossElevatorData> bossElevatorList = new List<BossElevatorSelectionUI.BossElevatorData>();

    public bool showDebugMessages = false;

    /// <summary>
    /// Stays 0 until CleanPermanentModifierInDouble has run, then becomes 1. It is persisted, so
    /// the cleanup runs at most once per save.
    /// </summary>
    private int isCleaningDoneVersion = 0;

    public float BonusGoldPercentage {get;set;}
    public bool ShopDiscount {get;set;}
    public int GiftPackLevel {get;set;}

    /// <summary>
    /// Creates the persistent save object when absent, then overwrites every field with the current
    /// state.
    /// </summary>
    public void FillDataToSave()
    {
        var Sa_multiSlot = SaveManager.GetAllSavedData() as MultiSlotSavedData;
        var dataSave = Sa_multiSlot.GetCurrentSlotData<DA_GameplayDatasSave>();

        if (PersistentGameData.instance.GetPermanentUpgradesSave() == null)
        {
            PersistentGameData.instance.allData.permanentUpgradesSave = new PermanentUpgradesPlayerData();
        }

        var savePerm = PersistentGameData.instance.GetPermanentUpgradesSave();

        savePerm.playerLevel = currentLevel;
        savePerm.currentXP = currentXp;
        savePerm.bonusGoldPercentage = BonusGoldPercentage;
        bossElevatorList.CopyToCustom(ref savePerm.bossElevatorList);
        savePerm.shopDiscount = ShopDiscount;
        savePerm.giftPackLevel = GiftPackLevel;
        savePerm.isCleaningDoneVersion = isCleaningDoneVersion;
    }

    /// <summary>
    /// With no saved object, falls back to defaults; GiftPackLevel starts at -1 here, whereas Reset
    /// sets it to 0. A saved null boss elevator list empties the current one.
    /// </summary>
    public void ApplyLoadedData()
    {
        var Sa_multiSlot = SaveManager.GetAllSavedData() as MultiSlotSavedData;
        var dataSave = Sa_multiSlot.GetCurrentSlotData<DA_GameplayDatasSave>();

        if (PersistentGameData.instance.GetPermanentUpgradesSave() != null)
        {
            var savePerm = PersistentGameData.instance.GetPermanentUpgradesSave();
            
            currentLevel = savePerm.playerLevel;
            currentXp = savePerm.currentXP;
            BonusGoldPercentage = savePerm.bonusGoldPercentage;
            if(savePerm.bossElevatorList != null)
            {
                savePerm.bossElevatorList.CopyToCustom(ref bossElevatorList);
            }
            else
            {
                bossElevatorList.Clear();
            }
            ShopDiscount = savePerm.shopDiscount;
            GiftPackLevel = savePerm.giftPackLevel;
            isCleaningDoneVersion = savePerm.isCleaningDoneVersion;
        }
        else
        {
            currentLevel = 0;
            currentXp = 0;
            BonusGoldPercentage = 0;
            bossElevatorList.Clear();
            ShopDiscount = false;
            GiftPackLevel = -1;
            isCleaningDoneVersion = 0;
        }
    }

    /// <summary>
    /// Clears the upgrade-driven values so that each ApplyUpgrades call starts them from zero
    /// again. It then runs the modifier cleanup, which does nothing after its first run.
    /// </summary>
    public void Reset()
    {
        BonusGoldPercentage = 0;
        bossElevatorList.Clear();
        GiftPackLevel = 0;

        CleanPermanentModifierInDouble();
    }

    private void CleanPermanentModifierInDouble()
    {
        if (isCleaningDoneVersion >= 1)
            return;

        // Removes every occurrence of each obsolete modifier from the permanent list. The j--
        // after RemoveAt keeps the index on the element that moved into the freed slot.
        for (int i = 0; i < upgradeList.obsoleteModifier.Length; i++)
        {
            if (upgradeList.obsoleteModifier[i] != null)
            {
                for (int j = 0; j < SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers.Count; j++)
                {
                    if (SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers[j] == upgradeList.obsoleteModifier[i])
                    {
                        SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers.RemoveAt(j);
                        j--;
                    }
                }
            }
        }

        // For each unique modifier upgrade already unlocked at the current level, keeps the first
        // occurrence of its modifier in the permanent list and in the current list, and removes
        // any later copies.
        for (int i = upgradeList.upgradeList.Count - 1; i >= 0; i--)
        {
            if (upgradeList.upgradeList[i].upgradeLevel <= currentLevel)
            {
                AddGlobalDataModifierPermanentUpgrade upgrade = upgradeList.upgradeList[i] as AddGlobalDataModifierPermanentUpgrade;
                if (upgrade != null && upgrade.unique)
                {
                    bool alreadyInFlag = false;

                    for (int j = 0; j < SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers.Count; j++)
                    {
                        if (SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers[j] == upgrade.modifier)
                        {
                            if (alreadyInFlag)
                            {
                                SingletonMagic<GlobalDataModifierManager>.singleton.PermanentModifiers.RemoveAt(j);
                                j--;
                            }
                            else
                                alreadyInFlag = true;
                        }
                    }

                    // Reset so that the current list is deduplicated independently of the
                    // permanent one.
                    alreadyInFlag = false;
                    for (int j = 0; j < SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers.Count; j++)
                    {
                        if (SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers[j] == upgrade.modifier)
                        {
                            if (alreadyInFlag)
                            {
                                SingletonMagic<GlobalDataModifierManager>.singleton.CurrentModifiers.RemoveAt(j);
                                j--;
                            }
                            else
                                alreadyInFlag = true;
                        }
                    }
                }
            }
        }


        isCleaningDoneVersion = 1;
    }

    /// <summary>
    /// Upgrades are visited from the end of the list backwards. An unlocked upgrade is skipped if
    /// it appears in the upgradeToOverride list of itself or of any override-enabled, unlocked
    /// upgrade visited before it. An override therefore reaches only upgrades at lower indices, or
    /// itself. Example: with A at index 0 and B at index 1 overriding A, both unlocked, B applies
    /// and A is skipped.
    /// </summary>
    public void ApplyUpgrades(int level)
    {
        Reset();

        List<PermanentUpgrade> upgradeToOverriden = new List<PermanentUpgrade>();
        bool shouldBeApply = true;
        for (int i = upgradeList.upgradeList.Count - 1; i >= 0; i--)
        {
            if (upgradeList.upgradeList[i].upgradeLevel <= level)
            {
                shouldBeApply = true;

                if (upgradeList.upgradeList[i].overrideOtherUpgrade)
                {
                    foreach (var upgrade in upgradeList.upgradeList[i].upgradeToOverride)
                    {
                        upgradeToOverriden.Add(upgrade);
                    }
                }

                foreach (var upgrade in upgradeToOverriden)
                {
                    if (upgradeList.upgradeList[i] == upgrade)
                    {
                        shouldBeApply = false;
                        break;
                    }
                }

                if (shouldBeApply)
                {
                    upgradeList.upgradeList[i].ApplyUpgrade();
                }
            }
        }
        // Runs after the upgrades, so the list as left by them is the one randomised.
        RandomiseBossElevatorList();
    }

    /// <summary>
    /// Replaces each entry that has alternative worlds with one pick among itself and its
    /// otherWorlds. Candidates that need the time boss beaten are left out while it is not. Entries
    /// without alternatives are kept as they are, and the list order is preserved.
    /// </summary>
    private void RandomiseBossElevatorList()
    {
        MDSRandom rand = new MDSRandom(true, GetInstanceID());

        List<BossElevatorSelectionUI.BossElevatorData> bossElevatorRandomList = new List<BossElevatorSelectionUI.BossElevatorData>();

        foreach (var data in bossElevatorList)
        {
            if (data.hasOtherPossibleWorlds)
            {
                List<BossElevatorSelectionUI.BossElevatorData> listOfPossibleData = new List<BossElevatorSelectionUI.BossElevatorData>();

                if (data.needToBeatTimeBoss)
                {
                    if (PersistentGameData.instance.allData.hasBeattenTimeBoss)
                    {
                        listOfPossibleData.Add(data);
                    }
                }
                else
                {
                    listOfPossibleData.Add(data);
                }

                foreach (var otherData in data.otherWorlds)
                {
                    if (otherData.needToBeatTimeBoss)
                    {
                        if (PersistentGameData.instance.allData.hasBeattenTimeBoss)
                        {
                            listOfPossibleData.Add(otherData);
                        }
                    }
                    else
                    {
                        listOfPossibleData.Add(otherData);
                    }
                }

                // Index drawn between 0 and Count - 1 with the MDSRandom created above from the
                // instance ID.
                int randomIndex = rand.GetRandomInt(0, listOfPossibleData.Count - 1);

                bossElevatorRandomList.Add(listOfPossibleData[randomIndex]);
            }
            else
            {
                bossElevatorRandomList.Add(data);
            }
        }

        // The field is replaced by the new list rather than changed in place.
        bossElevatorList = bossElevatorRandomList;
    }

    public void ApplyUpgradesCurrentLevel()
    {
        ApplyUpgrades(currentLevel);
    }


    /// <summary>
    /// Adds XP, levelling up as many times as the amount covers. Example with thresholds [100,
    /// 200], level 0 and 80 XP: giving 150 uses 20 to reach level 1 with XP 0, then recurses with
    /// 130. That is below 200, so XP ends at 130. At max level nothing is added, and zero or
    /// negative amounts are ignored, which also ends the recursion.
    /// </summary>
    public void GiveXp(int xpAmount)
    {
        if (xpAmount <= 0)
            return;

        if (currentLevel >= upgradeList.xptoGoToNextLevelList.Count)
        {
            if (showDebugMessages)
            {
                Debug.Log("!!!! already max level, xp not given");
            }
            return;
        }

        if (showDebugMessages)
        {
            Debug.Log("!!!! adding " + xpAmount.ToString() + " xp");
        }

        int xpLeftToGo = (upgradeList.xptoGoToNextLevelList[currentLevel] - currentXp);
        if (xpLeftToGo <= xpAmount)
        {
            // An exact match leaves xpRemains at 0, which the next call ignores.
            int xpRemains = xpAmount - xpLeftToGo;
            currentXp = 0;
            currentLevel++;
            if (showDebugMessages)
            {
                Debug.Log("!!!! Level up to " + currentLevel.ToString());
            }
            GiveXp(xpRemains);
        }
        else
        {
            currentXp += xpAmount;
            if (showDebugMessages)
            {
                Debug.Log("!!!! current xp is now " + currentXp.ToString());
            }
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Asset preloading is deferred until the prepool end event.
        LoadSchedulerNotifier.OnPrepoolEnd += PreloadAssetsOnPrepoolEnd;
    }

    public void ResetValues()
    {
        BonusGoldPercentage = 0;
    }

    public int GetCurrentLevel()
    {
        return currentLevel;
    }

    public int GetCurrentXp()
    {
        return currentXp;
    }

    /// <summary>
    /// Returns the XP needed to leave level lvl, or -1 past the last threshold.
    /// </summary>
    public int GetLevelUpNeededXp(int lvl)
    {
        if (lvl < upgradeList.xptoGoToNextLevelList.Count)
            return upgradeList.xptoGoToNextLevelList[lvl];
        else
            return -1;
    }

    public int GetCurrentLevelUpXpNeeded()
    {
        return GetLevelUpNeededXp(currentLevel);
    }

    /// <summary>
    /// A level equal to the threshold count counts as max; MaxLevel sets exactly that value.
    /// </summary>
    public bool IsMaxLevel()
    {
        return currentLevel >= singleton.upgradeList.xptoGoToNextLevelList.Count;
    }

    /// <summary>
    /// Returns the term of the first upgrade whose level equals the given one, or an empty string
    /// if none does.
    /// </summary>
    public string GetLevelUpgradeDescriptionTerm(int level) 
    {
        foreach (var upgrade in singleton.upgradeList.upgradeList)
        {
            if (upgrade.upgradeLevel == level)
                return upgrade.descriptionTerm;
        }
        return "";
    }

    private void PreloadAssetsOnPrepoolEnd()
    {
        GetMagicAssetDependencies();
        PreloadAssets();
    }

    /// <summary>
    /// Appends the item of each GiveItemPermaUpgrade to magicDependencies.
    /// </summary>
    private void GetMagicAssetDependencies()
    {
        foreach (var pu in upgradeList.upgradeList)
        {
            if(pu is GiveItemPermaUpgrade giveItemPermaUp)
                magicDependencies.Add(giveItemPermaUp.itemToGive);
        }
    }

    /// <summary>
    /// Loads only in play mode. Any exception is logged and not rethrown.
    /// </summary>
    private void PreloadAssets()
    {
        try
        {
            if (Application.isPlaying)
            {
                ResourceLoader.singleton.LoadMany(magicDependencies, true);
            }
        }
        catch (Exception)
        {
            MagicDebug.DebugLogError($"Could not preload PermanentUpgrades dependencies", null);
        }
    }

    [CUDLR.Command("Give100XP", "Gives 100 xp")]
    public static void Give100XP()
    {
        singleton.GiveXp(100);
    }

    /// <summary>
    /// Gives the XP still missing for the current level. At max level the needed value is -1, so
    /// the amount is negative and GiveXp ignores it.
    /// </summary>
    [CUDLR.Command("LevelUp", "Gives enough xp to level Up")]
    public static void LevelUp()
    {
        singleton.GiveXp(singleton.GetCurrentLevelUpXpNeeded() - singleton.GetCurrentXp());
    }

    [CUDLR.Command("ApplyPermaUpgrades", "Applies permanent Upgrades")]
    public static void HardApplyUpgrades() 
    { 
        singleton.ApplyUpgradesCurrentLevel();
    }

    /// <summary>
    /// Sets the level to the threshold count without applying upgrades.
    /// </summary>
    [CUDLR.Command("MaxLevel", "Sets player level to the max level")]
    public static void MaxLevel()
    {
        singleton.currentLevel = singleton.upgradeList.xptoGoToNextLevelList.Count;
        singleton.currentXp = 0;
    }
}
