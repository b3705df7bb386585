/*
 * Holds the tuning for generating the curse tree: per-branch size and depth, how many danger
 * curses to place and at which levels, level-shift chances, visual variant counts and branch
 * colours. The HandleInt fields are read through GetValue with the first player's controller, or
 * null when no player exists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CursesTreeGenerationData : GameData
{
    [Serializable]
    public class CurseMainBranchSettings
    {
        public string branchName;
        /// <summary>
        /// Branch direction, limited to -1, 0 or 1 by the inspector range.
        /// </summary>
        [Range(-1, 1)] public int direction;
        public int curseCount = 10;
        public int mainPathdepth = 6;
        public int maxSubBranchDepth = 7;
    }

    public List<CurseMainBranchSettings> curseMainBranchSettings;

    public Vector2Int linkBetweenBranch = Vector2Int.up;

    // Number of curse that give player danger
    public HandleInt minDangerCurseCountHandle = new HandleInt(8, "MinDangerCurseCount", typeof(CursesTreeGenerationData));
    public int GetMinDangerCurseCount() => minDangerCurseCountHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller);

    public HandleInt maxDangerCurseCountHandle = new HandleInt(13, "MaxDangerCurseCount", typeof(CursesTreeGenerationData));
    public int GetMaxDangerCurseCount() => maxDangerCurseCountHandle.GetValue(PlayerSpawner.GetFirstPlayer()?.controller);

    public int dangerMinLevel = 1;
    public int dangerMaxLevel = 6;
    public Vector2Int minMaxDangerCurseByLevel = new Vector2Int(1, 2);

    /// <summary>
    /// Default 0; its use is outside this data class.
    /// </summary>
    public HandleInt dangerChoiceCountHandle = new HandleInt(0, "DangerChoiceCountHandle",typeof(CursesTreeGenerationData));
    /// <summary>
    /// Read by the card selection UI as the number of danger picks required after each bonus, 1 by
    /// default.
    /// </summary>
    public HandleInt playerMinDangerTakeHandle = new HandleInt(1, "MinDangerTake",typeof(CursesTreeGenerationData));

    /// <summary>
    /// Percent chances from 0 to 100, as the inspector range sets.
    /// </summary>
    [Range(0, 100)] public float lowerLevelChance = 25;
    [Range(0, 100)] public float higherLevelChance = 25;

    public int nodeVisualVariantCount = 5;
    public int nodeUnlockVisualVariantCount = 5;

    public Color[] branchColor;
    public Color[] branchBackgroundColor;

    public float angleVariation = 10;
}
