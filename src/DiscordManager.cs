/*
 * Mirrors game state as Discord rich presence. Start builds the Discord client and activity
 * manager and subscribes to level changes and splash screen load. Update pumps Discord callbacks
 * each frame, and OnDestroy undoes the subscriptions and disposes the client. A level change
 * rebuilds the activity from the current level name and run timer, while the splash screen first
 * clears the activity and rebuilds it only if clearing succeeds. An exception during setup or
 * callback pumping destroys the manager's game object.
 */
using DefaultNamespace.General;
using Discord;
using Magic.Helpers;

public class DiscordManager : SingletonNoEdit<DiscordManager>
{
    // Discord application id placeholder, set the real id here
    private const long DiscordApplicationId = 0;

    private Discord.Discord discord;
    private Discord.Activity activity;
    private ActivityManager activityManager;
    private bool selfRemove;

    private void Start()
    {
        try
        {
            // NoRequireDiscord asks the SDK not to demand a running Discord client; if creation
            // still throws, the catch below removes the manager.
            discord = new Discord.Discord(DiscordApplicationId, (ulong) CreateFlags.NoRequireDiscord);
            activityManager = discord.GetActivityManager();
            SingletonMagic<LevelManager>.singleton.onChangeLevel += UpdateDiscordActivity;
            SplashScreen.onSplashScreenLoad += UpdateDiscordActivityToMenu;
        }
        catch (System.Exception e)
        {
            MagicDebug.DebugLogError("can't init discord, removing manager" + e.Message +"\n"+ e.StackTrace);
            // Set before destruction so OnDestroy skips unsubscribing and disposing objects that
            // may never have been set up.
            selfRemove = true;
            MagicGameObject.DestroySelf(gameObject);
        }
    }
    
    private void Update()
    {
        try
        {
            discord.RunCallbacks();
        }
        catch (System.Exception e)
        {
            // Unlike Start, this path leaves selfRemove false, so OnDestroy still unsubscribes and
            // disposes the client.
            MagicDebug.DebugLogError("discord error, removing manager\n "+ e.Message +"\n"+ e.StackTrace);
            MagicGameObject.DestroySelf(gameObject);
        }
    }
    



    private void OnDestroy()
    {
        if (selfRemove) return;
        SingletonMagic<LevelManager>.singleton.onChangeLevel -= UpdateDiscordActivity;
        SplashScreen.onSplashScreenLoad -= UpdateDiscordActivityToMenu;
        discord.Dispose();
    }

    public void UpdateDiscordActivityToMenu()
    {
        activityManager.ClearActivity(HandleUpdateActivity);

        // Runs when Discord answers the clear request; the new activity is built only after a
        // successful clear.
        void HandleUpdateActivity (Result res)
        {
            if (res != Result.Ok)
            {
                MagicDebug.DebugLogError("Discord activity clear failed");
            }
            else
            {
                UpdateDiscordActivity();
            }
        }
    }
    
    public void UpdateDiscordActivity()
    {
        DALevelManagerData.DALevelInfo lvlInfo = DALevelManager.singleton.GetCurrentLevelInfo();
        var lvlName = "";
        if (lvlInfo != null)
        {
            lvlName = I2.Loc.LocalizationManager.GetTermTranslation(DALevelManager.Instance.data.GetLevelLocalizeName(DALevelManager.singleton.GetCurrentLevelInfo().levelName));
        }

        // A zero timer means no run is in progress, so the activity carries only the level name
        // and no elapsed time.
        if (DA_GameRunManager.singleton.CurrentRunTimer == 0)
        {
            activity = new Discord.Activity
            {
                State = lvlName,
            };
        }
        else
        {
            // Discord shows elapsed time from a Unix start time, so the run's start is rebuilt:
            // with 1000 s since the epoch now and a timer of 90.4, the start becomes 1000 - 90 =
            // 910.
            var startTimestamp = (long) (System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1)).TotalSeconds);
            startTimestamp -= UnityEngine.Mathf.RoundToInt((DA_GameRunManager.singleton.CurrentRunTimer));
            activity = new Discord.Activity
            {
                State = lvlName,
                Timestamps = { Start = startTimestamp }
            };
        }

        activityManager.UpdateActivity(activity, HandleUpdateActivity);
        
        void HandleUpdateActivity (Result res)
        {
            if (res != Result.Ok)
            {
                MagicDebug.DebugLogError("Discord activity update failed");
            }
        }
    }
}
