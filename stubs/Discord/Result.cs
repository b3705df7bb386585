// Stand-in for the Discord Game SDK: the result that a callback receives.
namespace Discord
{
    public enum Result
    {
        Ok = 0,
    }
}
