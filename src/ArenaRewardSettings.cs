using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;

/// <summary>
/// The reward of an arena: the collectible spawned when it is cleared, what runs on its
/// spawning, and by difficulty what the reward does when broken.
/// </summary>
public class ArenaRewardSettings : SingletonSerializedScriptableObject<ArenaRewardSettings>
{
    [Serializable]
    public class OverrideReceiveDamageActions
    {
        [ArenaDifficulty]
        public int difficulty;

        public OnReceiveDamageActionGroup linkedReceiveDamageGroup;
    }

    public MagicAsset mainRewardCollectible = new MagicAsset();

    public GameAction[] gameActionsWhenSpawningReward = new GameAction[0];

    public List<OverrideReceiveDamageActions> overrideReceiveDamage = new List<OverrideReceiveDamageActions>();

    /// <summary>
    /// Null when no entry has this difficulty.
    /// </summary>
    public OverrideReceiveDamageActions GetOverrideReceiveDamage(int difficulty)
    {
        return overrideReceiveDamage.Find(entry => entry.difficulty == difficulty);
    }
}
