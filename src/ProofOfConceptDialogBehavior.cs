/*
 * Runs an NPC dialog sequence as a state machine: INACTIVE, then an optional BASE_DIALOG, then
 * EXERCICE_DIALOG, then END_DIALOG, then DONE. OnEnableBehavior subscribes to the dialog manager's
 * events, which drive the state changes. Exercise dialog lists run one at a time, and the next
 * list is picked when the current list's quest is done. Each frame, the first fulfilled exercise
 * plays its dialog. The end starts from the exit collider or from the end quest. It may teleport
 * the NPC before the end dialog, then EndBehavior unsubscribes from events and disables the
 * controller.
 */
using Magic;
using Magic.Dialog;
using Magic.Helpers;
using Magic.RoomEditor;
using Magic.UI;
using System.Linq;
using UnityEngine;

public class ProofOfConceptDialogBehavior : MagicBehavior, IOnEnable, IOnAwake, IOnUpdate
{
    public ProofOfConceptDialogBehaviorData data;

    public CollidingEnumerator exitCollider;

    public CheapControllerAnimation artNPC;

    public NPCDialogManagerBehaviour dialogManagerBehavior;

    /// <summary>
    /// This quest is created only when the end behavior is QUEST.
    /// </summary>
    private QuestContract endQuest;

    private EState CurrentState { get; set; }

    /// <summary>
    /// Null before the first pick and after the last list has finished.
    /// </summary>
    private ProofOfConceptDialogBehaviorData.ExerciceDialogList currentExecutingExerciceDialogList;

    /// <summary>
    /// Set to true once the next-list pick finds no list left, so StartAllSteps stops picking
    /// again.
    /// </summary>
    private bool exerciceListsDone;

    /// <summary>
    /// Counts up during END_DIALOG. LaunchEnd may set it negative so that a teleport delay adds to
    /// the minimum wait.
    /// </summary>
    private float timeSinceEndBehavior;
    /// <summary>
    /// Set when the player leaves the exit zone before the minimum time has passed, so OnUpdate
    /// ends the behavior later.
    /// </summary>
    private bool shouldEndAtTimer;

    public enum EState
    {
        INACTIVE,
        BASE_DIALOG,
        EXERCICE_DIALOG,
        END_DIALOG,
        DONE,
    }

    private PauseMenu pauseMenu;

    public void OnAwake()
    {
        if (data.disableArtAtBegining)
        {
            artNPC?.gameObject.SetActive(false);
        }
        if(!data.canPlayerMoveDuringDialog)
        {
            pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        }
    }

    public void OnEnableBehavior()
    {
        if (!data.canPlayerMoveDuringDialog)
        {
            pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
        }
        if (data.baseDialog != null)
        {
            SetDialogToBehavior(data.baseDialog);
        }
        // These subscriptions are removed only in EndBehavior.
        dialogManagerBehavior.OnDialogStartAction += OnDialogStart;
        dialogManagerBehavior.OnDialogEndAction += OnDialogEnd;
        dialogManagerBehavior.EnterTriggerZone += EnterDialogZone;
        dialogManagerBehavior.ExitTriggerZone += ExitDialogZone;

        timeSinceEndBehavior = 0f;
        shouldEndAtTimer = false;

        if (exitCollider != null)
        {
            exitCollider.StartCollidingEvent += OnExitTriggerEnter;
            exitCollider.ExitCollidingEvent += OnExitTriggerExit;
        }

        switch (data.endBehavior)
        {
            case ProofOfConceptDialogBehaviorData.EEndBehavior.QUEST:
                endQuest = data.endQuestData.CreateInstance();
                // The true argument registers the listener; OnEndQuestDone makes the same call
                // with false.
                endQuest.RegisterOnFinishedListener(OnEndQuestDone, true);
                break;
        }
    }

