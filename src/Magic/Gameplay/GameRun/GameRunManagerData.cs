using System;
using System.Collections.Generic;
using Magic.Gameplay.GameRun.Challenges;

namespace Magic.Gameplay.GameRun
{
    /// <summary>
    /// The challenges scored at the end of a run and the reward gauges their points fill, one after
    /// the other.
    /// </summary>
    public class GameRunManagerData : GameData
    {
        [Serializable]
        public class CollectibleReward
        {
            public int CollectibleType;
            public int CollectibleNumber;
        }

        [Serializable]
        public class RewardGauge
        {
            public int RequiredPoints;
            public List<CollectibleReward> Rewards = new List<CollectibleReward>();
        }

        public List<EndOfGameRunChallengeData> endOfRunChallenges = new List<EndOfGameRunChallengeData>();
        public List<RewardGauge> EndRunRewardGauges = new List<RewardGauge>();
    }
}
