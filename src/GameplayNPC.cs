/*
 * Base behaviour for an NPC driven by a GameplayNPCData asset. On enable it hooks the interact
 * input and proximity events, finds its UI modules by name and builds one quest dialog per
 * configured data. Nearness shows or hides a UI module and runs action lists. Pressing interact
 * either plays the unread dialog and then opens the menu after a delay, or opens the menu at once.
 * Closing the menu plays one after-menu dialog, then runs the validate or cancel actions depending
 * on HasValidateMenu.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using DG.Tweening;
using Magic.UI.General;
using MDS.MagicSound.ImportedData;
using Magic.UI;
using TMPro;
using System;
using Magic.Helpers;

public abstract class GameplayNPC<T> : MagicBehavior, IOnEnable, IOnDisable where T : GameplayNPCData
{
    [SerializeField]
    [ImportantField]
    protected T data = null;
    public InputListener inputListener = null;
    public NPCDialogManagerBehaviour dialogManagerBehaviour = null;
    public CollidingEnumerator isCloseCollider = null;

    protected Magic.UI.UIModule OnNearModule { get; set; }
    protected Magic.UI.UIModule MenuModule { get; set; }
    /// <summary>
    /// Inverted and passed to StartDialog after the menu, so derived classes can keep the input
    /// listener off once that dialog ends.
    /// </summary>
    protected virtual bool ReactivateInputListenerWhenDone => true;
    protected T Data => data;
    protected bool CanInteractWith { get; set; } = true;
    protected bool HasValidateMenu { get; set; }

    private List<QuestDialog> menuQuestDialogs = new List<QuestDialog>();
    private MDSRandom random;

    public virtual void OnEnableBehavior()
    {
        // Returns before subscribing anything. OnDisableBehavior still removes the handlers, and
        // removing a handler that was never added does nothing to a C# event.
        if (Data == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError("Null data in GameplayNPC " + controller.gameObject.name + "!", this);
            return;
        }

        inputListener.toRunOnPress += OnInputListenerPressed;
        RegisterCollidingEvents(true);

        OnNearModule = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule(Data.nearUiModuleName);
        RetrieveMenuModule();
        if(MenuModule == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError("Can't retrieve UI module with name " + Data.menuModuleName + "!", this);
        }

        // Built from this instance's ID, so each NPC has its own seeded sequence for after-menu
        // random dialogs.
        this.random = new MDSRandom(true, this.GetInstanceID());

        // The list is rebuilt on each enable, and Clear keeps re-enables from doubling it.
        menuQuestDialogs.Clear();
        foreach (QuestDialogData questDialogData in Data.afterMenuQuestDialogs)
        {
            QuestDialog questDialog = questDialogData.CreateInstance() as QuestDialog;
            menuQuestDialogs.Add(questDialog);
        }
    }

    public virtual void OnDisableBehavior()
    {
        inputListener.toRunOnPress -= OnInputListenerPressed;
        RegisterCollidingEvents(false);

        this.random = null;
        menuQuestDialogs.Clear();
    }

    protected virtual void RetrieveMenuModule()
    {
        MenuModule = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule(Data.menuModuleName);
    }

    #region Min negotiation state
    protected virtual void RegisterCollidingEvents(bool register)
    {
        if (isCloseCollider == null)
        {
            return;
        }

        if (register)
        {
            isCloseCollider.StartCollidingEvent += OnNearNPC;
            isCloseCollider.ExitCollidingEvent += OnLeaveNPC;
        }
        else
        {
            isCloseCollider.StartCollidingEvent -= OnNearNPC;
            isCloseCollider.ExitCollidingEvent -= OnLeaveNPC;
        }
    }
    protected virtual void OnNearNPC(GameObject obj, Collider2D col)
    {
        DisplayOnNearUIModule(true, Data.displayInstant);
        Data.onNearActions.Execute(this);
    }
    protected virtual void OnLeaveNPC(GameObject obj)
    {
        DisplayOnNearUIModule(false, Data.hideInstant);
        Data.onLeaveActions.Execute(this);
    }

    protected void OnInputListenerPressed(UserControllableSimple userCtrl)
    {
        // While paused, the press is dropped. A listener that turns itself off after one press is
        // turned back on next frame, so it can be used after unpausing.
        if((SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu).IsPaused)
        {
            MagicUtility.RunNextFrame(()=>
            {
                if(inputListener.onlyWorkOnce)
                {
                    inputListener.enabled = true;
                }
            });
            return;
        }
        dialogManagerBehaviour?.ForceStopDialog();
        // With no dialog manager, or once every line has been read, the menu opens at once.
        // Otherwise the dialog plays first and its end handler opens the menu.
        if (dialogManagerBehaviour == null || dialogManagerBehaviour.HasReadAll)
        {
            DisplayNPCMenu(userCtrl);
        }
        else
        {
            dialogManagerBehaviour.StartDialog(true, false);
            dialogManagerBehaviour.OnDialogEndAction += OnBeforeMenuDialogEnd;
        }
    }

    protected virtual void OnMenuClose()
    {
        if(MenuModule != null)
        {
            // Removes the OnHide subscription that DisplayNPCMenu adds on each open, so each open
            // pairs with one close.
            MenuModule.OnHide -= OnMenuClose;
        }
        if(dialogManagerBehaviour != null)
        {
            LaunchAfterDialogs();
        }
        inputListener.enabled = CanInteractWith;
        // DisplayNPCMenu resets this to false at each open, and nothing in this class sets it to
        // true.
        if(HasValidateMenu)
        {
            Data.onValidateMenuActions?.Execute(this);
        }
        else
        {
            Data.onCancelMenuActions?.Execute(this);
        }
    }

    protected void LaunchAfterDialogs()
    {
        // A quest dialog that can be selected wins. The seeded random list is only a fallback, and
        // if both give null no dialog plays.
        DialogData dialogToStart = GetHighestQuestDialogAvaible();

        if (dialogToStart == null)
        {
            dialogToStart = GetRandomDialog();
        }

        if (dialogToStart != null)
        {
            dialogManagerBehaviour.SetDialog(dialogToStart);
            dialogManagerBehaviour.StartDialog(false, !ReactivateInputListenerWhenDone);
        }
    }   
    
    protected SelectableDialogData GetHighestQuestDialogAvaible()
    {
        SelectableDialogData dialogDataToReturn = null;

        foreach (QuestDialog questDialog in menuQuestDialogs)
        {
            if (questDialog.CanSelectDialog())
            {
                // Higher priority replaces the pick. An equal priority replaces it on a coin flip,
                // so among three tied dialogs the odds end up 25%, 25% and 50%, and the last one
                // is favoured.
                if (dialogDataToReturn == null
                    ||
                    questDialog.Data.priority > dialogDataToReturn.priority)
                {
                    dialogDataToReturn = questDialog.Data;
                }
                else if (questDialog.Data.priority == dialogDataToReturn.priority
                            && UnityEngine.Random.Range(0, 2) == 1)
                {
                    dialogDataToReturn = questDialog.Data;
                }
            }

            // Every quest dialog is stopped, chosen or not, to match the Start calls made when the
            // menu opened.
            questDialog.Stop();
        }

        return dialogDataToReturn;
    }

    protected virtual void DisplayNPCMenu(UserControllableSimple userCtrl)
    {
        DAPauseManager.singleton.EnableMenuInputRule(true);

        dialogManagerBehaviour?.ForceStopDialog();
        if (MenuModule != null)
        {
            MenuModule.OnHide += OnMenuClose;
        }

        HasValidateMenu = false;
        // Quest dialogs run only between menu open and GetHighestQuestDialogAvaible, which stops
        // them.
        foreach (QuestDialog questDialog in menuQuestDialogs)
        {
            questDialog.Start();
        }
        Data.onTriggerActions.Execute(this);
    }

    private DialogData GetRandomDialog()
    {
        // The menu result decides which weighted random list is used for the closing line.
        RandomListContainer container = HasValidateMenu ? Data.onValidateAfterMenuRandomDials : Data.onCancelAfterMenuRandomDials;

        if (container.randomL != null)
        {
            List<ObjectAndWeight> chosenDialogs = new List<ObjectAndWeight>();
            container.randomL.GetAssetToSpawn(random.GetSeededRandom(), chosenDialogs, false);
            if (chosenDialogs.Count > 0)
            {
                // Takes the first entry drawn. An entry that is not a DialogDataAndWeight gives
                // null.
                return (chosenDialogs[0] as DialogDataAndWeight)?.item;
            }
        }

        return null;
    }

    private void OnBeforeMenuDialogEnd()
    {
        // The handler removes itself so one dialog end opens the menu only once.
        dialogManagerBehaviour.OnDialogEndAction -= OnBeforeMenuDialogEnd;
        DAPauseManager.singleton.EnableMenuInputRule(true);
        // Unity's Invoke finds the method by its name string, so renaming OpenMenu would stop the
        // menu from opening. The delay defaults to 0.5 s.
        Invoke("OpenMenu", Data.openMenuDelay);
    }
    private void OpenMenu()
    {
        DAPauseManager.singleton.EnableMenuInputRule(false);
        DisplayNPCMenu(PlayerSpawner.GetFirstPlayer());
        // Keeps the interact input off while the menu is shown. OnMenuClose turns it back on
        // according to CanInteractWith.
        inputListener.enabled = false;
    }
    #endregion

    private void DisplayOnNearUIModule(bool display, bool instant)
    {
        if(OnNearModule == null)
        {
            return;
        }

        if(display)
        {
            OnNearModule.DisplayUI(instant);
        }
        else
        {
            OnNearModule.HideUI(instant);
        }
    }

    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            // The search starts at the root object, so the listener and dialog manager can sit
            // anywhere in the NPC's hierarchy.
            inputListener = controller.transform.root.GetComponentInChildren<InputListener>();
        }
        if (dialogManagerBehaviour == null)
        {
            dialogManagerBehaviour = controller.transform.root.GetComponentInChildren<NPCDialogManagerBehaviour>();
        }
    }
}
