/*
 * Defines the conditions a check quest evaluates. CheckElement is the base: IsFullfilled tests the
 * current game state, and HasEventToListen with GetEventToListen name the game-run event types
 * whose arrival should trigger a re-check. CheckGroup nests elements under AND or OR and merges
 * its children's event names. FloatValueCheck and IntValueCheck compare a number to a threshold.
 * The concrete checks read collectible counts, player health, global flags, dialog read state, the
 * current date and active renovator data.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class CheckElement
{
    public abstract bool IsFullfilled();
    /// <summary>
    /// By default an element reports no events, so CheckQuestContract does not register anything
    /// for it.
    /// </summary>
    public virtual bool HasEventToListen()
    {
        return false;
    }
    public virtual List<string> GetEventToListen()
    {
        return null;
    }
}

[System.Serializable]
public class CheckGroup : CheckElement
{
    public List<CheckElement> toCheck = new List<CheckElement>();
    public CheckQuestContractData.ECheckType checkType;

    /// <summary>
    /// Uses the same early-exit rule as CheckQuestContractData: an empty group is true under AND
    /// and false under OR.
    /// </summary>
    public override bool IsFullfilled()
    {
        foreach (CheckElement check in toCheck)
        {
            bool elementState = check.IsFullfilled();
            if (elementState && checkType == CheckQuestContractData.ECheckType.OR)
            {
                return true;
            }
            else if (!elementState && checkType == CheckQuestContractData.ECheckType.AND)
            {
                return false;
            }
        }
        return checkType == CheckQuestContractData.ECheckType.AND;
    }

    /// <summary>
    /// True even when no child has events; GetEventToListen then returns an empty list.
    /// </summary>
    public override bool HasEventToListen()
    {
        return true;
    }
    public override List<string> GetEventToListen()
    {
        // A new list is built on each call, and nested groups add their children's names
        // recursively. Duplicate names are kept.
        List<string> listenedEvents = new List<string>();
        for (int i = 0; i < toCheck.Count; i++)
        {
            if (toCheck[i].HasEventToListen())
               listenedEvents.AddRange(toCheck[i].GetEventToListen());
        }
        return listenedEvents;
    }
}

[System.Serializable]
public class FloatValueCheck
{
    [System.Serializable]
    public enum ECheckType
    {
        EQUALS,
        SUPERIOR,
        INFERIOR
    }

    public float wantedCount = 1;
    public ECheckType checkType;

    public bool IsFullfilled(float amount)
    {
        switch (checkType)
        {
            case ECheckType.EQUALS:
                // Exact float equality, so a value such as 2.9999 does not equal 3.
                return amount == wantedCount;
            case ECheckType.INFERIOR:
                return amount < wantedCount;
            case ECheckType.SUPERIOR:
                // SUPERIOR is inclusive here: amount 1 against wantedCount 1 passes.
                return amount >= wantedCount;
            default:
                return false;
        }

    }
}
[System.Serializable]
public class IntValueCheck
{
    [System.Serializable]
    public enum ECheckType
    {
        EQUALS,
        SUPERIOR,
        INFERIOR,
        SUPERIOR_OR_EQUALS,
        INFERIOR_OR_EQUALS
    }

    public int wantedCount = 1;
    public ECheckType checkType;

    public bool IsFullfilled(int amount)
    {
        switch (checkType)
        {
            case ECheckType.EQUALS:
                return amount == wantedCount;
            case ECheckType.INFERIOR:
                return amount < wantedCount;
            case ECheckType.SUPERIOR:
                // Strict here, unlike FloatValueCheck: amount 1 against wantedCount 1 fails, and
                // SUPERIOR_OR_EQUALS covers that case.
                return amount > wantedCount;
            case ECheckType.INFERIOR_OR_EQUALS:
                return amount <= wantedCount;
            case ECheckType.SUPERIOR_OR_EQUALS:
                return amount >= wantedCount;
            default:
                return false;
        }

    }
}

[System.Serializable]
public class CollectibleCheck: CheckElement
{
    [Collectible]
    public int collectibleType;
    public FloatValueCheck collectibleCountCheck = new FloatValueCheck();

    public override bool IsFullfilled()
    {
        // Passes 0 as the first argument to GetCollectibleCount and tests the returned count with
        // collectibleCountCheck.
        return collectibleCountCheck.IsFullfilled(PlayerData.instance.GetCollectibleCount(0, collectibleType));
    }
}
[System.Serializable]
public class PlayerHealthCheck : CheckElement
{
    public bool checkPercentage = true;
    public FloatValueCheck lifeValueCheck = new FloatValueCheck();

    public override bool IsFullfilled()
    {
        GenericControllerHealthManager healthManager=null;
        // If there is no first player, or its controller lacks the behavior, healthManager stays
        // null and the error below is logged.
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<GenericControllerHealthManager>(out healthManager);
        if (healthManager != null)
        {
            // With checkPercentage set, wantedCount is compared to LifeRatio; otherwise it is
            // compared to the raw CurrentLife.
            float value = checkPercentage ? healthManager.LifeRatio : healthManager.CurrentLife;
            return lifeValueCheck.IsFullfilled(value);
        }
        Magic.Helpers.MagicDebug.DebugLogError("No player with health manager avaiable.");
        return false;
    }
}
[System.Serializable]
public class GlobalFlagCheck : CheckElement
{
    public List<Flag> flags = new List<Flag>();
    public GlobalFlagsHandler.GlobalFlagType flagType = GlobalFlagsHandler.GlobalFlagType.GLOBAL;
    public string controllerType = "";
    public bool notPresent = false;

    /// <summary>
    /// Every flag must match. With notPresent false, each flag must be set; with notPresent true,
    /// each must be absent. An empty list passes.
    /// </summary>
    public override bool IsFullfilled()
    {
        for (int i = 0; i < flags.Count; i++)
        {
            if (SingletonMagic<GlobalFlagsHandler>.singleton.CheckFlag(flags[i], flagType, controllerType))
            {
                if (notPresent)
                    return false;
            }
            else
            {
                if (!notPresent)
                    return false;
            }

        }
        return true;
    }
}

[System.Serializable]
public class DialogReadCheck : CheckElement
{
    public DialogData dialogData;
    public bool isRead = true;

    public override bool IsFullfilled()
    {
        // The read state must be isRead; false when data or manager is missing.
        if(dialogData != null && DialogManager.singleton != null)
        {
            return DialogManager.singleton.IsDialogRead(dialogData) == isRead;
        }
        return false;
    }

    public override bool HasEventToListen()
    {
        return true;
    }
    public override List<string> GetEventToListen()
    {
        // The event name is the type's full name string, which CheckQuestContract passes to the
        // GameRunManager.
        return new List<string> { typeof(DialogReadGameRunEvent).ToString() };
    }
}


[System.Serializable]
public class BetweenDateCheck: CheckElement
{
    public bool isInBetween = true;

    public int startPeriodDay;
    public int startPeriodMonth;

    public int endPeriodDay;
    public int endPeriodMonth;

    private System.DateTime startTime;
    private System.DateTime endTime;
    public override bool IsFullfilled()
    {
        // An end month before the start month marks a period that wraps the year end, such as 1
        // December to 15 January.
        bool sillyPeriod = endPeriodMonth < startPeriodMonth;
        // Both bounds are built in the current year, and a day or month out of range makes the
        // DateTime constructor throw.
        startTime = new System.DateTime(System.DateTime.Now.Year, startPeriodMonth, startPeriodDay);
        endTime = new System.DateTime(System.DateTime.Now.Year, endPeriodMonth, endPeriodDay);
        bool outBetween = sillyPeriod || (System.DateTime.Now.DayOfYear < startTime.DayOfYear || System.DateTime.Now.DayOfYear > endTime.DayOfYear);
        if (sillyPeriod)
        {
            // For a wrapping period, today is outside only if it lies between the end and the
            // start. With 1 December to 15 January, 10 January (day 10) is inside because 10 > 15
            // is false, while 1 June (day 152) is outside because 152 < 335 and 152 > 15.
            outBetween = System.DateTime.Now.DayOfYear < startTime.DayOfYear && System.DateTime.Now.DayOfYear > endTime.DayOfYear;
        }
        if (isInBetween)
        {
           return !outBetween;
        }
        else
            return outBetween;
    }
}
[System.Serializable]
public class RenovatorDataActiveCheck : CheckElement
{
    public List<RenovatorData> renovatorDatas = new List<RenovatorData>();
    public int activateCount = 1;

    /// <summary>
    /// Counts the active entries and returns true as soon as activateCount is reached. At least one
    /// active entry is needed even when activateCount is 0 or less.
    /// </summary>
    public override bool IsFullfilled()
    {
        int count = 0;
        for (int i = 0; i < renovatorDatas.Count; i++)
        {
            if (SingletonNoEdit<RenovatorManager>.singleton.CheckRenovatorDataActive(renovatorDatas[i]))
            {
                count++;
                if(count>= activateCount)
                {
                    return true;
                }
            }
        }
        return false;
    }
}