    private void OnDialogStart()
    {
        // Only a start from INACTIVE changes state. Without a base dialog, the sequence goes
        // straight to the exercises.
        if (CurrentState == EState.INACTIVE)
        {
            if (data.baseDialog != null)
            {
                CurrentState = EState.BASE_DIALOG;
                if (!data.canPlayerMoveDuringDialog)
                {
                    if (pauseMenu == null)
                    {
                        pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
                    }
                    // When the player must stay still, menu input is enabled and the pause menu is
                    // blocked until OnDialogEnd releases both.
                    DAPauseManager.singleton.EnableMenuInputRule(true);
                    pauseMenu.DisableInput = true;
                }
            }
            else
            {
                CurrentState = EState.EXERCICE_DIALOG;

                InitExerciceDialogs();
            }
        }
    }

    private void InitExerciceDialogs()
    {
        foreach (ProofOfConceptDialogBehaviorData.ExerciceDialogList exerciceDialogList in data.duringExercicesDialogs)
        {
            // The IsInit guard means each list is initialised only once, even on a later entry
            // into the zone.
            if (!exerciceDialogList.IsInit)
            {
                exerciceDialogList.Init();
            }
        }

        PickNextExerciceDialogList();
    }

    private void OnDialogEnd()
    {
        // The end of the base dialog releases input and moves on to the exercises. The end of an
        // exercise dialog restarts the steps that PickFirstFullfilledStep stopped. The end of the
        // end dialog finishes the behavior.
        if (CurrentState == EState.BASE_DIALOG)
        {
            if (!data.canPlayerMoveDuringDialog)
            {
                DAPauseManager.singleton.EnableMenuInputRule(false);
                pauseMenu.DisableInput = false;
            }
            CurrentState = EState.EXERCICE_DIALOG;

            InitExerciceDialogs();
        }
        else if (CurrentState == EState.EXERCICE_DIALOG)
        {
            if (!data.canPlayerMoveDuringDialog)
            {
                DAPauseManager.singleton.EnableMenuInputRule(false);
                pauseMenu.DisableInput = false;
            }
            StartAllSteps(true);
        }
        else if (CurrentState == EState.END_DIALOG)
        {
            EndBehavior();
        }
    }

    public void OnUpdate()
    {
        // Exercises only progress while no dialog is waiting to start or running.
        if (CurrentState == EState.EXERCICE_DIALOG && !dialogManagerBehavior.WaitToLaunchDialog && !dialogManagerBehavior.DialogInProgress)
        {
            currentExecutingExerciceDialogList?.OnUpdate(Time.deltaTime);
            PickFirstFullfilledStep();
        }
        else if(CurrentState == EState.END_DIALOG)
        {
            timeSinceEndBehavior += Time.deltaTime;
            // The behavior ends only once the minimum time has passed and the player has already
            // left the exit zone.
            if(timeSinceEndBehavior >= data.minTimerBeforeEnd && shouldEndAtTimer)
            {
                EndBehavior();
            }
        }
    }

    private void PickFirstFullfilledStep()
    {
        ProofOfConceptDialogBehaviorData.ExerciceDialog fulfilledExerciceDialog = currentExecutingExerciceDialogList?.GetFirstFullfilledExerciceDialog();
        if(fulfilledExerciceDialog != null)
        {
            // Steps are stopped while the dialog plays. When the exercise has no dialog,
            // OnDialogEnd runs at once, and that restarts the steps.
            StartAllSteps(false);
            DialogData dialogData = fulfilledExerciceDialog.PickDialog();
            if (dialogData != null)
            {
                SetDialogToBehavior(dialogData);
                dialogManagerBehavior.StartDialog();
            }
            else
            {
                OnDialogEnd();
            }
        }
    }

    private void SetDialogToBehavior(DialogData dialogData)
    {
        dialogManagerBehavior.SetDialog(dialogData);
    }

    private void OnExitTriggerEnter(GameObject go, Collider2D collider)
    {
        // Once the end is waiting on the timer, re-entering the zone is ignored. The handler is
        // unsubscribed below, so it otherwise runs once.
        if (shouldEndAtTimer)
        {
            return;
        }
        if(exitCollider != null)
        {
            exitCollider.StartCollidingEvent -= OnExitTriggerEnter;
        }

        // In QUEST mode, entering the exit zone skips the end dialog and ends straight away,
        // unless the end dialog is already playing.
        if (data.endBehavior == ProofOfConceptDialogBehaviorData.EEndBehavior.QUEST)
        {
            if(CurrentState != EState.END_DIALOG)
            {
                EndBehavior();
            }
        }
        else
        {
            LaunchEnd();
        }
    }

