using System;
using UnityEngine;

/// <summary>
/// Hands unlocked achievements to a platform. Each call answers through its callback whether it
/// succeeded.
/// </summary>
public abstract class AchievementCheckerBase : MonoBehaviour
{
    public abstract void Init(Action<bool> initCallback);

    public abstract void Unlock(AchievementData achievement, Action<bool> unlockedCallback);

    public abstract void SendProgression(AchievementData achievement);
}
