namespace Magic.Gameplay
{
    /// <summary>
    /// The condition of an achievement; AchievementManager unlocks it once it is completed.
    /// </summary>
    public abstract class Achievement : GameData
    {
        public abstract bool CheckIsCompleted();

        public abstract void SetAchievementComplete();

        /// <summary>
        /// Forgets the progress; an achievement that keeps progress hides this with its own Reset.
        /// </summary>
        public virtual void Reset()
        {
        }
    }
}
