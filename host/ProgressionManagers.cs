using UnityEngine;

namespace Host
{
    /// <summary>
    /// The managers of curses, permanent upgrades and difficulty, with the data that their scene
    /// object sets, as the game's managers object holds them.
    /// </summary>
    public static class ProgressionManagers
    {
        public static GameObject Build()
        {
            ProgressionData.Register();
            GameObject managers = new GameObject("ProgressionManagers");
            if (GlobalDataModifierManager.singleton == null)
            {
                managers.AddComponent<GlobalDataModifierManager>();
            }
            managers.AddComponent<CursesManager>().generationSettings = ProgressionData.TreeSettings;
            managers.AddComponent<PermanentUpgradesManager>().upgradeList = ProgressionData.Upgrades;
            managers.AddComponent<DifficultySystemManager>().data = ProgressionData.Difficulties;
            return managers;
        }
    }
}
