// Stand-in for the Discord Game SDK: how the client is created.
namespace Discord
{
    public enum CreateFlags
    {
        NoRequireDiscord = 1
    }
}
