/*
 * A challenge that scores only when the run ends, asking its end-check data for points; any other
 * data type scores 0.
 */
using System;

namespace Magic.Gameplay.GameRun.Challenges
{
    [Serializable]
    public abstract class EndCheckEndOfGameRunChallenge : EndOfGameRunChallenge
    {
        protected EndCheckEndOfGameRunChallenge(EndOfGameRunChallengeData data) : base(data)
        {
        }

        public override void OnRunEnd()
        {
            totalValue = Data is EndCheckEndOfGameRunChallengeData endCheckData ? endCheckData.GetPoints() : 0;
        }
    }
}
