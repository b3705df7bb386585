/*
 * Holds the settings MoneyManager reads: per-world totals and sublevel counts looked up by level
 * index, luck-priced bonus options, GPE prefabs with their values, the coin prefab, and the curves
 * setting bonus and GPE chances.
 */
using System;
using System.Collections.Generic;
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class MoneyManagerData : GameData
{
    [Serializable]
    public class BonusMoney
    {
        public int luckPrice = 10;
        public int moneyBonusValue = 50;
    }

    [Serializable]
    public class MoneyPerWorld
    {
        public int levelIndex;
        public int minSubLevelChoosed = 1; 
        public int maxSubLevelChoosed = 3;
        public Vector2 moneyPerWorld = new Vector2(10, 30);
        public Vector2 nbEnemiesPerSubLevel = new Vector2(1, 5);
        public Vector2 randomOffsetMoneyPerSubLevel = new Vector2(0, 0);
        public int minMoneyStackValue = 5;
        public List<LevelChunkData> excludesChunks = new List<LevelChunkData>();
    }

    [Serializable]
    public class MoneyGPE
    {
        public MagicAsset prefabToLoad;
        public int moneyValue = 10;
    }

    public MagicAsset uniqueMoneyPrefab;
    
    public List<MoneyPerWorld> moneyPerWorlds = new List<MoneyPerWorld>();

    /// <summary>
    /// Maps current luck to bonus chance; by default 0.1 at luck 0, rising linearly to 0.8 at luck
    /// 50.
    /// </summary>
    public AnimationCurve chanceToHaveBonusMoney = AnimationCurve.Linear(0, 0.1f, 50, 0.8f);
    public List<BonusMoney> bonusMoneyPossibilities = new List<BonusMoney>();

    public EjectionData ejectionOnMoneyGPESpawnedData;
    public AnimationCurve chanceToHaveMoneyGPEDependingOnValue = AnimationCurve.Linear(0, 0, 50, 0.8f);
    
    public List<MoneyGPE> differentMoneyGPEs = new List<MoneyGPE>();
    public List<GameAction> onEnemyMoneyDeathActions = new List<GameAction>();

    /// <summary>
    /// Returns the first entry whose levelIndex matches, or null, which MoneyManager treats as no
    /// money for that world.
    /// </summary>
    public MoneyPerWorld GetMoneyPerWorldData(int currentWorldLevelIndex)
    {
        foreach (MoneyPerWorld moneyPerWorld in moneyPerWorlds)
        {
            if (moneyPerWorld.levelIndex == currentWorldLevelIndex)
            {
                return moneyPerWorld;
            }
        }

        return null;
    }
}
