/*
 * Achievement completed by a game run event. CheckRecievedEvent is subscribed by
 * DA_AchievementManagerHelper. It tests each incoming event against eventFilters using
 * filterBehavior. On a pass it sets hasPassedFilters and asks AchievementManager to check the
 * achievement by myAchUniqueName. CheckIsCompleted calls the CheckSave hook and then reports the
 * flag, which only Reset clears.
 */
using System.Collections.Generic;
using GPE.Poppy;
using Magic.Gameplay;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.GameRunEvents.Actions;
using Magic.Helpers;
using UnityEngine;

public class GameRunEventAchievement : Achievement
{
    [GameRunEventAttribute] public string eventName;
    protected bool hasPassedFilters = false;

    public string myAchUniqueName = "";

    /// <summary>
    /// Decides how the results of the individual filters combine. The default is Or.
    /// </summary>
    public GameRunEventFilterData.EFilterBehavior filterBehavior = GameRunEventFilterData.EFilterBehavior.Or;
    public List<GameRunEventFilterData> eventFilters = new List<GameRunEventFilterData>();

    public override bool CheckIsCompleted()
    {
        this.CheckSave();
        return hasPassedFilters;
    }

    public virtual void CheckRecievedEvent(GameRunEvent evt)
    {
        if (GameRunEventUtils.ValidateFilters(evt, eventFilters, filterBehavior))
        {
            hasPassedFilters = true;
            // Uses myAchUniqueName, which the helper's registration fills in. Until then it holds
            // an empty string.
            AchievementManager.singleton.CheckAchievement(myAchUniqueName);
        }
        else if (SingletonNoEdit<DA_AchievementManagerHelper>.singleton.showDebugMessages)
        {
            MagicDebug.DebugLogError("Achievement : event did not pass filters for ach " + myAchUniqueName);
        }
    }

    public void Reset()
    {
        hasPassedFilters = false;
    }

    public override void SetAchievementComplete()
    {
        hasPassedFilters = true;
    }

    /// <summary>
    /// Empty here. It runs before each completion check, so derived types can set hasPassedFilters
    /// from saved data.
    /// </summary>
    public virtual void CheckSave(){}
}
