// Stand-in for the Discord Game SDK: keeps the activity that the game sets; the callbacks answer Ok on the client's next RunCallbacks.
namespace Discord
{
    public class ActivityManager
    {
        public delegate void UpdateActivityHandler(Result result);
        public delegate void ClearActivityHandler(Result result);

        private readonly Discord discord;

        internal ActivityManager(Discord discord)
        {
            this.discord = discord;
        }

        /// <summary>The activity shown now, null when cleared; a read-back of what the game set.</summary>
        public Activity? CurrentActivity { get; private set; }

        public void UpdateActivity(Activity activity, UpdateActivityHandler callback)
        {
            CurrentActivity = activity;
            discord.Queue(() => callback?.Invoke(Result.Ok));
        }

        public void ClearActivity(ClearActivityHandler callback)
        {
            CurrentActivity = null;
            discord.Queue(() => callback?.Invoke(Result.Ok));
        }
    }
}
