/*
 * Game action that marks a named achievement complete and has the achievement manager check it,
 * but only when it is a GameRunEventAchievement.
 */
using Magic.Gameplay;

using UnityEngine;

public class UnlockAchievementGameAction : GameAction
{
    public string achName;

    public override void Action(MonoBehaviour actionCaller)
    {
        var achievement = AchievementList.Instance.GetAchievement(achName);
        
        var gameRunAch = achievement.achievement as GameRunEventAchievement;
        if (gameRunAch != null)
        {
            gameRunAch.SetAchievementComplete();
            AchievementManager.singleton.CheckAchievement(achievement);
        }
    }
}
