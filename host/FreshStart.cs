using Unity.Cloud.UserReporting.Plugin;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The game's statics as a new process has them, so that what one boot left there (a pause, a
    /// cut input, the HUD lists of its destroyed objects, the report client of its data folder)
    /// does not reach the next boot. The engine stand-ins clear their own in EngineLoop.Reset.
    /// </summary>
    public static class FreshStart
    {
        public static void Statics()
        {
            UnityUserReporting.Reset();
            LoadScheduler.Reset();
            // The level descriptors loaded last, which the next boot's run data would extend in their stead.
            Magic.Packages.MagicLoading.Runtime.Loading.ResourceLoader.UnloadAll();
            PauseManager.ResumeGame();
            Time.timeScale = 1f;
            DAPauseManager.menuInputActivated = false;
            InputHandlerHelper.NoInput = false;
            UIObjectsList.availableLifeBars.Clear();
            UIObjectsList.availableManaBars.Clear();
            UIObjectsList.availableWeaponInfo.Clear();
            UIObjectsList.availableCurrencyInfo.Clear();
            UIObjectsList.uiAnima.Clear();
            UIObjectsList.statuUIManagers.Clear();
            UIObjectsList.additionalWeaponsUI.Clear();
        }
    }
}
