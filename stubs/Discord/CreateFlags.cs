// Stand-in for the Discord Game SDK: how the client is created.
namespace Discord
{
    public enum CreateFlags
    {
        Default = 0,
        NoRequireDiscord = 1
    }
}
