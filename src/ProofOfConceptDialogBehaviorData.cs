/*
 * Configures a scripted dialog sequence as serialized data: an opening dialog, groups of exercise
 * dialogs played during an exercise, and an end dialog with its action lists and timings. Each
 * exercise dialog is a trigger condition (a timer, a finished quest or player input). It is driven
 * by StartListening, OnUpdate each frame and StopListening, reports IsFullfilled, and hands out
 * lines through PickDialog. ExerciceDialogList forwards these calls to its dialogs in list order,
 * returns the first fulfilled one, and can run a follow-up quest whose completion is broadcast
 * through OnQuestDoneListeners. Runtime state lives in NonSerialized fields, so Init is expected
 * before the dialogs are started.
 */
using System;
using System.Collections.Generic;
using Magic.Gameplay;
using Sirenix.OdinInspector;
using UnityEngine;

public class ProofOfConceptDialogBehaviorData : SerializedGameData
{
    /// <summary>
    /// One group of exercise dialogs sharing an optional follow-up quest; each lifecycle method
    /// walks exerciceDialogs in list order.
    /// </summary>
    public class ExerciceDialogList
    {
        public QuestContractData nextStepQuest;

        /// <summary>
        /// Cleared by Init, so subscribers attached before Init are dropped; invoked each time the
        /// follow-up quest finishes.
        /// </summary>
        [NonSerialized]
        [HideInInspector]
        public Action OnQuestDoneListeners;

        /// <summary>
        /// Holds the running follow-up quest between StartQuest and OnQuestDone, and is null
        /// otherwise.
        /// </summary>
        [NonSerialized]
        private QuestContract nextStepQuestInstance;

        public List<ExerciceDialog> exerciceDialogs = new List<ExerciceDialog>();

        public bool IsInit { get; private set; }

        /// <summary>
        /// Resets the quest slot, drops every OnQuestDoneListeners subscriber and re-inits each
        /// dialog before flagging the list as initialised.
        /// </summary>
        public void Init()
        {
            this.nextStepQuestInstance = null;
            this.OnQuestDoneListeners = null;
            foreach (var exerciceDialog in this.exerciceDialogs)
            {
                exerciceDialog.Init();
            }
            this.IsInit = true;
        }

        /// <summary>
        /// Does nothing when nextStepQuest is unset; otherwise a fresh instance gets OnQuestDone
        /// registered and is then enabled.
        /// </summary>
        public void StartQuest()
        {
            if (this.nextStepQuest != null)
            {
                this.nextStepQuestInstance = this.nextStepQuest.CreateInstance();
                this.nextStepQuestInstance.RegisterOnFinishedListener(this.OnQuestDone, true);
                this.nextStepQuestInstance.OnEnable();
            }
        }

        public void StartExerciceDialogs()
        {
            foreach (var exerciceDialog in this.exerciceDialogs)
            {
                exerciceDialog.StartListening();
            }
        }

        /// <summary>
        /// Advances every dialog's timer; dialogs that were not started ignore the time.
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            foreach (var exerciceDialog in this.exerciceDialogs)
            {
                exerciceDialog.OnUpdate(deltaTime);
            }
        }

        public void StopExerciceDialogs()
        {
            foreach (var exerciceDialog in this.exerciceDialogs)
            {
                exerciceDialog.StopListening();
            }
        }

        /// <summary>
        /// The finished quest is unregistered, disabled and forgotten before listeners run, so a
        /// listener calling StartQuest gets a new instance.
        /// </summary>
        private void OnQuestDone(QuestContract quest)
        {
            quest.RegisterOnFinishedListener(this.OnQuestDone, false);
            quest.OnDisable();
            this.nextStepQuestInstance = null;
            this.OnQuestDoneListeners?.Invoke();
        }