    private void OnExitTriggerExit(GameObject go)
    {
        // The behavior ends now if the minimum time has passed; otherwise the end is deferred to
        // OnUpdate.
        if (timeSinceEndBehavior >= data.minTimerBeforeEnd)
        {
            EndBehavior();
        }
        else
        {
            shouldEndAtTimer = true;
        }
    }

    private void OnEndQuestDone(QuestContract quest)
    {
        endQuest?.OnDisable();
        endQuest?.RegisterOnFinishedListener(OnEndQuestDone, false);
        LaunchEnd();
    }

    private void LaunchEnd()
    {
        // Steps and any running dialog are stopped before the state switches, so no exercise
        // dialog overlaps the end.
        StartAllSteps(false);
        dialogManagerBehavior.ForceStopDialog();
        CurrentState = EState.END_DIALOG;

        if (data.endDialog != null)
        {
            if (data.hasEndPosition)
            {
                data.beforeTPToEndPositionActions?.Execute(this);
                TPArtObject();
                if (data.tpDelay > 0f)
                {
                    artNPC.gameObject.SetActive(false);
                    // The timer starts at minus the delay. With tpDelay 2 and minTimerBeforeEnd 3,
                    // the end can come no sooner than 5 seconds after the teleport.
                    timeSinceEndBehavior = -data.tpDelay;
                    MagicUtility.RunAfter(LaunchEndDialog, data.tpDelay);
                }
                else
                {
                    LaunchEndDialog();
                }
            }
            else
            {
                LaunchEndDialog();
            }

            // These actions and the animator override run at once, even when the end dialog itself
            // is delayed.
            data.beforeEndDialogActions?.Execute(this);

            if(data.overrideAnimator != null)
            {
                artNPC.Animator.runtimeAnimatorController = data.overrideAnimator;
            }
        }
        else
        {
            EndBehavior();
        }
    }

    private void TPArtObject()
    {
        // The art and the dialog manager are both moved, so the dialog trigger follows the NPC. If
        // no target has that name, an error is logged and nothing moves.
        InGamePositionTarget target = SingletonMagic<InGamePositionTargetManager>.singleton.GetTargetByName(data.endDialogTargetPositionName);
        if (target != null)
        {
            artNPC.transform.position = target.transform.position;
            dialogManagerBehavior.transform.position = target.transform.position;
        }
        else
        {
            MagicDebug.DebugLogError("Can't found InGame Target with name " + data.endDialogTargetPositionName, data);
        }
    }

    private void LaunchEndDialog()
    {
        artNPC.gameObject.SetActive(true);
        SetDialogToBehavior(data.endDialog);
        dialogManagerBehavior.StartDialog();
    }

    private void EndBehavior()
    {
        // Only the exit collider's exit event is removed here; the enter handler removes itself in
        // OnExitTriggerEnter.
        CurrentState = EState.DONE;
        dialogManagerBehavior.ForceStopDialog();

        dialogManagerBehavior.OnDialogStartAction -= OnDialogStart;
        dialogManagerBehavior.OnDialogEndAction -= OnDialogEnd;
        dialogManagerBehavior.EnterTriggerZone -= EnterDialogZone;
        dialogManagerBehavior.ExitTriggerZone -= ExitDialogZone;
        if (exitCollider != null)
        {
            exitCollider.ExitCollidingEvent -= OnExitTriggerExit;
        }

        data.onEndActions?.Execute(this);
        // A delay of exactly 0 disables the controller at once. Any other value schedules it with
        // DelayableManager.
        if (data.disableArtAtEndDelay == 0f)
        {
            DisableController();
        }
        else
        {
            DelayableManager.AddDelayable(DisableController, data.disableArtAtEndDelay);
        }
    }

