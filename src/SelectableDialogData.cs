using System;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

/// <summary>
/// A dialog that spots, NPC menus and timelines choose among the possible ones by priority. What
/// it spawns and where come with it; once read it stays out for nbRunDisableAfterRead run ends.
/// </summary>
public class SelectableDialogData : DialogData
{
    /// <summary>
    /// Main dialogs show the NPC's dialog alert.
    /// </summary>
    public enum EDialogType
    {
        normal,
        Main
    }

    /// <summary>
    /// Disables when one of the flags is unlocked, or with needAllFlags when all of them are.
    /// </summary>
    [Serializable]
    public class DisableDialogByFlagList
    {
        public List<Flag> flags = new List<Flag>();
        public bool needAllFlags;

        public bool HasDisablingFlagValid()
        {
            if (flags == null || flags.Count == 0)
                return false;

            GlobalFlagsHandler handler = SingletonMagic<GlobalFlagsHandler>.singleton;
            if (handler == null)
                return false;

            foreach (Flag flag in flags)
            {
                bool unlocked = handler.CheckFlag(flag, GlobalFlagsHandler.GlobalFlagType.GLOBAL, null);
                if (unlocked && !needAllFlags)
                    return true;
                if (!unlocked && needAllFlags)
                    return false;
            }
            return needAllFlags;
        }
    }

    public EDialogType dialogType = EDialogType.normal;

    /// <summary>
    /// Higher wins among the possible dialogs.
    /// </summary>
    public int priority;

    /// <summary>
    /// -1: never again once read; 0: always possible again; n: back after n run ends.
    /// </summary>
    public int nbRunDisableAfterRead = -1;

    public DisableDialogByFlagList disablingDialogByFlag = new DisableDialogByFlagList();

    /// <summary>
    /// Weighted DialogDataAndWeight entries; one is drawn to follow this dialog once read.
    /// </summary>
    public RandomListContainer nextDialogs = new RandomListContainer();

    public bool shouldOverrideAlertColor;
    public Color overrideAlertColor = Color.white;

    public MagicAsset toSpawnOnSlot;
    public bool hasSpecificPosition;
    public string inGameTargetName;

    public GameAction[] onSpawnedActions;
    public UpdatableGameActionGroup updatableActionsOnSpawned = new UpdatableGameActionGroup();

    /// <summary>
    /// When false, reading the dialog stops its spawned actions.
    /// </summary>
    public bool stopUpdateOnUnspawned;

    public GameAction[] onSelectedGameActions;

    public virtual DialogInstance CreateInstance()
    {
        return new SelectableDialogInstance(this);
    }

    public override void Copy(DialogData otherDialog)
    {
        base.Copy(otherDialog);

        SelectableDialogData other = otherDialog as SelectableDialogData;
        if (other == null)
            return;

        dialogType = other.dialogType;
        priority = other.priority;
        nbRunDisableAfterRead = other.nbRunDisableAfterRead;
        disablingDialogByFlag = new DisableDialogByFlagList { flags = new List<Flag>(other.disablingDialogByFlag.flags), needAllFlags = other.disablingDialogByFlag.needAllFlags };
        nextDialogs = new RandomListContainer { randomL = other.nextDialogs.randomL };
        shouldOverrideAlertColor = other.shouldOverrideAlertColor;
        overrideAlertColor = other.overrideAlertColor;
        toSpawnOnSlot = other.toSpawnOnSlot;
        hasSpecificPosition = other.hasSpecificPosition;
        inGameTargetName = other.inGameTargetName;
        onSpawnedActions = other.onSpawnedActions;
        updatableActionsOnSpawned = other.updatableActionsOnSpawned;
        stopUpdateOnUnspawned = other.stopUpdateOnUnspawned;
        onSelectedGameActions = other.onSelectedGameActions;
    }
}
