// Stand-in for Facepunch.Steamworks: the Steam client in memory, started by Init and ended by Shutdown.
namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static uint AppId { get; private set; }

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            AppId = appid;
            IsValid = true;
        }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }
}
