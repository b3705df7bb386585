/*
 * Holds, per weapon flag, a tree of transformation levels. Each level has an in-game name, an
 * upgrade and its own next possible transformations, and a weapon's root entry is found by its
 * flag.
 */
using Magic;
using System;
using System.Collections.Generic;
using CYVATRA.InspectorDisplay;
using UnityEngine;
using Magic.Helpers;
using Sirenix.Serialization;

public class WeaponTransformationData : SerializedGameData
{
    [Serializable]
    public class WeaponTransformationInfo
    {
        public Flag weaponFlag;
        /// <summary>
        /// Each level can branch into several next levels, forming a tree under this weapon.
        /// </summary>
        public List<WeaponTransformLevelInfo> nextLevelTransform = new List<WeaponTransformLevelInfo>();
    }

    [Serializable]
    public class WeaponTransformLevelInfo
    {
        public string name;
        [I2Term]
        public string ingameName;
        public WeaponUpgradesList.UpgradeInfo upgrade = new WeaponUpgradesList.UpgradeInfo();
        public List<WeaponTransformLevelInfo> nextLevelTransform = new List<WeaponTransformLevelInfo>();
    }

    /// <summary>
    /// Skipped by Unity serialization but serialized through Odin.
    /// </summary>
    [NonSerialized, OdinSerialize]
    public List<WeaponTransformationInfo> weaponInfo;

    public WeaponTransformationInfo GetWeaponTransformInfo(Flag weaponFlag)
    {
        // Linear scan that returns the first entry whose flag equals the argument, or null if none
        // does.
        for (int i = 0; i < weaponInfo.Count; ++i)
        {
            if (weaponInfo[i].weaponFlag == weaponFlag)
            {
                return weaponInfo[i];
            }
        }
        return null;
    }
}
