/*
 * Matches curse-unlock events through six conditions joined by short-circuit AND: curse type,
 * rarity, node type, branch name, bonus status and curse id. Rarity and id come from the unlock
 * descriptor, while type, node type and branch name come from the unlocked curse node.
 */
using Magic.Gameplay.GameRunEvents;
using System;

public class UnlockCurseGameRunEventFilterData : GameRunEventFilterData
{
    public CheckCurseType checkCurseType = new CheckCurseType();
    public CheckCurseRarity checkCurseRarity = new CheckCurseRarity();
    public CheckCurseNodeType checkCurseNodeType = new CheckCurseNodeType();
    public CheckStringList checkGroupCurseName = new CheckStringList();
    public CheckStringList checkCurseId = new CheckStringList();
    public bool checkIsBonusCurse;
    /// <summary>
    /// Compared with the event's bonus flag only when checkIsBonusCurse is set; e.g. isBonus true
    /// with a non-bonus unlock fails.
    /// </summary>
    public bool isBonus = true;

    protected override Type EventType => typeof(UnlockCurseGameRunEvent);

    [Serializable]
    public class CheckCurseRarity : CheckEnum<CursesList.CurseDescriptor.CurseRarity> { }
    [Serializable]
    public class CheckCurseType : CheckEnum<CursesManager.CurseTreeNode.CurseType> { }
    [Serializable]
    public class CheckCurseNodeType : CheckEnum<CursesManager.CurseTreeNode.NodeType> { }

    public override bool IsEventValid(GameRunEvent evt)
    {
        UnlockCurseGameRunEvent unlockCurseEvt = evt as UnlockCurseGameRunEvent;
        if (unlockCurseEvt == null) return false;

        // Each ternary on unlockedCurse counts a missing node as passing its check, so an unlock
        // without a node is judged only on rarity, bonus status and id.
        return (unlockCurseEvt.unlockedCurse != null ? checkCurseType.IsValid(unlockCurseEvt.unlockedCurse.curseType) : true) && 
            checkCurseRarity.IsValid(unlockCurseEvt.unlockDescriptor.rarity) && 
            (unlockCurseEvt.unlockedCurse != null ? checkCurseNodeType.IsValid(unlockCurseEvt.unlockedCurse.nodeType) : true) &&
            (unlockCurseEvt.unlockedCurse != null ? checkGroupCurseName.IsValid(unlockCurseEvt.unlockedCurse.GetBranchName()) : true) &&
            (checkIsBonusCurse ? (checkIsBonusCurse && (isBonus == unlockCurseEvt.isBonusCurse)) : true) && 
            checkCurseId.IsValid(unlockCurseEvt.unlockDescriptor.CurseDescriptorIndex);
    }
}
