using UnityEngine;

namespace Host
{
    /// <summary>
    /// The progression data of the first scene's managers that a started slot runs with: the
    /// player's first spawn in a new slot generates the curse tree, and applying a slot hands the
    /// upgrades and difficulties to their managers. The other managers a slot reaches come with
    /// the run (RunScene.AddManagers).
    /// </summary>
    public static class SaveSlotsManagers
    {
        public static void AddManagers(GameObject managers)
        {
            ProgressionData.Register();
            Ensure<CursesManager>(managers).generationSettings = ProgressionData.TreeSettings;
            Ensure<PermanentUpgradesManager>(managers).upgradeList = ProgressionData.Upgrades;
            Ensure<DifficultySystemManager>(managers).data = ProgressionData.Difficulties;
        }

        private static T Ensure<T>(GameObject managers) where T : Component
        {
            T component = managers.GetComponent<T>();
            return component ? component : managers.AddComponent<T>();
        }
    }
}
