/*
 * Plays an NPC's dialogs. The activation type decides which events can start a dialog: a button
 * press on the input listener, or entry into a colliding enumerator's trigger. The current
 * DialogData's format picks the classic or bubble behaviour that plays it. When a dialog ends,
 * OnDialogEnd marks it read and draws the next one from the dialog's weighted list.
 * OnEnableBehavior and OnDisableBehavior add and remove the same event handlers in pairs. Once
 * everything is read and the player stays in the trigger, a coroutine replays a random overstay
 * dialog. Jump input, skip permission and the alert icon follow the current dialog.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;
using MDS;
using MDS.Pooling;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System;
using Magic.UI;
using I2.Loc;
using System.Collections;
using Sirenix.Serialization;
using System.Collections.Generic;
using MDS;
using MDS.Helpers;

public class NPCDialogManagerBehaviour : MagicBehavior, IOnEnable, IOnDisable
{

    /// <summary>
    /// InputListener starts dialogs on a button press. CollidingEnumerator starts them on trigger
    /// entry and turns the input listener off. GameplayNPC registers the trigger handlers but never
    /// starts a dialog from them; only outside StartDialog calls do.
    /// </summary>
    public enum ActivationType
    {
        InputListener,
        CollidingEnumerator,
        GameplayNPC
    }

    [SerializeField] public bool canSkipDialog = true;
    /// <summary>
    /// x and y are the lowest and highest real-time wait before an overstay dialog; with (10,15),
    /// OverstayCoroutine waits a random 10 to 15 seconds.
    /// </summary>
    [SerializeField] public Vector2 overstayTiming = new Vector2(10,15);
    [SerializeField] public RandomListContainer overStayRLDialogs = new RandomListContainer();

    [Space]
    [SerializeField] public List<SpeakerAnimator> speakerAnimators = new List<SpeakerAnimator>();

    [Serializable]
    public class SpeakerAnimator
    {
        public CharacterDialogData speakerData;
        public CheapControllerAnimation animator;
    }

    public ActivationType activationType;

    public CollidingEnumerator enumerator;

    public bool closeOnLeaveActivation;

    /// <summary>
    /// Filled by OnDialogEnd. HasReadAll and the overstay picker test membership here, and
    /// EDITOR_PlayDialog and OverstayCoroutine remove entries so that a dialog can replay.
    /// </summary>
    protected HashSet<DialogData> dialogsRead = new HashSet<DialogData>();

    [GameplayInputName]
    public int nextDialogActionIndex;
    public GameAction[] openDialogActions;
    public GameAction[] endDialogActions;

    /// <summary>
    /// One-shot delay: StartDialog schedules the start with it and then sets it back to 0, so only
    /// the next start is delayed.
    /// </summary>
    public float TimerAfterTriggerBeforeStart { get; set; }
    public bool WaitToLaunchDialog { get; private set; } = false;

    public GameObject dialogAlert;
    SpriteRenderer dialogAlertImg;

    /// <summary>
    /// Also true while any dialog is playing, so StartDialog and button presses are ignored until
    /// the current one ends.
    /// </summary>
    public bool HasReadAll => CurrentDialog == null || dialogsRead.Contains(CurrentDialog) || DialogInProgress;
    public bool DialogInProgress => classicDialogBehavior != null && classicDialogBehavior.DialogInProgress || bubbleDialogBehaviour != null && bubbleDialogBehaviour.DialogInProgress;

    protected DialogData CurrentDialog { get; private set; }
    protected SelectableDialogData CurrentDialogSelectable => CurrentDialog as SelectableDialogData;

    protected bool IsCurrentDialogMain => CurrentDialog != null && CurrentDialogSelectable != null && CurrentDialogSelectable.dialogType == SelectableDialogData.EDialogType.Main;

    public InputListener inputListener;
    public ClassicDialogBehavior classicDialogBehavior;
    public BubbleDialogBehaviour bubbleDialogBehaviour;

    public Action OnDialogStartAction;
    public Action OnDialogEndAction;

    public Action EnterTriggerZone;
    public Action ExitTriggerZone;

    protected bool dialogStartedFromSelf;
    protected bool disableInputListenerAfter;

    /// <summary>
    /// Index into CurrentDialog.interactionSteps. Button presses advance it before the dialog
    /// itself starts, and SetDialog and OnDialogEnd reset it to 0.
    /// </summary>
    protected int interactionStepIndex;

    protected bool isInOverstayTrigger;

    private Coroutine overstayCoroutine;

    /// <summary>
    /// Seeded from the instance ID in Awake and used for overstay picks; OnDialogEnd builds a
    /// separate MDSRandom with the same arguments for its own next-dialog pick.
    /// </summary>
    private MDSRandom mdsRandom;

    public void SetDialog(DialogData dialog)
    {
        CurrentDialog = dialog;
        interactionStepIndex = 0;
        CheckIfNeedToDisplayDialogAlert();
    }

    private void Awake()
    {
        mdsRandom = new MDSRandom(true, this.GetInstanceID());

        if (dialogAlert != null)
            dialogAlertImg = dialogAlert.GetComponentInChildren<SpriteRenderer>();
    }

    /// <summary>
    /// Keeps the trigger handlers from being added twice. Both OnEnableBehavior and the start of a
    /// bubble dialog call RegisterOnColliderTriggerBubble(true).
    /// </summary>
    private bool isRegisteredToCollider;

    #region ### Startup ###
    public void OnEnableBehavior()
    {
        isInOverstayTrigger = false;

        if (inputListener && activationType == ActivationType.InputListener)
        {
            inputListener.toRunOnPress += OnButtonPress;
            inputListener.toRunOnPlayerNear += OnPlayerNearInteraction;
            inputListener.toRunOnPlayerLeave += OnPlayerLeaveInteraction;

            // In InputListener mode the enumerator only feeds the overstay handlers. In the other
            // modes OnActivationTrigger and OnExitActivationTrigger forward to them instead.
            if (enumerator != null)
            {
                enumerator.StartCollidingEvent += OnEnterOverstayTrigger;
                enumerator.ExitCollidingEvent += OnExitOverstayTrigger;
            }
            else
            {
                if(overStayRLDialogs.randomL != null)
                    Magic.Helpers.MagicDebug.DebugLogError("There is no colliding enumerator for overstay dialogs !", this);
            }
        }

        if(activationType == ActivationType.CollidingEnumerator || activationType == ActivationType.GameplayNPC)
        {
            RegisterOnColliderTriggerBubble(true);

            if (inputListener != null && activationType == ActivationType.CollidingEnumerator)
                inputListener.enabled = false;
        }

        CheckIfNeedToDisplayDialogAlert();
        EnableInteractionVerb();

        // With force false this applies the serialized canSkipDialog and copies the skip input
        // index into both behaviours.
        SetCanSkipDialog(false);
    }

    public void OnDisableBehavior()
    {
        if (DialogInProgress && CurrentDialog != null)
            ForceStopDialog();

        if (inputListener && activationType == ActivationType.InputListener)
        {
            inputListener.toRunOnPress -= OnButtonPress;
            inputListener.toRunOnPlayerNear -= OnPlayerNearInteraction;
            inputListener.toRunOnPlayerLeave -= OnPlayerLeaveInteraction;

            if (enumerator != null)
            {
                enumerator.StartCollidingEvent -= OnEnterOverstayTrigger;
                enumerator.ExitCollidingEvent -= OnExitOverstayTrigger;
            }
            else
            {
                if (overStayRLDialogs.randomL != null)
                    Magic.Helpers.MagicDebug.DebugLogError("There is no colliding enumerator for overstay dialogs !", this);
            }
        }

        if (activationType == ActivationType.CollidingEnumerator || activationType == ActivationType.GameplayNPC)
        {
            RegisterOnColliderTriggerBubble(false);
        }

        if (dialogAlert != null)
            dialogAlert.SetActive(false);

        StopOverstayCoroutine();
    }

    /// <summary>
    /// Does nothing without an enumerator. The flag makes repeated calls with the same value
    /// no-ops; for example, a bubble dialog starting in CollidingEnumerator mode calls this with
    /// true while already registered.
    /// </summary>
    private void RegisterOnColliderTriggerBubble(bool register)
    {
        if(enumerator != null)
        {
            if (register && !isRegisteredToCollider)
            {
                enumerator.StartCollidingEvent += OnActivationTrigger;
                enumerator.ExitCollidingEvent += OnExitActivationTrigger;
                isRegisteredToCollider = register;
            }
            else if (!register && isRegisteredToCollider)
            {
                enumerator.StartCollidingEvent -= OnActivationTrigger;
                enumerator.ExitCollidingEvent -= OnExitActivationTrigger;
                isRegisteredToCollider = register;
            }
        }
    }

    private void StopOverstayCoroutine()
    {
        if (overstayCoroutine != null)
        {
            StopCoroutine(overstayCoroutine);
            overstayCoroutine = null;
        }

        // Also clears the trigger flag, so OnDisableBehavior leaves the overstay state fully
        // reset.
        isInOverstayTrigger = false;
    }

    /// <summary>
    /// Stop current dialog behavior;
    /// </summary>
    public void ForceStopDialog()
    {
        if (!DialogInProgress)
            return;

        GetBehaviourForCurrentDialog()?.ForceStopDialog();
    }
    #endregion

    #region ### Start Dialog ###

    void OnButtonPress(UserControllableSimple ctrl)
    {
        if (HasReadAll) return;

        // Presses count only while the player's state machine has "NormalMovement" active.
        if (!ctrl.Statemachine.IsStateActive("NormalMovement"))
            return;

        // Every step but the last runs its action and advances the index. With 3 steps, presses at
        // index 0 and 1 run steps 0 and 1, and the press at index 2 starts the dialog. With 0 or 1
        // steps, the first press starts it.
        if (CurrentDialog != null && CurrentDialog.interactionSteps.Count - 1 > interactionStepIndex)
        {
            CurrentDialog.interactionSteps[interactionStepIndex].toLaunchOnInteraction?.Execute(this);
            ++interactionStepIndex;
            EnableInteractionVerb();
        }
        else
        {
            StartDialog(true);
        }
    }

    public void StartDialog(bool fromSelf = false, bool disableInputAfter = false)
    {
        if (HasReadAll) return;

        // Prevents a second delayed start from being scheduled while one is pending.
        if(WaitToLaunchDialog)
        {
            Magic.Helpers.MagicDebug.DebugLogError("Already waiting to launch dialog !", this);
            return;
        }

        dialogStartedFromSelf = fromSelf;
        disableInputListenerAfter = disableInputAfter;

        // A self-started dialog switches the input listener off. OnDialogEnd turns it back on only
        // in InputListener mode.
        if (fromSelf && (activationType == ActivationType.InputListener || activationType == ActivationType.GameplayNPC))
            inputListener.enabled = false;

        if (TimerAfterTriggerBeforeStart > 0)
        {
            WaitToLaunchDialog = true;
            // Invoke looks the method up by its name string, so renaming EffectiveStartDialog
            // stops this delayed path.
            Invoke("EffectiveStartDialog", TimerAfterTriggerBeforeStart);
            TimerAfterTriggerBeforeStart = 0;
        }
        else
        {
            EffectiveStartDialog();
        }
    }

    private void EffectiveStartDialog()
    {
        WaitToLaunchDialog = false;

        // Set before the behaviour lookup and cleared again if no behaviour is found.
        DialogManager.singleton.CurrentPlayingDialog = this;

        if (CurrentDialog != null)
        {
            openDialogActions.Execute(this);
            CurrentDialog?.updatablesActions.StartAll(this);

            OnDialogStartAction?.Invoke();

            if (CurrentDialog.dialogFormat == DialogData.EDialogFormat.Bubble)
            {
                // In InputListener mode this subscribes the trigger handlers only for the length
                // of a bubble dialog; OnDialogEnd removes them again.
                RegisterOnColliderTriggerBubble(true);

                DialogManagerUI.singleton.IsInBubbleDialog = true;
            }
        }

        SetCanSkipDialog();

        var dialogBehavior = GetBehaviourForCurrentDialog();

        if (dialogBehavior == null)
        {
            Magic.Helpers.MagicDebug.DebugLogError($"There is no dialog behavior who can handle {CurrentDialog.dialogFormat} dialog on this controller !", controller);
            DialogManager.singleton.CurrentPlayingDialog = null;
            return;
        }

        dialogBehavior.StartDialog(CurrentDialog);
        // Removing the handler before adding it keeps OnDialogEnd attached once, even when the
        // same behaviour plays dialog after dialog.
        dialogBehavior.DialogEndEvent -= OnDialogEnd;
        dialogBehavior.DialogEndEvent += OnDialogEnd;

        if(ShouldChangePlayerInputJump())
            EnablePlayerJump(false);
    }

    private void OnDialogEnd()
    {
        if (CurrentDialog == null)
            return;

        if(CurrentDialog.dialogFormat == DialogData.EDialogFormat.Bubble)
        {
            DialogManagerUI.singleton.IsInBubbleDialog = false;
            if (activationType == ActivationType.InputListener)
                RegisterOnColliderTriggerBubble(false);
        }

        // Checked while CurrentDialog is still the dialog that just ended, because it is replaced
        // further down.
        if(ShouldChangePlayerInputJump())
            Magic.Helpers.MagicUtility.RunNextFrame(() => EnablePlayerJump(true));

        if (inputListener && activationType == ActivationType.InputListener)
        {
            // A true disableInputAfter from StartDialog keeps the listener off; OverstayCoroutine
            // passes true.
            inputListener.enabled = disableInputListenerAfter ? false : true;
        }
            

        DialogManager.singleton?.OnDialogRead(CurrentDialog);

        CurrentDialog.updatablesActions.StopAll(this);

        dialogsRead.Add(CurrentDialog);
        interactionStepIndex = 0;

        // Only the first entry drawn from the weighted list is used. If nothing is drawn, or the
        // current or drawn dialog is not a SelectableDialogData, CurrentDialog becomes null and
        // HasReadAll turns true.
        if (CurrentDialogSelectable != null && CurrentDialogSelectable.nextDialogs.randomL != null)
        {
            List<ObjectAndWeight> nextDialogs = new List<ObjectAndWeight>();
            MDSRandom random = new MDSRandom(true, this.GetInstanceID());

            CurrentDialogSelectable.nextDialogs.randomL.GetAssetToSpawn(random.GetSeededRandom(), nextDialogs, false);
            if (nextDialogs.Count > 0)
            {
                CurrentDialog = (nextDialogs[0] as DialogDataAndWeight).item as SelectableDialogData;
            }
            else
            {
                CurrentDialog = null;
            }
        }
        else
        {
            CurrentDialog = null;
        }

        DialogManager.singleton.CurrentPlayingDialog = null;

        // Runs after the listener was switched back on above, so a self-started dialog that
        // finishes the last dialog leaves the listener off.
        if (HasReadAll && dialogStartedFromSelf && inputListener)
            inputListener.enabled = false;

        // A player who is still inside the trigger when the last dialog ends goes straight into
        // the overstay cycle.
        if (HasReadAll && overStayRLDialogs.randomL != null && isInOverstayTrigger)
            overstayCoroutine = StartCoroutine(OverstayCoroutine());

        dialogStartedFromSelf = false;

        OnDialogEndAction?.Invoke();

        CheckIfNeedToDisplayDialogAlert();
    }
    #endregion

    #region ### Dialog Overstay ###
    private void OnActivationTrigger(GameObject colObj, Collider2D arg2)
    {
        EnterTriggerZone?.Invoke();

        if (activationType == ActivationType.CollidingEnumerator)
            StartDialog(true);

        if(ShouldChangePlayerInputJump())
            EnablePlayerJump(false);

        if (CurrentDialog != null && CurrentDialog.dialogFormat == DialogData.EDialogFormat.Bubble)
            DialogManagerUI.singleton.IsInBubbleDialog = true;

        SetCanSkipDialog();

        // Forwarding here lets both trigger modes share the overstay flow without a second
        // subscription.
        OnEnterOverstayTrigger(colObj, arg2);
    }

    private void OnExitActivationTrigger(GameObject colObj)
    {
        ExitTriggerZone?.Invoke();

        if (ShouldChangePlayerInputJump())
            EnablePlayerJump(true);

        if (closeOnLeaveActivation && DialogInProgress)
        {
            GetBehaviourForCurrentDialog()?.ForceStopDialog();
        }

        if (CurrentDialog != null && CurrentDialog.dialogFormat == DialogData.EDialogFormat.Bubble)
            DialogManagerUI.singleton.IsInBubbleDialog = false;

        // Leaving the trigger forces skipping off, whatever canSkipDialog is set to.
        SetCanSkipDialog(true, false);

        OnExitOverstayTrigger(colObj);
    }

    void OnEnterOverstayTrigger(GameObject colObj, Collider2D arg2)
    {
        isInOverstayTrigger = true;

        // Starts only after everything is read, with no dialog playing and no overstay coroutine
        // already running.
        if (HasReadAll && !DialogInProgress && overstayCoroutine == null)
        {
            overstayCoroutine = StartCoroutine(OverstayCoroutine());
        }
    }

    void OnExitOverstayTrigger(GameObject colObj)
    {
        isInOverstayTrigger = false;

        StopOverstayCoroutine();
    }

    IEnumerator OverstayCoroutine()
    {
        if (overStayRLDialogs.randomL == null)
            yield break;

        float t = UnityEngine.Random.Range(overstayTiming.x, overstayTiming.y);
        // Realtime wait, so the delay runs on even when Time.timeScale is changed.
        yield return new WaitForSecondsRealtime(t);

        List<ObjectAndWeight> resultSelection = null;
        var tryCounter = 0;
        // Draws up to 100 times for a dialog not yet read. If all 100 draws hit read dialogs, the
        // last one drawn is removed from dialogsRead so that HasReadAll lets StartDialog play it.
        while (tryCounter < 100)
        {
            tryCounter++;

            overStayRLDialogs.randomL.GetAssetToSpawn(mdsRandom.GetSeededRandom(), out resultSelection, false);
            if (resultSelection.Count > 0)
                CurrentDialog = (resultSelection[0] as DialogDataAndWeight).item;

            if (dialogsRead.Contains(CurrentDialog) == false)
                break;
        }
        if (tryCounter >= 100)
            dialogsRead.Remove(CurrentDialog);

        // Started as self-triggered with the listener kept off afterwards. The handle is then
        // cleared so the next trigger entry can start a new cycle.
        StartDialog(true, true);
        overstayCoroutine = null;
    }
    #endregion

    #region ### Visual ###
    void OnPlayerNearInteraction(UserControllableSimple usr)
    {
        if (dialogAlert != null)
            dialogAlert.SetActive(false);

        if (CurrentDialogSelectable)
            inputListener.SetTurnOnDialogAlert(IsCurrentDialogMain, CurrentDialogSelectable != null ? CurrentDialogSelectable.shouldOverrideAlertColor : false, CurrentDialogSelectable != null ? CurrentDialogSelectable.overrideAlertColor : Color.white);

        EnableInteractionVerb();

        if(DialogInProgress && ShouldChangePlayerInputJump())
            EnablePlayerJump(false);
    }

    void OnPlayerLeaveInteraction(UserControllableSimple usr)
    {
        CheckIfNeedToDisplayDialogAlert();

        if(DialogInProgress && ShouldChangePlayerInputJump())
            EnablePlayerJump(true);
    }

    void CheckIfNeedToDisplayDialogAlert()
    {
        if (dialogAlert != null)
        {
            // The alert shows only for Main selectable dialogs. Without a color override, the
            // sprite keeps whatever color it last had.
            dialogAlert.SetActive(IsCurrentDialogMain);

            if(CurrentDialogSelectable != null && CurrentDialogSelectable.shouldOverrideAlertColor)
            {
                dialogAlertImg.color = CurrentDialogSelectable.overrideAlertColor;
            }
        }
    }

    void EnableInteractionVerb()
    {
        if (CurrentDialog == null)
        {
            inputListener?.EnableAndSetInteractionVerb(false);
            return;
        }

        // Null when the index is past the end; for example, with 2 steps and index 2 the verb is
        // hidden.
        string localizedVerb = interactionStepIndex < CurrentDialog.interactionSteps.Count && CurrentDialog.interactionSteps.Count > 0 ? CurrentDialog.interactionSteps[interactionStepIndex].interactionVerb : null;

        inputListener?.EnableAndSetInteractionVerb(localizedVerb != null, LocalizationManager.GetTermTranslation(localizedVerb));
    }

    #endregion

    #region ### Visual End ###

    public SpeakerAnimator GetSpeakerAnimatorForLine(DialogLine line)
    {
        // Matches on characterName and returns the first matching entry, or null when there is no
        // match.
        if (line == null) return null;

        foreach (var a in speakerAnimators)
        {
            if (a.speakerData.characterName == line.speaker.speakerData.characterName)
                return a;
        }

        return null;
    }

    #endregion

    #region ### Behaviours ###

    NPCDialogBehaviour GetBehaviourForCurrentDialog()
    {
        // Formats other than Classic and Bubble get null, which EffectiveStartDialog reports as an
        // error.
        switch(CurrentDialog.dialogFormat)
        {
            case DialogData.EDialogFormat.Classic: return classicDialogBehavior;
            case DialogData.EDialogFormat.Bubble: return bubbleDialogBehaviour;
        }

        return null;
    }

    bool ShouldChangePlayerInputJump()
    {
        // Jump is only changed for bubble dialogs flagged disableJumpInput; classic dialogs never
        // touch it.
        return CurrentDialog != null && CurrentDialog.dialogFormat == DialogData.EDialogFormat.Bubble && CurrentDialog.disableJumpInput;
    }

    void EnablePlayerJump(bool enable)
    {
        ClassicJumpHandler jump = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<ClassicJumpHandler>(out jump);

        if (jump != null)
            jump.CanJump = enable;
    }

    /// <summary>
    /// When force is true, forceValue replaces the serialized canSkipDialog. The skip input index
    /// is copied in either case.
    /// </summary>
    void SetCanSkipDialog(bool force = false, bool forceValue = false)
    {
        if (classicDialogBehavior != null)
        {
            classicDialogBehavior.CanSkipDialog = force ? forceValue : canSkipDialog;
            classicDialogBehavior.SkipInput = this.nextDialogActionIndex;
        }

        if (bubbleDialogBehaviour != null)
        {
            bubbleDialogBehaviour.CanSkipDialog = force ? forceValue : canSkipDialog;
            bubbleDialogBehaviour.SkipInput = this.nextDialogActionIndex;
        }
    }
    #endregion

    #region ### Editor ###

    public void EDITOR_PlayDialog(DialogData dial)
    {
        if (DialogInProgress)
            return;

        // Removing it from the read set stops HasReadAll from blocking the replay. The call does
        // nothing while a dialog is playing.
        CurrentDialog = dial;
        dialogsRead.Remove(dial);

        StartDialog(true);
    }

    #endregion

    /// <summary>
    /// Fills only references left unset, searching the controller's children. The alert is a direct
    /// child found by name.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
            inputListener = controller.GetComponentInChildren<InputListener>();

        if (classicDialogBehavior == null)
            classicDialogBehavior = controller.GetComponentInChildren<ClassicDialogBehavior>();

        if (bubbleDialogBehaviour == null)
            bubbleDialogBehaviour = controller.GetComponentInChildren<BubbleDialogBehaviour>();

        if (dialogAlert == null)
            dialogAlert = controller.transform.Find("UI_DA_DialogAlert")?.gameObject;

        if (enumerator == null)
            enumerator = controller.GetComponentInChildren<CollidingEnumerator>();
    }
}
