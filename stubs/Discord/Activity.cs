// Stand-in for the Discord Game SDK: the rich-presence activity that the game shows.
namespace Discord
{
    public struct Activity
    {
        public string State;
        public ActivityTimestamps Timestamps;
    }
}