        /// <summary>
        /// Returns the earliest fulfilled dialog in list order, or null when none is fulfilled or
        /// the list is empty; with [timer, input] both fulfilled, the timer dialog wins.
        /// </summary>
        internal ExerciceDialog GetFirstFullfilledExerciceDialog()
        {
            foreach (var exerciceDialog in this.exerciceDialogs)
            {
                if (exerciceDialog.IsFullfilled)
                {
                    return exerciceDialog;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Base condition: elapsedTime counts only between StartListening and StopListening, and
    /// subclasses set IsFullfilled once their own condition holds after the enable delay.
    /// </summary>
    [Serializable]
    public abstract class ExerciceDialog
    {
        public enum EDialogType
        {
            RANDOM_LIST,
            ONE_DIALOG,
        }

        public EDialogType dialogType;

        public RandomListContainer randomDialogs = new RandomListContainer();

        public DialogData dialog;

        /// <summary>
        /// Dialogs already returned from the random list in the current cycle; reset by Init and
        /// cleared once every asset has been picked.
        /// </summary>
        [NonSerialized]
        private List<DialogData> alreadyChoosedDialogs = new List<DialogData>();

        public bool playOnlyOnce = true;
        /// <summary>
        /// Seconds of running time before CanExecute turns true; subclasses test nothing before
        /// that.
        /// </summary>
        public float timerAfterDialogToEnable = 2.0f;

        [NonSerialized]
        protected float elapsedTime = 0.0f;

        [NonSerialized]
        private bool isRunning = false;
        /// <summary>
        /// Set once the single dialog has been handed out; only Init clears it.
        /// </summary>
        [NonSerialized]
        private bool alreadyPlayed = false;

        protected bool CanExecute => this.elapsedTime >= this.timerAfterDialogToEnable;

        /// <summary>
        /// Returns the next dialog or null; any exception is logged and null is returned.
        /// </summary>
        public DialogData PickDialog()
        {
            try
            {
                switch (this.dialogType)
                {
                    case EDialogType.RANDOM_LIST:
                        if (this.randomDialogs.randomL == null)
                        {
                            Magic.Helpers.MagicDebug.DebugLogError($"Error in PickDialog : null randomDialogs.randomL");
                            return null;
                        }
                        // When as many dialogs were picked as the list holds, the cycle restarts:
                        // with 3 assets, the fourth call clears the history so any of them can
                        // come back.
                        if (this.alreadyChoosedDialogs.Count >= this.randomDialogs.randomL.allAssets.GetTotalAssetCount())
                        {
                            this.alreadyChoosedDialogs.Clear();
                        }
                        var possibleDialogs = new List<ObjectAndWeight>();
                        var continueFetching = true;
                        // Counts fetch rounds. Rounds 0 to 500 only accept unpicked dialogs, and
                        // round 501 accepts the first DialogDataAndWeight even if it was picked
                        // before. If that round finds none, the loop breaks and null is returned.
                        var whileFetchBlocker = 0;
                        while (continueFetching)
                        {
                            // A new System.Random is built for every round, and GetAssetToSpawn
                            // fills possibleDialogs from it.
                            this.randomDialogs.randomL.GetAssetToSpawn(new System.Random(), possibleDialogs, false);
                            foreach (var possibleObject in possibleDialogs)
                            {
                                if (possibleObject is DialogDataAndWeight dialog)
                                {
                                    // If the list returns no DialogDataAndWeight, continueFetching
                                    // stays true until the round limit ends the loop.
                                    continueFetching = this.alreadyChoosedDialogs.Contains(dialog.item);
                                    // An unpicked dialog is recorded and returned; past the round
                                    // limit a repeated one is recorded and returned as well.
                                    if (!continueFetching || whileFetchBlocker > 500)
                                    {
                                        this.alreadyChoosedDialogs.Add(dialog.item);
                                        return dialog.item;
                                    }
                                }
                            }
                            if (whileFetchBlocker > 500)
                            {
                                break;
                            }
                            ++whileFetchBlocker;
                        }
                        return null;
                    case EDialogType.ONE_DIALOG:
                        // Only the first call after Init returns dialog; later calls return null.
                        if (this.alreadyPlayed)
                        {
                            return null;
                        }
                        this.alreadyPlayed = true;
                        return this.dialog;
                }
            }
            catch(Exception x)
            {
                Magic.Helpers.MagicDebug.DebugLogError($"Error in PickDialog {x.Message}");
            }
            return null;
        }

        public virtual void Init()
        {
            this.alreadyChoosedDialogs = new List<DialogData>();
            this.alreadyPlayed = false;
        }

        /// <summary>
        /// Restarts the timer from zero; IsFullfilled is reset by each subclass override, not here.
        /// </summary>
        public virtual void StartListening()
        {
            this.elapsedTime = 0.0f;
            this.isRunning = true;
        }
        /// <summary>
        /// Also zeroes the timer but leaves IsFullfilled as it was, so a fulfilled dialog still
        /// reads fulfilled until its next start.
        /// </summary>
        public virtual void StopListening()
        {
            this.elapsedTime = 0.0f;
            this.isRunning = false;
        }
        /// <summary>
        /// Time accrues only while running.
        /// </summary>
        public virtual void OnUpdate(float deltaTime)
        {
            if (!this.isRunning)
            {
                return;
            }
            this.elapsedTime += deltaTime;
        }
        /// <summary>
        /// Set by subclasses and read through ExerciceDialogList.GetFirstFullfilledExerciceDialog.
        /// </summary>
        public bool IsFullfilled { get; protected set; }
    }

    /// <summary>
    /// Fulfilled after the enable delay plus waitTimeToDisplay of running time; with defaults that
    /// is 2 + 10 = 12 seconds.
    /// </summary>
    public class TimerExerciceDialog : ExerciceDialog
    {
        public float waitTimeToDisplay = 10.0f;

        public override void StartListening()
        {
            base.StartListening();
            this.IsFullfilled = false;
        }
        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // The CanExecute test only changes the result when waitTimeToDisplay is negative;
            // otherwise the summed threshold alone decides.
            if (this.CanExecute && this.elapsedTime >= this.waitTimeToDisplay + this.timerAfterDialogToEnable)
            {
                this.IsFullfilled = true;
            }
        }
    }
    /// <summary>
    /// Fulfilled when an instance of questToFullfill finishes; the instance is created only after
    /// the enable delay has passed.
    /// </summary>
    public class QuestExerciceDialog : ExerciceDialog
    {
        public QuestContractData questToFullfill;

        [NonSerialized]
        private QuestContract quest;

        public override void StartListening()
        {
            base.StartListening();
            this.IsFullfilled = false;
        }
        /// <summary>
        /// Unregisters and disables any quest instance still held and forgets it, so the next run
        /// creates a new one.
        /// </summary>
        public override void StopListening()
        {
            base.StopListening();
            this.quest?.RegisterOnFinishedListener(this.OnQuestDone, false);
            this.quest?.OnDisable();
            this.quest = null;
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            // The null check keeps one instance per run; OnQuestDone does not clear the field, so
            // a finished quest is not recreated before StopListening.
            if (this.CanExecute && this.quest == null)
            {
                this.quest = this.questToFullfill.CreateInstance();
                this.quest.RegisterOnFinishedListener(this.OnQuestDone, true);
                this.quest.OnEnable();
            }
        }

        /// <summary>
        /// Marks the dialog fulfilled; the instance stays referenced until StopListening.
        /// </summary>
        private void OnQuestDone(QuestContract quest)
        {
            quest.RegisterOnFinishedListener(this.OnQuestDone, false);
            quest.OnDisable();
            this.IsFullfilled = true;
        }
    }
    /// <summary>
    /// Fulfilled by listened inputs on the first player after the enable delay. Each input latches
    /// true once seen, so AND needs every input pressed at some point, not all at once.
    /// </summary>
    public class InputExerciceDialog : ExerciceDialog
    {
        public enum EBehavior
        {
            AND,
            OR,
        }

        [GameplayInputName]
        public List<int> listenedInputs = new List<int>();
        public EBehavior behavior = EBehavior.OR;

        /// <summary>
        /// Latched pressed state per input id; rebuilt on each start and cleared on stop.
        /// </summary>
        [NonSerialized] private Dictionary<int, bool> inputPressed = new Dictionary<int, bool>();

        public override void StartListening()
        {
            base.StartListening();
            this.IsFullfilled = false;
            this.inputPressed = new Dictionary<int, bool>();
        }

        public override void StopListening()
        {
            base.StopListening();
            this.inputPressed?.Clear();
        }

        public override void OnUpdate(float deltaTime)
        {
            base.OnUpdate(deltaTime);
            if (this.CanExecute == false)
            {
                return;
            }

            foreach (var input in this.listenedInputs)
            {
                // Only inputs not yet seen pressed are polled again; once an entry is true it is
                // never overwritten.
                if (this.inputPressed.ContainsKey(input) == false ||
                    this.inputPressed[input] == false)
                {
                    this.inputPressed[input] = PlayerSpawner.GetFirstPlayer().inputHandler.GetInputValue(input);
                }
            }

            switch (behavior)
            {
                // With inputs 3 and 5, pressing 3 and later 5 gives false until 5 reads true. With
                // no listened inputs the dictionary stays empty and AND counts as fulfilled at
                // once.
                case EBehavior.AND:
                    var and = true;
                    foreach (var inputState in this.inputPressed.Values)
                    {
                        if (inputState == false)
                        {
                            and = false;
                            break;
                        }
                    }
                    this.IsFullfilled = and;
                    break;
                // OR only ever sets true; with no listened inputs it never fulfils.
                case EBehavior.OR:
                    foreach (var inputState in this.inputPressed.Values)
                    {
                        if (inputState)
                        {
                            this.IsFullfilled = true;
                            break;
                        }
                    }
                    break;
            }
        }
    }

    public enum EEndBehavior
    {
        COLLIDER,
        QUEST,
    }

    public EEndBehavior endBehavior;

    public QuestContractData endQuestData;

    [Space]
    public DialogData baseDialog;

    public float minTimerBeforeEnd = 1.0f;

    public bool canPlayerMoveDuringDialog = true;

    public bool disableArtAtBegining = false;
    public float displayArtDelay = 0.5f;

    public float timeAfterTriggerToLaunchDialog = 1.0f;
    public List<GameAction> beginDialogActions = new List<GameAction>();

    [Space]
    public List<ExerciceDialogList> duringExercicesDialogs = new List<ExerciceDialogList>();

    [Space]
    public DialogData endDialog;

    public List<GameAction> beforeEndDialogActions = new List<GameAction>();
    public List<GameAction> onEndActions = new List<GameAction>();
    public bool hasEndPosition;
    public string endDialogTargetPositionName;
    public bool disableArtAtEnd = true;
    public float disableArtAtEndDelay = 0.5f;
    public float tpDelay = 0.35f;
    public List<GameAction> beforeTPToEndPositionActions = new List<GameAction>();

    public AnimatorOverrideController overrideAnimator;
}
