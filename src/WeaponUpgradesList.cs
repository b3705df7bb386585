/*
 * Maps weapon flags to their upgrade data: a rarity plus an array of per-level upgrades. Each
 * level adds or removes global data modifiers, player statuses and status upgrades, and controller
 * flags. WeaponInfo applies, removes or moves between levels by checking the level and then
 * calling the three UpgradeInfo add/remove steps. The asset also holds transformation data,
 * weighted transformation entries for random lists, and per-level settings for possible
 * transformation weapons, and it answers whether a weapon is listed or at its last level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.Serialization;
using Magic.Gameplay;
using Magic.Helpers;
using Magic;
using CYVATRA.InspectorDisplay;
using Magic.Gameplay.Generator;
using CYVATRA.MagicSaveSystem;

[CreateAssetMenu(menuName = "Magic/Gameplay/Forge/WeaponUpgradesList")]
public class WeaponUpgradesList : SerializedGameData
{
    [Serializable]
    public class WeaponInfo
    {
        public string MyDescription { get { return "Weapon Info : " + associatedRandomListTag; } }

        public CursesList.CurseDescriptor.CurseRarity rarity;

        [RandomListTags]
        public string associatedRandomListTag;
        [VariableTag]
        public string tagForDamageUpgradeDisplay = "";
        public bool useTagForUpDisplay;

        /// <summary>
        /// Indexed by weapon level from 0, so the last index is the max level.
        /// </summary>
        public UpgradeInfo[] upgrades;

        public void RemoveUpgrades(int level)
        {
            // Only the upper bound is checked here; a negative level passes, and each helper's own
            // bounds check then ignores it.
            if (level >= upgrades.Length)
            {
                MagicDebug.DebugLogError($"Can't remove the upgrade of level {level} because there is only {upgrades.Length - 1} levels on the weapon !");
                return;
            }

            AddOrRemoveModifierForLevel(level, false);
            AddOrRemoveStatusForLevel(level, false);
            AddOrRemoveFlagsForLevel(level, false);

        }

        public void ApplyUpgrades(int level)
        {
            if (level >= upgrades.Length)
            {
                MagicDebug.DebugLogError($"Can't remove the upgrade of level {level} because there is only {upgrades.Length - 1} levels on the weapon !");
                return;
            }

            AddOrRemoveModifierForLevel(level, true);
            AddOrRemoveStatusForLevel(level, true);
            AddOrRemoveFlagsForLevel(level, true);
        }

        /// <summary>
        /// Swaps the effects of currentLvl for those of nextLevel. currentLvl is not checked here,
        /// so an out-of-range value simply removes nothing.
        /// </summary>
        public void UpgradeWeapon(int currentLvl, int nextLevel)
        {
            if (nextLevel >= upgrades.Length)
            {
                MagicDebug.DebugLogError($"Can't remove the upgrade of level {nextLevel} because there is only {upgrades.Length - 1} levels on the weapon !");
                return;
            }

            // Remove/Add modifiers
            AddOrRemoveModifierForLevel(currentLvl, false);
            AddOrRemoveModifierForLevel(nextLevel, true);
            
            // Remove/Add statuses
            AddOrRemoveStatusForLevel(currentLvl, false);
            AddOrRemoveStatusForLevel(nextLevel, true);

            // Remove/Add Flags
            AddOrRemoveFlagsForLevel(nextLevel, true);
            // Unlike the two steps above, the next level's flags are added before the current
            // level's flags are removed.
            AddOrRemoveFlagsForLevel(currentLvl, false);
        }

        private void AddOrRemoveModifierForLevel(int level, bool add)
        {
            if(0 <= level && level < upgrades.Length)
            {
                upgrades[level].AddRemoveModifier(add);
            }
        }

        private void AddOrRemoveStatusForLevel(int level, bool add)
        {
            if (0 <= level && level < upgrades.Length)
            {
                upgrades[level].AddOrRemoveStatus(add);
            }
        }

        private void AddOrRemoveFlagsForLevel(int level, bool add)
        {
            if (0 <= level && level < upgrades.Length)
            {
                upgrades[level].AddOrRemoveFlags(add);
            }
        }
    }

    [Serializable]
    public class UpgradeInfo
    {
        [Serializable]
        public class StatusAndChance
        {
            public GenericStatusData statusData;
            public StatusChance chance = new StatusChanceFlat();
        }

        public HandleFloat costHandle = new HandleFloat(100, "ForgePrice", typeof(UpgradeInfo));

        /// <summary>
        /// Empty arrays by default, so a level with nothing configured adds and removes nothing.
        /// </summary>
        public GlobalDataModifier[] modifiers = new GlobalDataModifier[0];

        public StatusAndChance[] statusAndChances = new StatusAndChance[0];
        public StatusUpgradeList statusUpgrades = new StatusUpgradeList();

        public Flag[] flags = new Flag[0];

        public void AddRemoveModifier(bool add)
        {
            // The null check sits in the loop condition, so a null array is skipped.
            for (int i = 0; (modifiers != null) && (i < modifiers.Length); ++i)
            {
                //Add/Remove Modifiers
                if (add)
                {
                    SingletonMagic<GlobalDataModifierManager>.singleton.AddModifier(modifiers[i]);
                }
                else
                {
                    SingletonMagic<GlobalDataModifierManager>.singleton.RemoveModifier(modifiers[i]);
                }
            }
        }

        public void AddOrRemoveStatus(bool add)
        {
            // Only if is there a player
            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                try
                {
                    StatusBehavior statusBehav = PlayerSpawner.GetFirstPlayer().controller.GetComponentInChildren<StatusBehavior>();

                    // Remove/Add statuses
                    if (statusBehav && statusAndChances != null)
                    {
                        for (int i = 0; i < statusAndChances.Length; ++i)
                        {
                            if (add)
                            {
                                // Removal below passes the same status data and chance objects
                                // that are registered here.
                                statusBehav.RegisterEffect(statusAndChances[i]?.statusData, 0, statusAndChances[i]?.chance, null, 0, false);
                            }
                            else
                            {
                                statusBehav.UnregisterStatusChance(statusAndChances[i]?.statusData, statusAndChances[i]?.chance);
                            }
                        }

                        // Upgrade Statuses
                        statusBehav.AddOrRemoveUpgrades(statusUpgrades, add);
                    }
                }
                catch (Exception e)
                {
                    // Any exception is logged instead of thrown. It also ends the rest of this
                    // call, so later statuses in the array are skipped.
                    MagicDebug.DebugLogException(e);
                }
            }
        }

        public void AddOrRemoveFlags(bool add)
        {
            // Flags go straight to the first player's controller, so a player must be spawned
            // before this runs.
            for (int i = 0; (flags != null) && (i < flags.Length); ++i)
            {
                if (add)
                {
                    PlayerSpawner.GetFirstPlayer().controller.AddFlag(flags[i]);
                }
                else
                {
                    PlayerSpawner.GetFirstPlayer().controller.RemoveFlag(flags[i]);
                }
            }
        }
    }

    public WeaponTransformationData weaponTransformationData;

    [OdinSerialize]
    public Dictionary<Flag, WeaponInfo> weaponsUpgrades = new Dictionary<Flag, WeaponInfo>();
    public List<WeaponTransformationLevelInfo> weaponTransformationInfoByLevel = new List<WeaponTransformationLevelInfo>();

    public bool ContainsWeapon(Flag flag)
    {
        foreach (KeyValuePair<Flag, WeaponInfo> keyvalue in weaponsUpgrades)
        {
            if (keyvalue.Key == flag)
                return true;
        }
        return false;
    }

    public WeaponInfo GetWeaponInfo(Flag flag)
    {
        // A null flag returns null without scanning.
        if (flag == null)
            return null;
        foreach (KeyValuePair<Flag, WeaponInfo> keyvalue in weaponsUpgrades)
        {
            if (keyvalue.Key == flag)
                return keyvalue.Value;
        }
        return null;
    }

    public bool IsWeaponMaxLevel(PlayerMeleeFightComponent.WeaponInfo weapon)
    {
        // Example: four upgrades make level 3 the last, so a weapon at level 3 is at max level. A
        // weapon absent from the list is never reported as max level.
        WeaponInfo upgradeInfo = GetWeaponInfo(weapon.weaponFlag);
        if (upgradeInfo == null)
            return false;
        else
        {
            int lastUpgradeLevel = upgradeInfo.upgrades.Length - 1;
            return (lastUpgradeLevel == weapon.level);
        }
    }

    [Serializable]
    public class WeaponTranformInfo
    {
        public Flag weaponFlag;
        public List<GlobalDataModifier> additionalModifier = new List<GlobalDataModifier>();
        public List<GameAction> additionalGameAction = new List<GameAction>();
        public List<GameAction> removeAdditionalGameAction = new List<GameAction>();
    }

    [Serializable]
    public class WeaponTransformationAndWeight : ObjectAndWeight
    {
        public WeaponUpgradesList.WeaponTranformInfo weaponInfo;

        public WeaponTransformationAndWeight() { }

        public WeaponTransformationAndWeight(ObjectAndWeight toCopy)
            : base(toCopy)
        {
            // toCopy is cast to this type, and its weaponInfo reference is shared rather than
            // cloned.
            WeaponUpgradesList.WeaponTransformationAndWeight originalObject = toCopy as WeaponUpgradesList.WeaponTransformationAndWeight;
            this.weaponInfo = originalObject.weaponInfo;
        }

        public override string EditorDescription
        {
            get
            {
                // Shows the flag name, or <None> when there is no weapon info or flag.
                return $"WP TR => {(weaponInfo != null && weaponInfo.weaponFlag != null ? weaponInfo.weaponFlag.name : "<None>")}";
            }
        }

        public override bool IsMatch(string searchString)
        {
            // Every space-separated term must occur in the weapon flag name, ignoring case; for
            // example, "fire scy" matches only names containing both terms. An entry without
            // weapon info or flag matches any search.
            string[] split = searchString.Split(' ');
            for (int i = 0; i < split.Length; ++i)
            {
                if (weaponInfo != null && weaponInfo.weaponFlag != null && weaponInfo.weaponFlag.name.IndexOf(split[i], StringComparison.OrdinalIgnoreCase) < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    [Serializable]
    public class WeaponTransformationLevelInfo
    {
        public RandomList possibleWeapon;
        /// <summary>
        /// Defaults to (1, 1).
        /// </summary>
        public Vector2Int minMaxNode = Vector2Int.one;
    }
}
