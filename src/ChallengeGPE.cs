/*
 * Runs a timed or triggered challenge in an event room. ChallengeGPEData holds the settings and
 * action lists, and ChallengeGPE moves through a state machine from INACTIVE through WAIT_TO_RUN
 * and RUNNING to SUCCEED or FAILED. On awake it picks and loads one reward. On enable it wires the
 * configured start source (player spawn, start trigger or interaction) and end source (end trigger
 * or challenge quest). Success comes from the end trigger, the challenge quest or the arena
 * finishing, while the optional before quest finishing first means failure and removes the reward.
 * Each state change is raised through OnStateChanged for ChallengeGPEUI, and StopChallenge tears
 * down quests and the damage modifier after an outcome.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.Gameplay.PickableObjectEvents.RewardEvents;
using Magic.GPE.InGame;
using Magic.GPE.Link;
using Magic.Helpers;
using Magic.Logic.Boss;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.StateMachine;
using Magic.UI;
using Rewired;
using UnityEngine;

#region Data

    /// <summary>
    /// Serialized settings for one challenge; each action list runs with the challenge as context
    /// when its matching state is entered or the challenge stops.
    /// </summary>
    public class ChallengeGPEData : GameData {
        public EEndType endType;
        public QuestContractData challengeQuest;
        
        /// <summary>
        /// When set, beforeQuest is instanced on enable, and its finishing fails the challenge.
        /// </summary>
        public bool hasBeforeQuest;
        public QuestContractData beforeQuest;

        /// <summary>
        /// Holds the challenge in WAIT_TO_RUN until player 0 presses Validate; StartChallenge
        /// checks this before waitTimeToLaunch, so it takes priority.
        /// </summary>
        public bool waitInputToLaunch;
        public bool disableTakeDamageDuringChallenge;

        public bool teleportToEndIfFailed;
        
        [I2Term] public string challengeTitleLocKey;
        [I2Term] public string challengeDescLocKey;
        
        public EStartType startType = EStartType.ON_SPAWN;

        /// <summary>
        /// Countdown in unscaled seconds before the challenge runs; zero or less starts it
        /// immediately.
        /// </summary>
        public float waitTimeToLaunch = 2f;
        
        public bool freezeOnEnd = true;
        public float freezeOnEndTime = 2f;

        /// <summary>
        /// Only the first asset drawn from this container is spawned as the reward.
        /// </summary>
        public RandomListContainer possibleRewards = new ();

        /// <summary>
        /// ChallengeGPEUI picks an entry with Random.Range over the count, so a list needs at least
        /// one entry for its outcome to show text.
        /// </summary>
        [I2Term] public List<string> successLocKey = new ();
        [I2Term] public List<string> failedLocKey = new ();

        public List<GameAction> onWaitStartChallenge = new ();
        public List<GameAction> onStartChallenge = new ();
        public List<GameAction> onStopChallenge = new ();
        public List<GameAction> onSucceedChallenge = new ();
        public List<GameAction> onFailedChallenge = new ();
        
        /// <summary>
        /// How the challenge is started: an interaction press, entering startCollider, or once a
        /// player is spawned and playable.
        /// </summary>
        [Serializable]
        public enum EStartType {
            INTERACT,
            TRIGGER,
            ON_SPAWN
        }
        
        /// <summary>
        /// How success is detected: entering endCollider, or the challenge quest finishing.
        /// </summary>
        [Serializable]
        public enum EEndType {
            TRIGGER,
            QUEST
        }
    }

#endregion

#region Behavior

public class ChallengeGPE : MagicBehavior, IOnEnable, IOnDisable, IOnAwake
{
    public enum EState
    {
        INACTIVE,
        WAIT_TO_RUN,
        RUNNING,
        SUCCEED,
        FAILED
    }

    public ChallengeGPEData data;

    public Transform rewardPosition;

    public CollidingEnumerator startCollider;
    public CollidingEnumerator endCollider;
    
    public ChallengeGPEUI challengeUI;
    public Transform teleportPosition;
    public GameObject eventRoomDoor;
    public Collider2D doorCollider;
    public UnityEngine.VFX.VisualEffect vfxDoor;
    /// <summary>
    /// Door height applied by AutoUpdateHeight to the door collider and the door effect.
    /// </summary>
    public float height = 6f;
    public bool closeEventRoomWhenFailed = true;
    public bool closeEventRoomWhenCrossingEndTrigger = true;

    public bool isArenaChallenge = false;
    public DA_GPEArenaManager arenaManager;

    /// <summary>
    /// When set together with an arenaManager, the arena's done event ends the challenge as a
    /// success once it is running.
    /// </summary>
    public bool completeChallengeOnArenaEnd;

    public InputListener inputListener;

    public EState CurrentState { get; private set; }
    /// <summary>
    /// Seconds left in the launch countdown; -1 when no countdown is active.
    /// </summary>
    public float TimeBeforeLaunch { get; private set; } = -1f;
    /// <summary>
    /// Unscaled seconds spent in RUNNING, not counting pauses or time after the run ends; -1 before
    /// the first run.
    /// </summary>
    public float ChallengeTimer { get; private set; } = -1f;

    public bool WaitForInputToLaunch { get; private set; }

    /// <summary>
    /// Raised with the old and new state after CurrentState is updated but before that state's
    /// actions run.
    /// </summary>
    [HideInInspector] public Action<EState, EState> OnStateChanged;

    QuestContract challengeQuest;
    QuestContract beforeQuest;
    MDSRandom random;

    /// <summary>
    /// Asset chosen in OnAwake; rewardSpawned is the pooled instance placed at rewardPosition.
    /// </summary>
    MagicAsset rewardToSpawn;
    PooledObject rewardSpawned;

    /// <summary>
    /// True between a start-trigger entry and the matching removal of the no-damage modifier.
    /// </summary>
    bool enterCollider;
    
    #region Lifecycle

    /// <summary>
    /// Sets the state directly, without raising OnStateChanged, so Restart can reuse this as a
    /// reset.
    /// </summary>
    public void OnAwake() {
        random = new MDSRandom(true, GetInstanceID());
        
        CurrentState = EState.INACTIVE;

        List<MagicAsset> rewards = new List<MagicAsset>();
        // The seeded random fills the list; when it stays empty there is no reward and nothing is
        // loaded, otherwise SpawnReward runs as the load callback.
        data.possibleRewards.randomL.GetAssetToSpawn(random.GetSeededRandom(), rewards);

        rewardToSpawn = rewards.Count > 0 ? rewards[0] : null;
        
        if (rewardToSpawn != null)
            ResourceLoader.singleton.LoadSingle(rewardToSpawn, false, SpawnReward);

        challengeUI?.SetChallenge(this);
        
        // The event room door starts hidden and is shown only by CloseEventRoom.
        if (eventRoomDoor.activeSelf)
            eventRoomDoor.SetActive(false);
    }

    /// <summary>
    /// The handlers subscribed here depend on startType and endType, and OnDisableBehavior removes
    /// them by the same tests, so those settings must not change while enabled.
    /// </summary>
    public void OnEnableBehavior() {
        if (DA_GameRunManager.singleton.CurrentState == GameRunManager.EGameRunState.NOT_STARTED)
            DA_GameRunManager.singleton.StartRun();

        // When no player exists yet, OnPlayerSpawned waits for the playable event and then
        // unsubscribes itself.
        if(!PlayerSpawner.AtLeastOneSpawnedPlayer())
            DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable += OnPlayerSpawned;
        else
            OnPlayerSpawned();
        
        if (data.endType == ChallengeGPEData.EEndType.QUEST) {
            // A fresh quest instance is made on each enable, because StopChallenge nulls the
            // previous one.
            challengeQuest = data.challengeQuest.CreateInstance();
        } else if (data.endType == ChallengeGPEData.EEndType.TRIGGER) {
            endCollider.StartCollidingEvent += OnEndColliderEnter;
        }

        if (closeEventRoomWhenCrossingEndTrigger)
            endCollider.StartCollidingEvent += CloseEventRoomFromTrigger;
        
        if (data.hasBeforeQuest)
            beforeQuest = data.beforeQuest.CreateInstance();

        if (data.startType == ChallengeGPEData.EStartType.TRIGGER) {
            startCollider.StartCollidingEvent += OnStartColliderEnter;
        } else if (data.startType == ChallengeGPEData.EStartType.INTERACT) {
            inputListener.toRunOnPress += OnInteraction;
        }
        
        challengeUI?.DisplayUI();
        pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
    }

    /// <summary>
    /// Stops first, so quests and the damage modifier are released before the handlers are removed.
    /// </summary>
    public void OnDisableBehavior() {
        StopChallenge();
        challengeQuest = null;
        beforeQuest = null;

        if (data.endType == ChallengeGPEData.EEndType.TRIGGER) {
            endCollider.StartCollidingEvent -= OnEndColliderEnter;
        }

        if (data.startType == ChallengeGPEData.EStartType.TRIGGER) {
            startCollider.StartCollidingEvent -= OnStartColliderEnter;
        } else if (data.startType == ChallengeGPEData.EStartType.INTERACT) {
            inputListener.toRunOnPress -= OnInteraction;
        }
        
        challengeUI?.HideUI();
    }
    
    #endregion
    
    #region Challenge
    
    /// <summary>
    /// Setting the current state again does nothing, so a state's actions run once per entry.
    /// </summary>
    void ChangeState(EState newState) {
        if (CurrentState != newState) {
            EState oldState = CurrentState;
            CurrentState = newState;

            OnStateChanged?.Invoke(oldState, CurrentState);
            switch (newState) {
                case EState.RUNNING:
                    // The elapsed timer restarts at every entry into RUNNING.
                    ChallengeTimer = 0f;
                    data.onStartChallenge?.Execute(this);

                    if (arenaManager && completeChallengeOnArenaEnd)
                        arenaManager.OnArenaDone += EndChallenge;

                    break;
                case EState.SUCCEED:
                    data.onSucceedChallenge?.Execute(this);
                    break;
                case EState.FAILED:
                    data.onFailedChallenge?.Execute(this);
                    if (data.teleportToEndIfFailed)
                        TeleportPlayerToEnd();

                    if (closeEventRoomWhenFailed)
                        CloseEventRoom();

                    if (isArenaChallenge && arenaManager)
                        arenaManager.HardStopArena(false, true);
                    break;
                case EState.WAIT_TO_RUN:
                    // Pause menu input stays blocked until EffectiveStartChallenge leaves
                    // WAIT_TO_RUN.
                    PauseMenu.DisableInput = true;
                    data.onWaitStartChallenge?.Execute(this);
                    break;
            }
        }
    }

    void OnPlayerSpawned() {
        DA_GameRunManager.singleton.OnPlayerSpawnedAndPlayable -= OnPlayerSpawned;
        
        if (data.startType == ChallengeGPEData.EStartType.ON_SPAWN)
            StartChallenge();
    }
    
    /// <summary>
    /// Chooses the launch path: wait for input, count down, or start at once; only the countdown
    /// path uses waitTimeToLaunch.
    /// </summary>
    public void StartChallenge() {
        if (data.waitInputToLaunch) {
            DAPauseManager.singleton.EnableMenuInputRule(true);
            WaitForInputToLaunch = true;
            ChangeState(EState.WAIT_TO_RUN);
            return;
        }
       
        if (data.waitTimeToLaunch > 0) {
            StartCoroutine(WaitToStart());
            return;
        }
        
        EffectiveStartChallenge();
    }

    /// <summary>
    /// Only a running challenge can succeed this way; in any other state the call is ignored.
    /// </summary>
    public void EndChallenge() {
        if (CurrentState == EState.RUNNING) {
            ChangeState(EState.SUCCEED);
            StopChallenge();
        }
    }

    /// <summary>
    /// Quest listeners are registered here rather than on enable, so quests only report once the
    /// challenge actually runs.
    /// </summary>
    void EffectiveStartChallenge() {
        challengeQuest?.OnEnable();
        beforeQuest?.OnEnable();
        
        challengeQuest?.RegisterOnFinishedListener(OnChallengeQuestDone);
        beforeQuest?.RegisterOnFinishedListener(OnBeforeQuestDone);
        // Checked before ChangeState, because after switching to RUNNING it could no longer tell
        // that WAIT_TO_RUN had blocked the input.
        if (CurrentState == EState.WAIT_TO_RUN)
            PauseMenu.DisableInput = false;
        ChangeState(EState.RUNNING);
    }
    
    /// <summary>
    /// Can run in any state and more than once; after the first call the quests are null, so only
    /// the damage reset and onStopChallenge repeat.
    /// </summary>
    public void StopChallenge() {
        challengeQuest?.OnDisable();
        beforeQuest?.OnDisable();
      
        challengeQuest?.RegisterOnFinishedListener(OnChallengeQuestDone, false);
        beforeQuest?.RegisterOnFinishedListener(OnBeforeQuestDone, false);

        if (enterCollider) {
            enterCollider = false;
            TryToSetPlayerCantTakeDamage(false);
        }
        
        beforeQuest = null;
        challengeQuest = null;

        data.onStopChallenge?.Execute(this);
    }

    /// <summary>
    /// The challenge quest finishing is the success path when endType is QUEST.
    /// </summary>
    void OnChallengeQuestDone(QuestContract questContract) {
        questContract.RegisterOnFinishedListener(OnChallengeQuestDone, false);
        // ChangeState already runs onSucceedChallenge on SUCCEED.
        ChangeState(EState.SUCCEED);
        

        StopChallenge();
    }
    
    /// <summary>
    /// The before quest finishing first fails the challenge, and the reward is released so it
    /// cannot be picked up afterwards.
    /// </summary>
    void OnBeforeQuestDone(QuestContract questContract) {
        if(rewardSpawned != null) {
            PoolManager.Release(rewardSpawned, false, true);
            rewardSpawned = null;
        }
      
        questContract.RegisterOnFinishedListener(OnBeforeQuestDone, false);
        ChangeState(EState.FAILED);
        StopChallenge();
    }

    void OnInteraction(UserControllableSimple usrCtrl) {
        if(CurrentState == EState.INACTIVE)
            StartChallenge();
       
        // Any press disables the listener, so later presses do nothing until Restart turns it back
        // on.
        inputListener.enabled = false;
    }
    
    void OnStartColliderEnter(GameObject collidingObj, Collider2D collider) {
        if(CurrentState == EState.INACTIVE)
            StartChallenge();

        // The flag pairs each start-trigger entry with one end-trigger exit or stop, so the damage
        // modifier is added and removed once each.
        if (!enterCollider) {
            enterCollider = true;
            TryToSetPlayerCantTakeDamage(true);
        }
    }

    /// <summary>
    /// Success needs RUNNING, but the no-damage modifier is cleared on any entry that follows a
    /// start-trigger entry.
    /// </summary>
    void OnEndColliderEnter(GameObject collidingObj, Collider2D collider) {
        if (CurrentState == EState.RUNNING) {
            ChangeState(EState.SUCCEED);
            StopChallenge();
        }
        if (enterCollider) {
            enterCollider = false;
            TryToSetPlayerCantTakeDamage(false);
        }
    }

    /// <summary>
    /// Counts down in unscaled time, so a zero time scale does not stall it. For example, with 2 s
    /// and 0.5 s frames, TimeBeforeLaunch goes 1.5, 1, 0.5 and 0, then the loop ends and the
    /// challenge starts.
    /// </summary>
    IEnumerator WaitToStart() {
        DAPauseManager.singleton.EnableMenuInputRule(true);

        TimeBeforeLaunch = data.waitTimeToLaunch;
        
        ChangeState(EState.WAIT_TO_RUN);
        
        while (TimeBeforeLaunch > 0f) {
            yield return null;
            TimeBeforeLaunch -= Time.unscaledDeltaTime;
        }
        
        TimeBeforeLaunch = -1;
        
        DAPauseManager.singleton.EnableMenuInputRule(false);
        
        EffectiveStartChallenge();
    }

    /// <summary>
    /// Load callback from OnAwake. It places a pooled instance of the reward at rewardPosition,
    /// keeping the GameObject for checks and the PooledObject for later release. It then checks
    /// that the instance has a controller with a PickableObjectBehavior, logging and stopping at
    /// the first missing piece.
    /// </summary>
    void SpawnReward() {
        GameObject rewardSpawned = null;
        
        (rewardSpawned, this.rewardSpawned) = PoolManager.Instantiate(rewardToSpawn, rewardPosition);


        if (rewardSpawned == null) {
            MagicDebug.DebugLogError($"Problem when spawning rewar ! {rewardToSpawn?.Asset.name}.", rewardToSpawn?.Asset);
            return;
        }

        MagicCustomController rewardSpawnedController = rewardSpawned.GetComponent<MagicCustomController>();

        if(rewardSpawnedController == null) {
            MagicDebug.DebugLogError($"There is no {typeof(MagicCustomController)} on reward prefab spawned ! {rewardSpawned.name}.", rewardSpawned);
            return;
        }

        PickableObjectBehavior pickableObjectBehavior = null;
        if (!rewardSpawnedController.TryGetSpecificBehavior(ref pickableObjectBehavior)) {
            MagicDebug.DebugLogError($"There is no {typeof(PickableObjectBehavior)} on spawned controller {rewardSpawnedController.name}.",
                                     rewardSpawnedController);
            return;
        }
    }
    
    #endregion

    #region Update

    /// <summary>
    /// Only player 0's Validate press launches a challenge that is waiting for input.
    /// </summary>
    void Update() {
        if (WaitForInputToLaunch) {
            if (ReInput.players.Players[0].GetButtonDown(RewiredActions.Validate)) {
                EffectiveStartChallenge();
                
                WaitForInputToLaunch = false;
                DAPauseManager.singleton.EnableMenuInputRule(false);
            }
        } else if (CurrentState == EState.RUNNING && DA_GameRunManager.singleton.CurrentState != GameRunManager.EGameRunState.ENDED) {
            // Time is counted only while the game is unpaused and the run has not ended.
            if (!PauseManager.IsPaused)
                ChallengeTimer += Time.unscaledDeltaTime;
        }
    }
    
    #endregion
    
    #region Player

    /// <summary>
    /// Does nothing unless disableTakeDamageDuringChallenge is set. Otherwise it adds or removes a
    /// damage modifier of 0 on the first player, so add and remove calls must be paired.
    /// </summary>
    void TryToSetPlayerCantTakeDamage(bool enable) {
        if(!data.disableTakeDamageDuringChallenge) return;

        DamageReceiver damageReceiver = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref damageReceiver)) {
            if(enable)
                damageReceiver.AddDamageModifier(0f);
            else
                damageReceiver.RemoveDamageModifier(0f);
        }
    }
    
    #endregion
    
    #region Teleport

    void TeleportPlayerToEnd() {
       StartCoroutine(EffectiveTeleportPlayerToEnd());
    }

    /// <summary>
    /// The player's movement behavior performs the teleport; without one, nothing happens after the
    /// waits.
    /// </summary>
    public IEnumerator EffectiveTeleportPlayerToEnd() {
        // Wait until the door have stopped being use;
        while (SingletonNoEdit<FastDoorManager>.singleton.usingDoor)
            yield return null;

        // Wait until the hero is not grabbing a corner;
        StateMachine stateMach = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref stateMach)) {
            while (stateMach.IsStateActive("GrabCorner"))
                yield return null;
        }

        BaseControllerMovement moveScript = null;
        if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref moveScript)) {
            moveScript.TeleportTo(teleportPosition.position);
        }
    }

    /// <summary>
    /// Adapts the end trigger's event signature so crossing it closes the room.
    /// </summary>
    void CloseEventRoomFromTrigger(GameObject collidingObj, Collider2D collider) {
        CloseEventRoom();
    }
    
    void CloseEventRoom() {
        if (eventRoomDoor != null)
            eventRoomDoor.SetActive(true);
        
    }
    
    /// <summary>
    /// Keeps the collider's bottom at the door origin: with height 6 the box is 6 tall and offset 3
    /// upward.
    /// </summary>
    void AutoUpdateHeight() {
        doorCollider.offset = new Vector2(doorCollider.offset.x, height / 2f);
        var boxCol = doorCollider as BoxCollider2D;
        boxCol.size = new Vector2(boxCol.size.x, height);
        
        if (vfxDoor)
            vfxDoor.SetFloat("DoorHeight", height);
    }
    
    #endregion
    
    /// <summary>
    /// Falls back to the first InputListener under the controller's root when none is assigned.
    /// </summary>
    protected override void LinkAllDependencies() {
        if (inputListener == null) {
            inputListener = controller.transform.root.gameObject.GetComponentInChildren<InputListener>();
        }
    }

    /// <summary>
    /// A running challenge is failed first, so the failure actions, teleport and room closing all
    /// run before the reset.
    /// </summary>
    public void Restart() {
        if(CurrentState == EState.RUNNING)
            ChangeState(EState.FAILED);
        
        OnDisableBehavior();
        // The reward placed in the room is taken back, as the new reward load spawns another.
        if(rewardSpawned != null) {
            PoolManager.Release(rewardSpawned, false, true);
            rewardSpawned = null;
        }
        // OnAwake draws and loads a new reward and resets to INACTIVE; OnEnableBehavior then
        // recreates the quests and handlers.
        OnAwake();
        OnEnableBehavior();
        // OnInteraction disabled the listener, so INTERACT challenges need it turned back on.
        if (data.startType == ChallengeGPEData.EStartType.INTERACT)
            inputListener.enabled = true;
    }

    PauseMenu pauseMenu;
    /// <summary>
    /// Uses the menu cached in OnEnableBehavior, otherwise looks it up again on each access without
    /// storing it.
    /// </summary>
    PauseMenu PauseMenu => pauseMenu ?? (SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu);
}
#endregion
