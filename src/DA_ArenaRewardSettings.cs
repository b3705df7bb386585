/*
 * Arena reward settings with pools for additional rewards: a named table of RandomRewardInfo
 * entries with chances, and a curve that maps the number of failed tries to the chance of granting
 * an additional reward. Instance returns the shared ArenaRewardSettings asset cast to this type,
 * so it is null if that asset is of another type.
 */
using System;
using System.Collections.Generic;
using Sirenix.Serialization;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class DA_ArenaRewardSettings : ArenaRewardSettings
{
 public new static DA_ArenaRewardSettings Instance => SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance as DA_ArenaRewardSettings;

 public RandomListContainer bossRewards = new RandomListContainer();
 public RandomListContainer miniBossRewards = new RandomListContainer();
 /// <summary>
 /// At 0 failures the curve gives 0.25; at 10 failures it gives 0.9.
 /// </summary>
 public AnimationCurve probabilityOverFails = new AnimationCurve(new Keyframe(0, 0.25f), new Keyframe(10, 0.9f));
 public HandleFloat probabilityBonus = new HandleFloat(0, "Add. Rewards Probability bonus", typeof(DA_ArenaRewardSettings));
 
 [Serializable]
 public class RandomRewardInfo
 {
  [Range(0, 1f)]
  public float chance;
  public MagicAsset assetRef;
  public GameAction[] onRewardOpen;
 }
 
 public class CustomDictionnaryStringRandomReward : Dictionary<string, RandomRewardInfo>
 {
 }
 public CustomDictionnaryStringRandomReward RandomRewardRepartition = new CustomDictionnaryStringRandomReward();
 public int ritualEndArenaAnimIndex = 1;
 
 private float summChance = 0;
 
 public bool canCancelRitual = false;
 /// <summary>
 /// Adds every entry's chance into summChance, starting from zero so repeated calls don't
 /// accumulate.
 /// </summary>
 public void ComputeRandomChance()
 {
  summChance = 0;
  
  foreach (var rewardInfo in RandomRewardRepartition.Values)
  {
   summChance += rewardInfo.chance;
  }
 }
}
