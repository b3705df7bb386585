/*
 * Data for a check quest: the CheckElements to test, how their results combine, and whether the
 * quest may register to game-run events. It creates CheckQuestContract instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class CheckQuestContractData : QuestContractData
{
    [System.Serializable]
    public enum ECheckType
    {
        AND,
        OR
    }
    public List<CheckElement> toCheck = new List<CheckElement>();
    public ECheckType checkType;
    public bool canRegisterToEvent;
    public override QuestContract CreateInstance()
    {
        return new CheckQuestContract(this);
    }

    /// <summary>
    /// Stops early: OR returns true at the first fulfilled element, and AND returns false at the
    /// first unfulfilled one. An empty list gives true for AND and false for OR.
    /// </summary>
    public bool IsFullfilled()
    {
        foreach (CheckElement check in toCheck)
        {
            bool elementState = check.IsFullfilled();
            if (elementState && checkType == ECheckType.OR)
            {
                return true;
            }
            else if (!elementState && checkType == ECheckType.AND)
            {
                return false;
            }
        }
        return checkType == ECheckType.AND;
    }
}
