/*
 * Holds the trigger name and action lists that GPEExpressoMachineBehaviour uses when pressed.
 */
using Magic.Helpers;
using Magic.RoomEditor;
using UnityEngine;

public class GPEExpressoMachineData : GameData
{
    [Space]
    public string animTake = "Take";
    public GameAction[] toDoOnTake;
    public GameAction[] toDoOnTakeOnPlayer;
}
