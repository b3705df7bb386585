/*
 * At startup initialises the Steam platform layer, then adds a Steam achievement checker and
 * registers it with AchievementManager.
 */
using UnityEngine;
using MagicPlatformSteam;

public class PlatformManagerLoader : MonoBehaviour
{
    void Start()
    {
        PlatformManagerSteam.Init();

        AchievementCheckerSteam steamAchievementChecker = gameObject.AddComponent<AchievementCheckerSteam>();
        SingletonNoEdit<AchievementManager>.singleton.Checker = steamAchievementChecker;
    }
}