    private void StartAllSteps(bool start)
    {
        // Starting with no current list first picks one, which itself calls back here to start it,
        // unless the last list's quest is done.
        if(start && currentExecutingExerciceDialogList == null && !exerciceListsDone)
        {
            PickNextExerciceDialogList();
        }

        if (start)
        {
            currentExecutingExerciceDialogList?.StartExerciceDialogs();
        }
        else
        {
            currentExecutingExerciceDialogList?.StopExerciceDialogs();
        }
    }

    private void OnCurrentExecutingDialogListQuestDone()
    {
        // The current list is unhooked and stopped before the next pick. A null result marks all
        // lists as done.
        currentExecutingExerciceDialogList.OnQuestDoneListeners -= OnCurrentExecutingDialogListQuestDone;
        StartAllSteps(false);
        PickNextExerciceDialogList();
        exerciceListsDone = currentExecutingExerciceDialogList == null;
    }

    private void PickNextExerciceDialogList()
    {
        // A running dialog is stopped because switching lists changes which dialogs can play.
        if (dialogManagerBehavior.DialogInProgress)
        {
            dialogManagerBehavior.ForceStopDialog();
        }

        int currentIndex = -1;
        if(currentExecutingExerciceDialogList != null)
        {
            currentIndex = data.duringExercicesDialogs.IndexOf(currentExecutingExerciceDialogList);
        }

        // The next list is current index + 1, and the first list when none is set. With 3 lists
        // and current index 2, the result is null.
        if (data.duringExercicesDialogs.Count > 0 && currentIndex + 1 < data.duringExercicesDialogs.Count)
        {
            currentExecutingExerciceDialogList = data.duringExercicesDialogs[currentIndex + 1];
            StartAllSteps(true);
            currentExecutingExerciceDialogList.OnQuestDoneListeners += OnCurrentExecutingDialogListQuestDone;
            currentExecutingExerciceDialogList.StartQuest();
        }
        else
        {
            currentExecutingExerciceDialogList = null;
        }
    }

    private void EnterDialogZone()
    {
        // Only an entry from INACTIVE has any effect. If the art is hidden at the start, the first
        // entry only shows it, runs the begin actions and sets the launch delay. It then returns
        // still INACTIVE, so OnDialogStart moves the state on.
        if (CurrentState == EState.INACTIVE)
        {
            if (data.disableArtAtBegining && !artNPC.gameObject.activeInHierarchy)
            {
                data.beginDialogActions?.Execute(this);
                dialogManagerBehavior.TimerAfterTriggerBeforeStart = data.timeAfterTriggerToLaunchDialog;

                endQuest?.OnEnable();
                if (data.displayArtDelay == 0f)
                {
                    artNPC?.gameObject.SetActive(true);
                }
                else
                {
                    DelayableManager.AddDelayable(()=>{ EnableArt(true); }, data.displayArtDelay);
                }
                return;
            }

            // When the art is already visible, entering the zone skips the base dialog and starts
            // the exercises directly.
            endQuest?.OnEnable();
            CurrentState = EState.EXERCICE_DIALOG;

            InitExerciceDialogs();
            StartAllSteps(true);
        }
    }

    private void ExitDialogZone()
    {
        // Leaving the zone pauses the end quest and the steps and falls back to INACTIVE, except
        // while the end dialog is running.
        endQuest?.OnDisable();
        if (CurrentState == EState.EXERCICE_DIALOG)
        {
            StartAllSteps(false);
        }

        if(CurrentState != EState.END_DIALOG)
        {
            CurrentState = EState.INACTIVE;
        }
    }

    private void EnableArt(bool enable)
    {
        artNPC?.gameObject.SetActive(enable);
    }

    private void DisableController()
    {
        controller.gameObject.SetActive(false);
    }

    protected override void LinkAllDependencies()
    {
        // When no dialog manager is assigned, the first one found on the controller or its
        // children is used.
        if (dialogManagerBehavior == null)
        {
            dialogManagerBehavior = controller.GetComponentInChildren<NPCDialogManagerBehaviour>();
        }
    }
}
