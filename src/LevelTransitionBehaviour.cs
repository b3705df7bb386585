/*
 * Runs an elevator that moves the player between levels, picking its behaviour from
 * transitionType. When the player presses input at the elevator, the real player is hidden and
 * made invincible. In OnFixedUpdate a fake player, and optionally a fake book, is moved first to a
 * spot before the elevator and then shrunk into it. Once that finishes, OnLerpJourneyDone opens a
 * chunk, world or boss selection menu, starts an ending video, or just plays the elevator
 * animation. A menu choice stores the target level and plays the digging animation; LoadNextLevel
 * then fades out, unloads everything and calls the loader that matches the type. The Start type
 * instead hides a freshly spawned player, or teleports it to a saved room, and ShowPlayer later
 * restores it.
 */
using SS.Core;
using DefaultNamespace;
using DefaultNamespace.General;
using DefaultNamespace.Scenarios;
using DefaultNamespace.SoundConfigs;
using DefaultNamespace.UI;
using Magic;
using Magic.Gameplay.GameRunEvents;
using Magic.GameplayController;
using Magic.Generator.Data.Runtime;
using Magic.Helpers;
using Magic.MagicGameplay;
using Magic.MagicLoading;
using Magic.RoomEditor;
using Magic.SceneManagement;
using Magic.UI;
using System.Collections.Generic;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;



