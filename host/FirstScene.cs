using Magic.Helpers;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Host
{
    /// <summary>
    /// The objects that the game's first scene holds, with the fields that the scene sets.
    /// </summary>
    public static class FirstScene
    {
        public static void Build()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";

            GameObject events = new GameObject("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule));

            GameObject boot = new GameObject("Boot");
            boot.AddComponent<SingletonScriptableInit>().toInit = new FlagToPooledList[0];
            boot.AddComponent<AchievementManager>();
            boot.AddComponent<PlatformManagerLoader>();

            GameObject reporting = new GameObject("UserReporting");
            reporting.AddComponent<UserReportingConfigureOnly>();
            reporting.AddComponent<UserReportingScript>();
        }
    }
}
