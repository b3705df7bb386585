/*
 * Achievement checker with no platform behind it. Init and Unlock report success to their
 * callbacks at once, and progression is ignored, so achievement flows run without Steam.
 */
using System;
using Magic.Helpers;
using UnityEngine;
using Steamworks;
using Steamworks.Data;

public class DA_AchievementCheckerEditor : AchievementCheckerBase
{
    public override void Init(Action<bool> initCallback)
    {
        if (initCallback != null)
            initCallback(true);
    }

    public override void SendProgression(AchievementData _achievement)
    {
        
    }

    public override void Unlock(AchievementData achievement, Action<bool> unlockedCallback)
    {
        if (unlockedCallback != null)
            unlockedCallback(true);
    }
}