/// <summary>
/// One component serves every TransitionType. Nearly every method branches on transitionType, so a
/// new type must be handled in OnEnableBehavior, OnLerpJourneyDone, LoadNextLevel and LoadLevel to
/// behave fully.
/// </summary>
public class LevelTransitionBehaviour : MagicBehavior, IOnEnable, IOnDisable, IOnFixedUpdate
    {
        /// <summary>
        /// When true, OnEnableBehavior subscribes CheckToSpawnWhenShortcut. That handler
        /// deactivates the whole controller object until the persistent beginFistRun flag has been
        /// set by OnInputDone.
        /// </summary>
        public bool isShortCutElevator = false;
        /// <summary>
        /// Scales the elevator animator's "SpeedMultiplier" parameter and both fake-player lerp
        /// speeds. The cancel lerp in OnFixedUpdate does not use it.
        /// </summary>
        public float animMultiplierSpeed = 1.0f;
        /// <summary>
        /// NextSubLevel, ChangeWorld and Boss open a selection menu. Nathalie and SecretEnd start
        /// the video ending. The other types only play the elevator animation after the walk-in;
        /// Start is the arrival elevator and never accepts input.
        /// </summary>
        public enum TransitionType { FirstLevel, NextSubLevel, RestRoom, Start, CustomRoom, EndOfDemo, ChangeWorld, Boss, Nathalie, SecretEnd}
        public TransitionType transitionType;
        public SceneReference CustomRoom;
        /// <summary>
        /// Set by OnValidateWorld or GoToNathalie. LoadLevel reads it for the ChangeWorld and
        /// Nathalie types.
        /// </summary>
        public DALevelManagerData.DALevelInfo LevelGenInfo {
            get; set;
        }
        /// <summary>
        /// Set by one of the three validate callbacks. For NextSubLevel, LoadLevel passes it
        /// together with CurrentGenDesc, which only OnValidateChunck sets.
        /// </summary>
        public LevelChunkData CurrentChunk {
            get; set;
        }
        public LevelChunkData.GenDescriptorInfo CurrentGenDesc {
            get; set;
        }
        /// <summary>
        /// Set only by OnValidateBoss and read by LoadLevel for the Boss type.
        /// </summary>
        public string LevelToLoad
        {
            get;set;
        }
        public string PlayerAnimToPlay = "";
        /// <summary>
        /// Awake hashes these names once, so later edits to the strings do not change what plays.
        /// The endOfDemo names are passed as plain strings and are not hashed.
        /// </summary>
        public string ElevatorAnimArrivalToPlay = "";
        public string ElevatorAnimDiggingToPlay = "";
        /// <summary>
        /// An empty specificElevatorAnimToPlay makes StartElevatorTransition take the digging path.
        /// An empty specificFakePlayerAnimToPlay skips the fake-player animation.
        /// </summary>
        public string specificElevatorAnimToPlay = "";
        public string specificFakePlayerAnimToPlay = "";
        public string endOfDemoElevatorAnimToPlay = "";
        public string endOfDemoFakePlayerAnimToPlay = "";
        /// <summary>
        /// Set as a trigger on the elevator animator one fixed frame after enable for non-Start
        /// types, and on player spawn for Start.
        /// </summary>
        public string startEmergingAnimToPlay = "StartEmerging";
        /// <summary>
        /// Shown at the real player's centre in OnInputDone and hidden again in ShowPlayer.
        /// </summary>
        public GameObject fakePlayer;
        public GameObject endPositionInElevator;
        public GameObject endPositionBeforeElevator;
        /// <summary>
        /// Target of the fake book during both lerp phases, and where ShowPlayer places the real
        /// book when setBookPos is true.
        /// </summary>
        public GameObject bookPosition;
        public GameObject fakeBook;
        public GameObject mask;
        public BasicObjectSpawner playerspawner;
        public CustomTimelineCinematic customTimeline;
        public LockCameraActivable influenceTarget;
        public ElevatorSelectionUI selectChunkUI;
        public ElevatorSelectionUI bossSelectUI;
        public GameObject endVideo;
        /// <summary>
        /// OnInputDone is attached to listerner, which LinkAllDependencies fills from children when
        /// unset. inputListener is the field whose icon, cooldown and enabled state this class
        /// toggles.
        /// </summary>
        public InputListener listerner;
        public ControllerAnimation animCtrl;
        public ControllerAnimation fakePlayerAnimCtrl;
        public InputListener inputListener;
        /// <summary>
        /// Phase-one progress per second. With lerpSpeed 2, multiplier 1 and a fixedDeltaTime of
        /// 0.02, lerpJourney grows by 0.04 per step and reaches 1 after 25 steps (0.5 s).
        /// </summary>
        public float lerpSpeed = 2f;
        public float lerpSpeedToInside = 5.0f;
        /// <summary>
        /// Scale the fake player reaches at the end of phase two. The default of zero shrinks it to
        /// nothing inside the elevator.
        /// </summary>
        public Vector3 InPositionFinalSize = new Vector3(0.0f,0.0f,0.0f);
        public float timeActivationAfterArrival = 1.0f;
        /// <summary>
        /// Delay before the digging animation starts in StartElevatorTransition when no specific
        /// elevator animation is set.
        /// </summary>
        public float timeAfterLeavingWhenPlayerIsInPlace = 1.0f;
        /// <summary>
        /// onInputAction runs at the end of OnInputDone. onTransitionStart runs in FadeOutDone,
        /// after the fade and before everything is unloaded.
        /// </summary>
        public List<GameAction> onInputAction = new List<GameAction>();
        public List<GameAction> onTransitionStart = new List<GameAction>();

        /// <summary>
        /// Set when OnInputDone accepts input and blocks further presses. While it is true,
        /// OnFixedUpdate turns off the real player's renderer object on every step.
        /// CloseSelectionMenu or NathalieFadeOutDone clears it.
        /// </summary>
        private bool transitionInProgress = false;
        private Vector3 baseScale;
        private Vector3 basePos;
        private Vector3 bookBasePos;
        private bool inputEnable = true;

        /// <summary>
        /// Hashed at field initialisation, so it is ready before Awake runs.
        /// </summary>
        private int animSpeedMultiplierParam = Animator.StringToHash("SpeedMultiplier");
        private int elevatorAnimArrivalNameIndex;
        private int elevatorAnimDiggingNameIndex;
        private int specificElevatorAnimIndexToPlay = 0;
        private int specificFakePlayerAnimIndexToPlay = 0;

        /// <summary>
        /// These three flags mark the fake player's phases: walk to endPositionBeforeElevator,
        /// slide and shrink into the elevator, and walk back out after a menu is cancelled. All
        /// three share lerpJourney, which each phase resets to 0 when it starts.
        /// </summary>
        private bool canLerp = false;
        private bool canLerpInside = false;
        private bool canLerpCancel = false;
        private float lerpJourney = 0.0f;
        /// <summary>
        /// Set by OnRoomLoaded when the saved room loaded before any player existed. OnPlayerSpawn
        /// then teleports instead of hiding the player.
        /// </summary>
        private bool teleportInRoom = false;
        /// <summary>
        /// Checked at the top of LoadNextLevel and cleared in OnEnableBehavior.
        /// </summary>
        private bool isLoadingNextLevel = false;
        /// <summary>
        /// Recorded when the temporary item holder reports a spawn on interaction. If the walk-in
        /// ends less than 3 s after timeWhenSpawn, OnLerpJourneyDone is delayed by 1.5 s.
        /// </summary>
        private bool hasSpawnTemporaryItems = false;
        private float timeWhenSpawn = 0.0f;

        public void Awake()
        {
            // Empty names are hashed too. The specific animations are only played after their
            // source strings have been checked for empty in StartElevatorTransition.
            elevatorAnimArrivalNameIndex = Animator.StringToHash(ElevatorAnimArrivalToPlay);
            elevatorAnimDiggingNameIndex = Animator.StringToHash(ElevatorAnimDiggingToPlay);
            specificElevatorAnimIndexToPlay = Animator.StringToHash(specificElevatorAnimToPlay);
            specificFakePlayerAnimIndexToPlay = Animator.StringToHash(specificFakePlayerAnimToPlay);
        }

        public void OnEnableBehavior()
        {
            // A boss elevator with a null or empty bossElevatorList deactivates its own controller
            // and returns before subscribing to anything. Removing handlers that were never added
            // in OnDisableBehavior has no effect in C#.
            if (this.transitionType == TransitionType.Boss)
            {
                if (PermanentUpgradesManager.singleton.bossElevatorList == null || PermanentUpgradesManager.singleton.bossElevatorList.Count <= 0)
                {
                    this.controller.gameObject.SetActive(false);
                    return;
                }
            }
            animCtrl.SetFloat(animSpeedMultiplierParam, animMultiplierSpeed);
            if (isShortCutElevator)
            {
                // Static event, so OnDisableBehavior must remove this handler. Otherwise a
                // disabled elevator would still be called on the next first spawn.
                PlayerSpawner.ToDoOnFirstPlayerSpawn += CheckToSpawnWhenShortcut;
            }

            // Every non-Start elevator listens for input. RestRoom also sets inputEnable to false
            // for timeActivationAfterArrival and plays the arrival animation one fixed frame
            // later.
            if (transitionType != TransitionType.Start)
            {
                if (animCtrl)
                {
                    animCtrl.SetBool(Animator.StringToHash("IsStart"), false);
                }
                listerner.toRunOnPress += OnInputDone;
                if(transitionType == TransitionType.RestRoom)
                {
                    inputEnable = false;
                    MagicUtility.RunAfter(() => { inputEnable = true; }, timeActivationAfterArrival);
                    MagicUtility.RunAfterOneFixedFrame(() => { animCtrl.PlayAnim(elevatorAnimArrivalNameIndex); });
                }
				MagicUtility.RunAfterOneFixedFrame(() => { animCtrl.SetTrigger(Animator.StringToHash(startEmergingAnimToPlay)); });
			}
            // The Start elevator never takes input. It waits for the player spawn and the room
            // load to decide between the emerging sequence and teleporting to a saved position,
            // and keeps the fake player's renderers off.
            if(transitionType == TransitionType.Start)
            {
                if (animCtrl)
                {
                    animCtrl.SetBool(Animator.StringToHash("IsStart"), true);
                }
                playerspawner.ToDoOnSpawned += OnPlayerSpawn;
                fakePlayerAnimCtrl.DisableRenderersAndLock();
                teleportInRoom = false;
                if(LevelManager.singleton)
                {
                    // Subscribed only when LevelManager.singleton exists. The matching removal in
                    // OnDisableBehavior is guarded the same way.
                    LevelManager.singleton.onRoomLoaded += OnRoomLoaded;
                }
            }

            // Pattern matching subscribes only when selectChunkUI is the matching subclass. One
            // field therefore serves either level selection (OnValidateChunck) or world selection
            // (OnValidateWorld).
            if (selectChunkUI is ElevatorLevelSelectionUI levelSelectionUI)
            {
                levelSelectionUI.OnValidateLevel += OnValidateChunck;
            }

            if (selectChunkUI is ElevatorWorldSelectionUI worldSelectionUI)
            {
                worldSelectionUI.OnValidateLevel += OnValidateWorld;
            }

            if (bossSelectUI is BossElevatorSelectionUI bossSelectionUI)
            {
                bossSelectionUI.OnValidateLevel += OnValidateBoss;
            }
            isLoadingNextLevel = false;
        }

        public void OnDisableBehavior()
        {
            listerner.toRunOnPress -= OnInputDone;
            PlayerSpawner.ToDoOnFirstPlayerSpawn -= CheckToSpawnWhenShortcut;

            if (selectChunkUI is ElevatorLevelSelectionUI levelSelectionUI)
            {
                levelSelectionUI.OnValidateLevel -= OnValidateChunck;
            }

            if (selectChunkUI is ElevatorWorldSelectionUI worldSelectionUI)
            {
                worldSelectionUI.OnValidateLevel -= OnValidateWorld;
            }

            if (bossSelectUI is BossElevatorSelectionUI bossSelectionUI)
            {
                bossSelectionUI.OnValidateLevel -= OnValidateBoss;
            }
            if (LevelManager.singleton)
            {
                LevelManager.singleton.onRoomLoaded -= OnRoomLoaded;
            }
        }

        /// <summary>
        /// Hides a shortcut elevator on the first spawn until beginFistRun is true. That flag is
        /// set the first time any elevator accepts input in OnInputDone.
        /// </summary>
        public void CheckToSpawnWhenShortcut(UserControllableSimple controllerSimple)
        {
            if(!PersistentGameData.instance.allData.beginFistRun)
            {
                this.controller.gameObject.SetActive(false);
            }
        }

        public void OnFixedUpdate()
        {
            float step;
            // The walk-in phases run only for non-Start elevators. The cancel phase and the
            // renderer hiding below run for every type.
            if (transitionType != TransitionType.Start)
            {
                if (canLerp)
                {
                    // lerpJourney is not clamped here. Vector3.Lerp clamps t, so the fake player
                    // stays on the target once the value passes 1, and the distance check then
                    // ends the phase.
                    lerpJourney += lerpSpeed * animMultiplierSpeed * Time.fixedDeltaTime;
                    fakePlayer.transform.position = Vector3.Lerp(basePos, endPositionBeforeElevator.transform.position, lerpJourney);
                    if(fakeBook)
                    {
                        fakeBook.transform.position = Vector3.Lerp(bookBasePos, bookPosition.transform.position, lerpJourney);
                    }
                    // Flips the fake player's x scale so it faces endPositionBeforeElevator. Right
                    // of the target needs a negative x, left needs a positive x, and each check
                    // changes the sign only when it is wrong.
                    if (fakePlayer.transform.position.x > endPositionBeforeElevator.transform.position.x && fakePlayer.transform.localScale.x > 0)
                    {
                        fakePlayer.transform.localScale = new Vector3(fakePlayer.transform.localScale.x * -1, fakePlayer.transform.localScale.y, fakePlayer.transform.localScale.z);
                    }
                    if (fakePlayer.transform.position.x < endPositionBeforeElevator.transform.position.x && fakePlayer.transform.localScale.x < 0)
                    {
                        fakePlayer.transform.localScale = new Vector3(fakePlayer.transform.localScale.x * -1, fakePlayer.transform.localScale.y, fakePlayer.transform.localScale.z);
                    }
                    // Vector2.Distance ignores z. Within 0.1 units, phase two starts from the
                    // current position with lerpJourney reset to 0, and the fake player's
                    // IsInPlace flag is set.
                    if (Vector2.Distance(fakePlayer.transform.position, endPositionBeforeElevator.transform.position) < .1f)
                    {
                        canLerp = false;
                        basePos = fakePlayer.transform.position;
                        // fakeBook is null-checked here, like the guarded uses around it.
                        if (fakeBook) bookBasePos = fakeBook.transform.position;
                        fakePlayerAnimCtrl.SetBool(Animator.StringToHash("IsInPlace"), true);
                        lerpJourney = 0.0f;
                        canLerpInside = true;
                    }
                }
                if (canLerpInside)
                {
                    // Clamped to 1, unlike phase one. With lerpSpeedToInside 5, multiplier 1 and a
                    // fixedDeltaTime of 0.02, it takes 10 steps.
                    lerpJourney = Mathf.Clamp(lerpJourney + (lerpSpeedToInside * animMultiplierSpeed * Time.fixedDeltaTime), 0f , 1.0f);
                    fakePlayer.transform.position = Vector3.Lerp(basePos, endPositionInElevator.transform.position, lerpJourney);
                    // Scale follows the fraction of the basePos to endPositionInElevator path
                    // actually covered. It starts from the real player's scale taken in
                    // OnInputDone with x made positive, because the sign only carries facing.
                    fakePlayer.transform.localScale = Vector3.Lerp(new Vector3(Mathf.Abs(baseScale.x), baseScale.y, baseScale.z), InPositionFinalSize, MagicGeometry.InverseLerpOnVector3(basePos, endPositionInElevator.transform.position, fakePlayer.transform.position));
                    if (fakeBook)
                    {
                        fakeBook.transform.position = Vector3.Lerp(bookBasePos, bookPosition.transform.position, lerpJourney);
                    }
                    // Both phase flags are cleared in the same step, so OnLerpJourneyDone is
                    // called, or scheduled, only once for each walk-in.
                    if (lerpJourney >= 1.0f)
                    {
                        if(hasSpawnTemporaryItems && Time.time - timeWhenSpawn < 3)
                        {
                            MagicUtility.RunAfter(()=> { OnLerpJourneyDone(); }, 1.5f) ;
                        }
                        else { OnLerpJourneyDone(); }
                        canLerp = false;
                        canLerpInside = false;
                    }
                }
            }
            // Runs for 0.15 s of fixed time, regardless of animMultiplierSpeed, toward a point
            // half a unit below the real player's centre, growing the scale to one. The check for
            // exactly 1 works because step is clamped.
            if(canLerpCancel)
            {
                lerpJourney += Time.fixedDeltaTime;
                step = Mathf.Clamp(lerpJourney / .15f, 0f, 1.0f);
                Vector3 pos = PlayerSpawner.GetFirstPlayer().fight.GetCenterOfController() + Vector3.down * .5f;
                fakePlayer.transform.position = Vector3.Lerp(basePos, pos, step);
                fakePlayer.transform.localScale = Vector3.Lerp(baseScale, Vector3.one, step);
                if (step == 1)
                {
                    canLerpCancel = false;
                }
            }
            // Re-checked on every fixed step while the transition is in progress, so the real
            // player's renderer is turned off again if it becomes active.
            if(transitionInProgress && PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().anim.GetCurrentRendererObject().activeInHierarchy)
            {
                PlayerSpawner.GetFirstPlayer().anim.GetCurrentRendererObject().SetActive(false);
            }

        }

        /// <summary>
        /// Chooses what follows the walk-in. With TransitionType.Nathalie, the special ending is
        /// chosen when artefact 0 has an amount of 3 or more (amount 3 gives true, amount 2 gives
        /// false), and the game run is paused first. SecretEnd always uses the special ending with
        /// PART2. Every other type only plays the elevator animation.
        /// </summary>
        private void OnLerpJourneyDone()
        {
            if (transitionType == TransitionType.NextSubLevel || transitionType == TransitionType.ChangeWorld)
            {
                OpenSelectionMenu();
                return;
            }
            if(transitionType == TransitionType.Boss)
            {
                OpenBossSelectionMenu();
                return;
            }
            if (transitionType == TransitionType.Nathalie)
            {
                bool specialEnd = false;
                var art0 = DeathApPlayerData.Instance.GetArtefactData(0);
                if (art0 != null && art0.artefactAmount >= 3)
                {
                    specialEnd = true;
                }
                GameRunManager.singleton?.OnPause(true);
                StartNathalieTransition(specialEnd, NathalieVideoLauncher.EndingState.PART1);
                return;
            }
            if (transitionType == TransitionType.SecretEnd)
            {
                StartNathalieTransition(true, NathalieVideoLauncher.EndingState.PART2);
                return;
            }
            StartElevatorTransition();
        }

        /// <summary>
        /// Handler for the Start elevator's spawner. If OnRoomLoaded already found the saved room,
        /// the player is teleported there. Otherwise the player is hidden for the emerging
        /// sequence, and the level manager is told only when there is no save or the save is in the
        /// first room.
        /// </summary>
        protected void OnPlayerSpawn(GameObject spawner)
        {
            fakePlayerAnimCtrl.SetBool(Animator.StringToHash("IsStart"), true);
            animCtrl.SetTrigger(Animator.StringToHash(startEmergingAnimToPlay));
            if(teleportInRoom)
            {
                SpawnOnSpecificRoom();
                return;
            }
            HidePlayer(spawner);
            if(CurrentLevelSaveDataManager.singleton.data == null || CurrentLevelSaveDataManager.singleton.data.IsInFirstLevelRoom())
            {
                OnPlayerSpawnAction();
            }
        }

        protected void OnPlayerSpawnAction()
        {
            DALevelManager.Instance.OnPlayerSpawned(this);
        }

        /// <summary>
        /// With a save outside the first room, this waits for the room whose graph index and layout
        /// index match the saved ones. If a player already exists, the teleport runs 0.1 s later;
        /// otherwise teleportInRoom defers it to OnPlayerSpawn.
        /// </summary>
        protected void OnRoomLoaded(RoomData roomData)
        {
            if(CurrentLevelSaveDataManager.singleton.data == null || CurrentLevelSaveDataManager.singleton.data.IsInFirstLevelRoom())
            {
                return;
            }
            if(CurrentLevelSaveDataManager.singleton.data.playerPositionRoomIndex == roomData.runtimeIndexInGraph
                && CurrentLevelSaveDataManager.singleton.data.playerPositionRoomLayoutIndex == roomData.runtimeLayoutIndex)
            {
                if(PlayerSpawner.GetFirstPlayer())
                {
                    MagicUtility.RunAfter(()=> { SpawnOnSpecificRoom(); }, .1f);
                    return;
                }
                teleportInRoom = true;
            }
        }

        /// <summary>
        /// Tells the level manager the player spawned, runs the player's spawn hook, teleports to
        /// the saved position and restores the saved sound parameters. ShowPlayer(false) leaves the
        /// book where the teleport put it.
        /// </summary>
        private void SpawnOnSpecificRoom(UserControllableSimple controllerSimple = null)
        {
            OnPlayerSpawnAction();
			(PlayerSpawner.GetFirstPlayer() as PlayerDeathApprenticeControllableController)?.ToDoOnSpawn(true);
			TeleporterManager.singleton.TeleportToWithoutTransition(CurrentLevelSaveDataManager.singleton.data.playerPosition);
            CurrentLevelSaveDataManager.singleton.ApplySavedSoundParams();

            ShowPlayer(false);
		}

		/// <summary>
		/// Makes the spawned player invisible and hides its book. For one fixed frame it blocks
		/// input while the state machine is moved to "Wait". The hiding is applied again two fixed
		/// steps later.
		/// </summary>
		protected void HidePlayer(GameObject spawner)
        {
            MagicCustomController controller = spawner.GetComponent<MagicCustomController>();
            PlayerControllerAnimation playerAnim = null;
            if (controller.TryGetSpecificBehavior(out playerAnim))
            {
                playerAnim.DontRenderOnSpawn = true;
                playerAnim.DisableRenderersAndLock();
                if (controller.TryGetSpecificBehavior(out BookHolder book))
                {
                    if (book.AttachedBook)
                    {
                        book.HideVisual();
                    }
                }
            }
            InputHandlerHelper.NoInput = true;
            MagicUtility.RunAfterOneFixedFrame(() => { 
                if(controller.TryGetSpecificBehavior(out UserControllableSimple userControllableSimple))
                {
                    userControllableSimple.Statemachine.TransitionTo("Wait");
                }
				InputHandlerHelper.NoInput = false;
			});
            MagicUtility.RunAfter(() => {
                if (playerAnim)
                {
                    playerAnim.DisableRenderersAndLock();
                }
                if (controller.TryGetSpecificBehavior(out BookHolder book))
                {
                    if (book.AttachedBook)
                    {
                        book.HideVisual();
                    }
                }
			}, Time.fixedDeltaTime * 2);

			
		}

        public void ShowPlayer(bool setBookPos = true)
        {
            // Re-enables the pause menu input that OnInputDone disabled. A missing pause menu is
            // only logged.
            if (GameObject.FindObjectOfType<PauseMenu>()) GameObject.FindObjectOfType<PauseMenu>().DisableInput = false;
            else MagicDebug.DebugLogError("Cannot find pauseMenu in LevelTransitionBehaviour");
            // Exceptions while restoring the player are logged and not rethrown, so the fake
            // player and fake book below are still hidden.
            try
            {
                if (PlayerSpawner.AtLeastOneSpawnedPlayer())
                {
                    UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
                    if(firstPlayer)
                    {
                        firstPlayer.Statemachine.TransitionTo("NormalMovement");
                        InputHandlerHelper.NoInput = false;
                        PlayerControllerAnimation playerAnim = null;
                        if (firstPlayer.controller.TryGetSpecificBehavior(out playerAnim))
                        {
                            playerAnim.DontRenderOnSpawn = false;
                            playerAnim.EnableRendererAndUnlock();
                        }
                        DA_GameRunManager.singleton.CanExecuteActions = true;
                        DA_GameRunManager.singleton.OnPlayerSpawned();

                        if (firstPlayer.controller.TryGetSpecificBehavior(out BookHolder book))
                        {
                            if (book.AttachedBook)
                            {
                                book.DisplayVisual();
                                if(setBookPos)
                                {
                                    // Puts the real book where the fake book ended, unless the
                                    // caller is teleporting the player.
                                    book.AttachedBook.controller.transform.position = bookPosition.transform.position;
                                }
                            }
                        }
                    }
                    
                }
            }
            catch (System.Exception e)
            {
                MagicDebug.DebugLogException(e);
            }

            if (fakePlayer)
            {
                fakePlayer.SetActive(false);
            }
            if (fakeBook)
            {
                fakeBook.SetActive(false);
            }
        }

        /// <summary>
        /// Restores the real player and removes the invincibility source that OnInputDone added
        /// under this component.
        /// </summary>
        public void OnFakePlayerAnimationEnd()
        {
            ShowPlayer();
            UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
            if (firstPlayer.controller.TryGetSpecificBehavior(out DamageReceiver damageRecev))
            {
                damageRecev.RemoveInvincibleSource(this);
            }
        }

        public void OnInputDone(UserControllableSimple controller)
        {
            // Input is ignored while a transition is running, while the game is paused, during a
            // charged attack, or during a rest-weapon attack. Other attacks are stopped so the
            // player can enter.
            if (transitionInProgress)
            {
                return;
            }
            
            var pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
            if (pauseMenu != null && pauseMenu.IsPaused)
            {
                return;
            }

            UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
            PlayerMeleeFightComponent meleeFight = (firstPlayer as PlayerDeathApprenticeControllableController).playerFight;
            if (meleeFight.IsInChargeAtk)
            {
                return;
            }
            if (meleeFight.IsInAtk)
            {
                if (meleeFight.UseRestWeaponAttack)
                {
                    return;
                }

                meleeFight.StopAllAttacks();
            }
            // A true return from OnInteractElevator records the time, which can later delay
            // OnLerpJourneyDone by 1.5 s.
            if(firstPlayer.controller.TryGetSpecificBehavior<TemporaryItemHolder>(out TemporaryItemHolder temporaryItemHolder) && temporaryItemHolder != null)
            {
                if(temporaryItemHolder.OnInteractElevator())
                {
                    hasSpawnTemporaryItems = true;
                    timeWhenSpawn = Time.time;
                }
            }
            // Phase one starts on the next fixed step, from the real player's centre and with the
            // real player's scale. lerpJourney is reset because the cancel phase may have left it
            // above 0.
            canLerp = true;
            baseScale = firstPlayer.controller.transform.localScale;
            basePos = firstPlayer.fight.GetCenterOfController();
            fakePlayer.transform.position = basePos;
            lerpJourney = 0;
            inputListener.showIcon = false;
            // The real book is hidden and the fake book starts at its position. Without an
            // attached book the fake book stays inactive.
            if (firstPlayer.controller.TryGetSpecificBehavior(out BookHolder book))
            {
                if (book.AttachedBook)
                {
                    bookBasePos = book.AttachedBook.controller.transform.position;
                    if (fakeBook)
                    {
                        fakeBook.transform.position = bookBasePos;
                        fakeBook.SetActive(true);
                    }
                    book.HideVisual();
                }
            }
            // Invincibility is keyed by this component, so CloseSelectionMenu,
            // OnFakePlayerAnimationEnd and LoadNextLevel add or remove the same source.
            if (firstPlayer.controller.TryGetSpecificBehavior(out DamageReceiver damageRecev))
            {
                damageRecev.AddInvincibleSource(this);
                firstPlayer.InvisibleFromEnemies = true;
            }
            onInputAction?.Execute(this);
            firstPlayer.Statemachine.TransitionTo("Wait");
            fakePlayer.SetActive(true);

            // Initial facing is set from the elevator interior. Phase one then corrects it against
            // endPositionBeforeElevator, and phase two replaces the scale altogether.
            if (fakePlayer.transform.position.x > endPositionInElevator.transform.position.x)
            {
                fakePlayer.transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                fakePlayer.transform.localScale = new Vector3(1, 1, 1);
            }

			// Marks the first run as begun. Shortcut elevators read this in
			// CheckToSpawnWhenShortcut.
			if (!PersistentGameData.instance.allData.beginFistRun)
			{
				PersistentGameData.instance.allData.beginFistRun = true;
			}

            firstPlayer.controller.TryGetSpecificBehavior(out PlayerControllerAnimation playerAnim);
            if (playerAnim != null)
            {
                playerAnim.DisableRenderers();
            }

            if (transitionType == TransitionType.EndOfDemo)
            {
                CinematicManager.StartCinematic(customTimeline, CinematicManager.singleton.playerCamera.CameraComp);
            }
            // Pause input stays off until ShowPlayer or CloseSelectionMenu turns it back on.
            pauseMenu.DisableInput = true;
            transitionInProgress = true;
            ClassicPlayerCamera.singleton.ResetPotentialZoom();
            firstPlayer.anim.OnVisibilityChanged?.Invoke(false);
        }

        /// <summary>
        /// Locks the camera on influenceTarget, builds and shows the chunk or world menu, and
        /// pauses the game run. The close handler is removed again in CloseSelectionMenu, so
        /// repeated opens do not stack it.
        /// </summary>
        public void OpenSelectionMenu()
        {
            influenceTarget.Activate();
            selectChunkUI.Init();
            selectChunkUI.onMenuClose += CloseSelectionMenu;
            selectChunkUI.DisplayUI();
            GameRunManager.singleton?.OnPause(true);
        }
        /// <summary>
        /// Same as OpenSelectionMenu, but for bossSelectUI. A boss choice reaches OnValidateBoss.
        /// </summary>
        public void OpenBossSelectionMenu()
        {
            influenceTarget.Activate();
            bossSelectUI.Init();
            bossSelectUI.onMenuClose += CloseSelectionMenu;
            bossSelectUI.DisplayUI();
            GameRunManager.singleton?.OnPause(true);
        }
        /// <summary>
        /// Plays the elevator animation and disables inputListener. Two seconds later it fades out
        /// and calls NathalieFadeOutDone with the chosen ending.
        /// </summary>
        public void StartNathalieTransition(bool specialEnd, NathalieVideoLauncher.EndingState state)
        {
            StartElevatorTransition();
            inputListener.enabled = false;
            MagicUtility.RunAfter(()=> {
                FadeTransitionManager.singleton.DoFadeOut(0, () => { NathalieFadeOutDone(specialEnd, state); }, UIParams.Instance.defaultFadeDurationTransition);
            }, 2.0f);
        }

        /// <summary>
        /// Spawns the endVideo prefab and hands it the ending. The screen fades back in only for
        /// the non-special PART1 case; the other cases are left faded.
        /// </summary>
        public void NathalieFadeOutDone(bool specialEnd, NathalieVideoLauncher.EndingState state)
        {
            transitionInProgress = false;
            var video = GameObject.Instantiate(endVideo).GetComponentInChildren<NathalieVideoLauncher>();
            video.Setup(specialEnd, state, this);
            if(!specialEnd && video.GetState() == NathalieVideoLauncher.EndingState.PART1)
            {
                FadeTransitionManager.singleton.DoFadeIn();
            }
        }

        /// <summary>
        /// Undoes OnInputDone after a menu is dismissed. It moves the real player to the fake
        /// player's x while keeping y and z. The cancel phase starts from the fake player's current
        /// position and scale, and the handlers, invincibility, temporary-item delay and pause are
        /// all cleared.
        /// </summary>
        public void CloseSelectionMenu()
        {
            transitionInProgress = false;
            (SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu).DisableInput = false;
            canLerpCancel = true;
            lerpJourney = 0;
            var pos = PlayerSpawner.GetFirstPlayer();
            pos.controller.transform.position = new Vector3(fakePlayer.transform.position.x, pos.controller.transform.position.y, pos.controller.transform.position.z);
            basePos = fakePlayer.transform.position;
            baseScale = fakePlayer.transform.localScale;
            fakePlayerAnimCtrl.PlayAnim("Cancel");
            inputListener.TriggerCooldown();
            inputListener.showIcon = true;
            influenceTarget.Deactivate();
            if (selectChunkUI)
            {
                selectChunkUI.onMenuClose -= CloseSelectionMenu;
            }
            if (bossSelectUI)
            {
                bossSelectUI.onMenuClose -= CloseSelectionMenu;
            }
            if (pos.controller.TryGetSpecificBehavior(out DamageReceiver damageRecev))
            {
                damageRecev.RemoveInvincibleSource(this);
                pos.InvisibleFromEnemies = false;
            }
            hasSpawnTemporaryItems = false;
            GameRunManager.singleton?.OnPause(false);
        }

        /// <summary>
        /// Stores the chosen chunk and generation info for LoadLevel, plays the leaving animation,
        /// and sends the chunk's category with a SELECT_A_CHUNK event.
        /// </summary>
        public void OnValidateChunck(LevelChunkData selectedChunk, LevelChunkData.GenDescriptorInfo genDescriptorInfo)
        {
            this.CurrentChunk = selectedChunk;
            this.CurrentGenDesc = genDescriptorInfo;
            StartElevatorTransition();
            EventManager.SendMessage(this.CurrentChunk.category, ELEVATOR_ACTION.SELECT_A_CHUNK);
        }

        /// <summary>
        /// The first sub-level of the chosen world becomes CurrentChunk. CurrentGenDesc is left
        /// unchanged.
        /// </summary>
        public void OnValidateWorld(DALevelManagerData.DALevelInfo selectedWorld)
        {
            this.LevelGenInfo = selectedWorld;
            this.CurrentChunk = LevelGenInfo.GetFirstSubLevel();
            StartElevatorTransition();
        }
        /// <summary>
        /// Uses the last sub-level of the boss level and asks it for possible chunks with the
        /// current sub-level seed and no mandatory chunks. The last chunk returned is used, so the
        /// level needs at least one sub-level and that call must return at least one chunk.
        /// </summary>
        public void OnValidateBoss(string levelName)
        {
            this.LevelToLoad = levelName;
            var levelInfo = DALevelManager.singleton.GetLevelInfo(levelName);
            var chunks = levelInfo.subLevels[levelInfo.subLevels.Length - 1].GetPossibleChunks(DALevelManager.Instance.GetCurrentSubLevelSeed(), new List<DALevelManagerData.MandatoryChunk>(), levelInfo, levelInfo.IsSubLevelIconic(levelInfo.subLevels.Length - 1));
            this.CurrentChunk = chunks[chunks.Count - 1];
            StartElevatorTransition();
        }

        /// <summary>
        /// Loads the level info named "World 9" and goes straight to LoadNextLevel without the
        /// elevator animation. LoadLevel reads LevelGenInfo for the ChangeWorld and Nathalie types.
        /// </summary>
        public void GoToNathalie()
        {
            var world9 = DALevelManager.singleton.GetLevelInfo("World 9");
            this.LevelGenInfo = world9;
            this.CurrentChunk = LevelGenInfo.GetFirstSubLevel();
            LoadNextLevel();
        }

        /// <summary>
        /// EndOfDemo plays its named animations on both animators. Otherwise, an empty specific
        /// elevator animation means the digging animation after timeAfterLeavingWhenPlayerIsInPlace
        /// with the mask shown; a set one plays immediately.
        /// </summary>
        public void StartElevatorTransition()
        {
            if (transitionType == TransitionType.EndOfDemo)
            {
                animCtrl.PlayAnim(endOfDemoElevatorAnimToPlay);
                fakePlayerAnimCtrl.PlayAnim(endOfDemoFakePlayerAnimToPlay);
            }
            else
            {
                if (specificElevatorAnimToPlay == "")
                {
                    MagicUtility.RunAfter(() => { animCtrl.PlayAnim(elevatorAnimDiggingNameIndex); }, timeAfterLeavingWhenPlayerIsInPlace);
                    mask.SetActive(true);
                }
                else
                {
                    animCtrl.PlayAnim(specificElevatorAnimIndexToPlay);
                }
                if(specificFakePlayerAnimToPlay != "")
                {
                    fakePlayerAnimCtrl.PlayAnim(specificFakePlayerAnimIndexToPlay);
                }
            }
        }
        /// <summary>
        /// Selection types unpause here because opening their menu paused the run. The player is
        /// made invincible and game run actions are stopped before the fade, whose completion calls
        /// FadeOutDone.
        /// </summary>
        public void LoadNextLevel()
        {
            if (isLoadingNextLevel) return;
            switch (transitionType)
            {
                case TransitionType.NextSubLevel:
                case TransitionType.ChangeWorld:
                case TransitionType.Boss:
                    GameRunManager.singleton?.OnPause(false);
                    break;
                case TransitionType.FirstLevel:
                default:
                    break;
            }
            UserControllableSimple firstPlayer = PlayerSpawner.GetFirstPlayer();
            if (firstPlayer && firstPlayer.controller.TryGetSpecificBehavior(out DamageReceiver damageRecev))
            {
                damageRecev.AddInvincibleSource(this);
                firstPlayer.InvisibleFromEnemies = false;
            }
            DA_GameRunManager.singleton.CanExecuteActions = false;
            FadeTransitionManager.singleton.DoFadeOut(0, FadeOutDone, UIParams.Instance.defaultFadeDurationTransition);
        }
        /// <summary>
        /// Shows the loading screen, flags the level transition, runs onTransitionStart and saves
        /// the player flags. Only after every loaded scene is unloaded does LoadLevel run.
        /// </summary>
        private void FadeOutDone()
        {
            if (LoadingScreen.singleton)
            {
                LoadingScreen.singleton.Show(0);
            }
            DALevelManager.Instance.IsInLevelTransition = true;
            DA_GameRunManager.singleton.CanExecuteActions = false;
            onTransitionStart?.Execute(this);
            DeathApPlayerData.Instance.SavePlayerFlags(0);
            LoadScheduler.UnloadAll(() => { LoadLevel(); });
            
        }

        private void LoadLevel()
        {
            // CursesManager is told to draw new curses before any loader runs.
            CursesManager.singleton.ShouldDrawNewCurses = true;
            // Start, EndOfDemo and SecretEnd fall into default and load nothing here.
            switch (transitionType)
            {
                case TransitionType.FirstLevel:
                    DALevelManager.Instance.LoadRunFirstLevel();
                    break;
                case TransitionType.ChangeWorld:
                case TransitionType.Nathalie:
                    DALevelManager.Instance.LoadNextWorld(this.LevelGenInfo);
                    break;
                case TransitionType.NextSubLevel:
                    DALevelManager.Instance.LoadNextSubLevel(this.CurrentChunk, this.CurrentGenDesc);
                    break;
                case TransitionType.Boss:
                    DALevelManager.Instance.LoadSelectedLevel(LevelToLoad);
                    break;
                case TransitionType.RestRoom:
                    DALevelManager.Instance.LoadRestRoom();
                    break;
                case TransitionType.CustomRoom:
                    LoadCustomRoom();
                    break;
                default:
                    break;
            }
            // Cleared as soon as the selected load call returns.
            DALevelManager.Instance.IsInLevelTransition = false;
        }

        private void LoadCustomRoom()
        {
            // A null CustomRoom loads nothing. A non-null one is added on top of the currently
            // loaded scenes.
            if (CustomRoom == null)
            {
                return;
            }
            LoadScheduler.LoadScene(CustomRoom, null, LoadSceneMode.Additive, null, null);
        }
        /// <summary>
        /// Fills listerner and animCtrl from the controller's children only when the inspector left
        /// them unset.
        /// </summary>
        protected override void LinkAllDependencies()
        {
            if(listerner == null)
            {
				listerner = this.controller.GetComponentInChildren<InputListener>();
			}
            if(animCtrl == null)
            {
                animCtrl = this.controller.GetComponentInChildren<ControllerAnimation>();
            }
        }
	}
