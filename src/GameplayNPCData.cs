/*
 * Inspector settings for GameplayNPC: the names of its near and menu UI modules, the action lists
 * run when the player comes near, leaves, interacts, validates or cancels, and the dialogs that
 * may play after the menu closes.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class GameplayNPCData : GameData
{
    [Header("Events")]
    public string nearUiModuleName;
    public bool displayInstant = false;
    public bool hideInstant = false;
    [Space]
    public List<GameAction> onNearActions = new List<GameAction>();
    public List<GameAction> onLeaveActions = new List<GameAction>();
    public List<GameAction> onTriggerActions = new List<GameAction>();

    [Header("Menu")]
    public string menuModuleName;
    [Space]
    public List<GameAction> onValidateMenuActions = new List<GameAction>();
    public List<GameAction> onCancelMenuActions = new List<GameAction>();

    /// <summary>
    /// Seconds between the end of the pre-menu dialog and the menu opening.
    /// </summary>
    public float openMenuDelay = 0.5f;

    public List<QuestDialogData> afterMenuQuestDialogs = new List<QuestDialogData>();

    /// <summary>
    /// After the menu closes, one of these is drawn from only when no quest dialog can be selected;
    /// the menu result picks which.
    /// </summary>
    public RandomListContainer onValidateAfterMenuRandomDials = new RandomListContainer();
    public RandomListContainer onCancelAfterMenuRandomDials = new RandomListContainer();
}
