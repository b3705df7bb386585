using System;
using Magic.Helpers;
using MagicPlatform;
using Steamworks;

/// <summary>
/// Starts the Steam client for the game's app and shuts it down when the game quits. A failed
/// start leaves isLoaded false, so the Steam services stay off.
/// </summary>
public class LoaderSteam : PlatformLoader
{
    // Steam app id placeholder, set the real id here
    private const uint SteamAppId = 0;

    public void Load()
    {
        if (isLoaded)
            return;

        try
        {
            SteamClient.Init(SteamAppId);
            isLoaded = SteamClient.IsValid;
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogError("can't init steam " + e.Message);
            isLoaded = false;
        }
    }

    void OnApplicationQuit()
    {
        if (!isLoaded)
            return;

        SteamClient.Shutdown();
        isLoaded = false;
    }
}
