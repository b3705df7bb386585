/*
 * Runs an NPC that offers the curse menu. The first time a player comes near, it plays its appear
 * animation and runs onGPEAppear. Interacting opens the pause menu's curse panel with an index
 * built from the level seed, the room's graph index and the level index. On close, a cancel
 * re-arms the input listener and keeps the reroll history for the next opening. A confirm disables
 * further interaction, runs the curse actions on the caller with or without malus, and plays the
 * disappear animation.
 */
using DefaultNamespace;
using DefaultNamespace.General;
using Magic.RoomEditor;
using UnityEngine;

public class CurseGiverInputBehaviour : GameplayNPC<CurseGiverData>, IOnAwake, IOnEnable, IOnDisable
{
    public enum CurseSelectionType
    {
        Random,
        Selection
    }
    
    public CurseSelectionType curseSelectionType = CurseSelectionType.Random;
    public Animator animator;
    public int curseType = -1;

    public GameAction[] onGPEAppear;
    public GameAction[] onTriggerActions;
    public GameAction[] onCloseMenu;
    public GameAction[] onTakeCurse;
    public GameAction[] onTakeCurseWithMalus;
    
    private int levelIndex;
    private bool activate;
    private UserControllableSimple lastCaller;
    private CursesList.CurseRerollInfo lastReroll;
    
    /// <summary>
    /// After a confirmed choice the input listener is not reactivated.
    /// </summary>
    protected override bool ReactivateInputListenerWhenDone => !HasValidateMenu;

    protected PauseMenu MenuModule => base.MenuModule as PauseMenu;

    public void OnAwake()
    {
        activate = false;
        lastReroll = null;
    }

    public override void OnEnableBehavior()
    {
        base.OnEnableBehavior();
        if (DALevelManager.singleton)
        {
            levelIndex = DALevelManager.Instance.GetCurrentLevelIndex();
        }
        // Re-enabling an NPC that has appeared and can still be used skips the appear animation.
        if(activate && CanInteractWith)
            animator.Play("Idle");
    }

    protected override void OnNearNPC(GameObject obj, Collider2D col)
    {
        base.OnNearNPC(obj, col);
        // Appearance happens once; activate is reset only in OnAwake.
        if(activate)
            return;
        activate = true;
        animator.SetTrigger("Appear");
        onGPEAppear?.Execute(this);
    }

    protected override void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        base.DisplayNPCMenu(userCtrl);
        lastCaller = userCtrl;
        // Passing lastReroll lets a reopened menu continue the reroll history from a cancelled
        // session.
        MenuModule.OpenCurseMenu(GetRandomIndex(), OnMenuCloseSpecificCallback, true, lastReroll);
    }

    /// <summary>
    /// E.g. level seed 100, room index 3 and level index 2 give 105; a missing LevelManager or room
    /// contributes 0.
    /// </summary>
    protected virtual int GetRandomIndex()
    {
        int randomIndex = LevelManager.singleton ? LevelManager.singleton.GetCurrentLevelSeed() : 0;
        RoomData roomData = RoomHandler.GetRoomFromPosition(controller.transform.position, null);
        return (roomData == null ? 0 : roomData.runtimeIndexInGraph) + randomIndex + levelIndex;
    }

    protected override void OnMenuClose()
    {
        base.OnMenuClose();
    }
    
    void OnMenuCloseSpecificCallback(bool cancel, bool hasMalus, CursesList.CurseRerollInfo rerollInfo)
    {
        onCloseMenu?.Execute(this);
        if (cancel)
        {
            CanInteractWith = true;
            inputListener.enabled = true;
            inputListener.DisableCol();
            inputListener.TriggerCooldown();
            HasValidateMenu = false;
            // Stored so the next DisplayNPCMenu restores the reroll state.
            lastReroll = rerollInfo;
        }
        else
        {
            HasValidateMenu = true;
            CanInteractWith = false;
            // The listener is disabled so the NPC cannot be reopened after a curse is taken.
            inputListener.enabled = false;
            if (hasMalus)
            {
                onTakeCurseWithMalus?.Execute(lastCaller);
            }
            else
            {
                onTakeCurse?.Execute(lastCaller);
            }
            animator.SetTrigger("Disappear");
        }
    }
}
