/*
 * Designer settings for a weapon chest: actions for break, switch, close and weapon change, plus
 * run-modeler override permission.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class UnlockComboTriggerData : GameData {
    public GameAction[] toDoOnBreak;
    public GameAction[] toDoOnSwitch;
    public GameAction[] toDoOnClose;
    public GameAction[] toDoOnChange;

    public MagicAsset tutorialUI;
    public float openUIDelay = 1f;

    public bool canBeOverrideByRunModeler = true;
}
