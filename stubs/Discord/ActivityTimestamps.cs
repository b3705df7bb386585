// Stand-in for the Discord Game SDK: the start and end of an activity, in Unix seconds.
namespace Discord
{
    public struct ActivityTimestamps
    {
        public long Start;
    }
}
