/*
 * Records a curse unlock, built either from a curse tree node or from a descriptor alone.
 */
using Magic.Gameplay.GameRunEvents;
using UnityEngine;

/// <summary>  
/// <para>GameRunEvent when the player unlock a new curse</para>
/// </summary>  
public class UnlockCurseGameRunEvent : GameRunEvent
{
    public bool isBonusCurse;
    public CursesManager.CurseTreeNode unlockedCurse;
    public CursesList.CurseDescriptor unlockDescriptor;

    public UnlockCurseGameRunEvent(int value,CursesManager.CurseTreeNode treeNode, bool isBonus) : base(value) 
    {
        unlockedCurse = treeNode;
        isBonusCurse = isBonus;
        // A bonus unlock takes the node's Descriptor, otherwise its DangerDescriptor.
        unlockDescriptor = isBonus ?  treeNode.Descriptor : treeNode.DangerDescriptor;
    }

    public UnlockCurseGameRunEvent(int value, CursesList.CurseDescriptor descriptor, bool isBonus) : base(value)
    {
        // This overload has no tree node, so unlockedCurse stays null and the curse is only known
        // through unlockDescriptor.
        unlockedCurse = null;
        isBonusCurse = isBonus;
        unlockDescriptor = descriptor;
    }
}
