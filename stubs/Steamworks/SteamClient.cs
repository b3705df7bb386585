// Stand-in for Facepunch.Steamworks: the Steam client in memory; started by Init, signed in with the account the host gives.
namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static uint AppId { get; private set; }
        public static SteamId SteamId { get; private set; }
        public static string Name { get; private set; }

        /// <summary>True once started with an account signed in.</summary>
        public static bool IsLoggedOn => IsValid && SteamId.Value != 0;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            AppId = appid;
            IsValid = true;
        }

        /// <summary>The host signs an account in; there is none until it does.</summary>
        public static void SignIn(ulong steamId, string name)
        {
            SteamId = steamId;
            Name = name;
        }

        /// <summary>Every call of this stand-in answers at once, so no callback is ever pending.</summary>
        public static void RunCallbacks()
        {
        }

        public static void Shutdown()
        {
            IsValid = false;
        }
    }
}
