using Magic.Helpers;

namespace Magic.Gameplay.GameRun.Challenges
{
    /// <summary>
    /// A challenge scored at the end of a run; each run gets its own instance from CreateInstance.
    /// </summary>
    public abstract class EndOfGameRunChallengeData : GameData
    {
        [I2Term] public string challengeLocName;
        [I2Term] public string challengeLocDesc;

        public abstract EndOfGameRunChallenge CreateInstance(EndOfGameRunChallengeData data);
    }
}
