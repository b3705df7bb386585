namespace Magic.Gameplay.GameRun.Challenges
{
    /// <summary>
    /// A challenge whose points are counted once, when the run ends.
    /// </summary>
    public abstract class EndCheckEndOfGameRunChallengeData : EndOfGameRunChallengeData
    {
        public abstract int GetPoints();
    }
}
