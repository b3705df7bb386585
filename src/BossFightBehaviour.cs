/*
 * Runs one boss encounter through the states None, Intro, Fight and Outro. Outside callers move it
 * forward by calling OnBeginIntro, OnAfterIntro, OnBeginOutro and OnAfterOutro in that order.
 * Start opens the doors and preloads the main reward and a random set of additional rewards, which
 * HandleRewards spawns after the outro. While the intro or outro plays, the first player can hold
 * cancel to speed up the active PlayableDirector. While IsInBossFight is set, Update makes sure
 * listed objects stay active and listed position targets stay registered. The spawner supplies the
 * boss through Link.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using Magic;
using Magic.Audio;
using Magic.Gameplay.GameRunEvents;
using Magic.GPE;
using Magic.GPE.Link;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.Particles;
using Magic.StateMachine;
using Magic.UI;
using Rewired;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Playables;

public class BossFightBehaviour : MonoBehaviour, INeedLinkFromSpawner
{
    /// <summary>
    /// The state picks the director UpdateInput works on; None turns cutscene input handling off.
    /// </summary>
    public enum BossFightState
    {
        None,
        Intro,
        Fight,
        Outro
    }

    public string bossLifeBarUIModuleName = "BossLifeBar";
    public bool isMiniBoss;
    /// <summary>
    /// Key given to GetOverrideReceiveDamage in HandleRewards; it selects the death actions put on
    /// the spawned reward.
    /// </summary>
    [ArenaDifficulty]
    public int bossDifficulty;

    public bool hasReward = true;
    public Sprite bossIcon;

    /// <summary>
    /// Opened at Start and in OnBeginOutro, closed in OnAfterIntro. OnBeginIntro also calls
    /// ReallyActivate on the BossFightDoorBehavior entries.
    /// </summary>
    public List<BaseDoor> doors = new List<BaseDoor>();
    public Transform rewardSpawnPosition;

    public GameAction[] onAfterIntroActions;
    public GameAction[] onAfterOutroActions;

    /// <summary>
    /// Started when cutscene speed-up begins and stopped when it ends; speedUp stops StartAll or
    /// StopAll from running again on every frame.
    /// </summary>
    public UpdatableGameActionGroup onSpeedCine;
    /// <summary>
    /// Root playable speed used while cancel is held; with 4 the cutscene plays four times as fast.
    /// </summary>
    public float skipCutsceneSpeed = 4;

    private MagicCustomController bossController;
    /// <summary>
    /// Built from this component's instance ID and used only to pick the additional rewards at
    /// Start.
    /// </summary>
    private MDSRandom random;

    /// <summary>
    /// Filled and loaded at Start, then handed one by one to the main reward in HandleRewards.
    /// </summary>
    private List<MagicAsset> additionalRewards = new List<MagicAsset>();

    /// <summary>
    /// Reactivated every frame by SecurityCheck if something turns them off while IsInBossFight is
    /// set.
    /// </summary>
    public GameObject[] shouldBeActiveDuringFight;

    /// <summary>
    /// Register is tried again every frame by SecurityCheck until each target reports it is
    /// registered.
    /// </summary>
    public InGamePositionTarget[] ShouldBeRegistered;

    public BossFightState CurrentState { get; private set; } = BossFightState.None;

    /// <summary>
    /// Cleared by DisableSpeedUpCine; only Start sets it back.
    /// </summary>
    bool canSpeedUp = true;

    /// <summary>
    /// True from OnBeginIntro until OnBeginOutro, covering both Intro and Fight; only then does
    /// Update run SecurityCheck.
    /// </summary>
    private bool IsInBossFight;
    /// <summary>
    /// Set when ChangeBossIcon subscribes to ForceHideAllUIChanged, so OnDisable unsubscribes only
    /// a handler that was added.
    /// </summary>
    private bool isRegistered;
    private bool speedUp;

    public PlayableDirector introDirector;
    public PlayableDirector outroDirector;

    public void Start()
    {
        random = new MDSRandom(true, GetInstanceID());

        // Deferred by one frame, so the doors open after the Start calls of this frame.
        MagicUtility.RunNextFrame(() => OpenDoors(true));

        IsInBossFight = false;
        CurrentState = BossFightState.None;
        canSpeedUp = true;

        // Loading the main collectible and the picked additional rewards here lets HandleRewards
        // instantiate them later. Mini bosses draw from miniBossRewards, other bosses from
        // bossRewards.
        if (hasReward)
        {
            SingletonMagic<ResourceLoader>.singleton.LoadSingle(SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.mainRewardCollectible);
            if (!isMiniBoss)
                DA_ArenaRewardSettings.Instance.bossRewards.randomL.GetAssetToSpawn(random.GetSeededRandom(), additionalRewards);
            else
                DA_ArenaRewardSettings.Instance.miniBossRewards.randomL.GetAssetToSpawn(random.GetSeededRandom(), additionalRewards);
            SingletonMagic<ResourceLoader>.singleton.LoadMany(additionalRewards);
        }
    }

    private void OnDisable()
    {
        IsInBossFight = false;
        CurrentState = BossFightState.None;
        // Ends any cutscene speed-up effects still running; it does nothing if none were started.
        StopSpeedUpUpdatable();

        if (isRegistered)
        {
            PlayerUIBehavior playerUIBehavior = null;
            (PlayerSpawner.GetFirstPlayer() as MagicBehavior)?.controller.TryGetSpecificBehavior(out playerUIBehavior);
            if (playerUIBehavior != null)
            {
                playerUIBehavior.ForceHideAllUIChanged -= OnForceHideUIChange;
            }
        }
    }

    private void OpenDoors(bool open)
    {
        foreach (BaseDoor door in doors)
        {
            door.OpenDoor(open);
        }
    }

    /// <summary>
    /// Finds the life bar module by name and swaps its portrait. If the player's UI is force-hidden
    /// at the time of the call, it hides the bar and subscribes, so later changes show or hide it.
    /// If the UI is visible at that moment, no subscription is made.
    /// </summary>
    public void ChangeBossIcon()
    {
        UIModule bossLifebar = SingletonMagic<UIModuleManager>.singleton.GetModule(bossLifeBarUIModuleName);
        if(bossLifebar)
        {
            DeathApprenticeBossLifeBar lifeBar = bossLifebar.GetComponentInChildren<DeathApprenticeBossLifeBar>();
            if(lifeBar != null)
            {
                lifeBar.ChangePortrait(bossIcon);
            }           

            PlayerUIBehavior playerUIBehavior = null;
            if(PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(out playerUIBehavior) && playerUIBehavior.forceHideAllUI.GetValue(playerUIBehavior.controller))
            {
                isRegistered = true;
                playerUIBehavior.ForceHideAllUIChanged += OnForceHideUIChange;
                bossLifebar.HideUI(true);
            }
        }
    }

    /// <summary>
    /// Makes the boss life bar follow the player's force-hide flag: visible when the flag is false,
    /// hidden when it is true.
    /// </summary>
    void OnForceHideUIChange(bool forceHide)
    {
        UIModule bossLifebar = SingletonMagic<UIModuleManager>.singleton.GetModule(bossLifeBarUIModuleName);
        if (bossLifebar == null)
            return;
        if (forceHide == false)
            bossLifebar.DisplayUI(true);
        else
            bossLifebar.HideUI(true);
    }

    /// <summary>
    /// Both the boss and the player get an invincibility source keyed on this component, so nobody
    /// takes damage during the intro.
    /// </summary>
    public void OnBeginIntro()
    {
        IsInBossFight = true;
        EnableBossDamage(false);
        EnablePlayerDamage(false);
        speedUp = false;
        CurrentState = BossFightState.Intro;
        foreach (BaseDoor door in doors)
        {
            if (door is BossFightDoorBehavior)
            {
                (door as BossFightDoorBehavior).ReallyActivate();
            }
        }
    }

    /// <summary>
    /// Puts the boss back to Idle, closes the doors, runs the intro actions and removes both
    /// invincibility sources before the state becomes Fight.
    /// </summary>
    public void OnAfterIntro()
    {
        ControllerAnimation controllerAnimation = null;
        if (bossController != null && bossController.TryGetSpecificBehavior(out controllerAnimation))
        {
            controllerAnimation.PlayAnim("Idle");
        }

        OpenDoors(false);
        onAfterIntroActions?.Execute(this);
        EnableBossDamage(true);
        EnablePlayerDamage(true);

        IsInBossFight = true;
        CurrentState = BossFightState.Fight;

        // Speed-up effects left from a skipped intro end here.
        StopSpeedUpUpdatable();

        // The event index comes from searching the generic event list for the first entry
        // containing "StartBoss"; FindIndex returns -1 when no entry matches.
        DA_GameRunManager.singleton?.SendGameRunEvent(new GenericGameRunEvent(0, SingletonSerializedScriptableObject<GenericGameRunEventList>.Instance.all.FindIndex((x) => x.Contains("StartBoss"))));
    }

    /// <summary>
    /// Opens the doors, cancels any melee attack and rest-attack feedback, and makes only the
    /// player invincible. The boss's invincibility was removed in OnAfterIntro and is not added
    /// back.
    /// </summary>
    public void OnBeginOutro()
    {
        OpenDoors(true);

        var melee = PlayerSpawner.GetFirstPlayer().fight as PlayerMeleeFightComponent;
        if (melee)
        {
            melee.StopAllAttacks();
            melee.restingWeapon.WeaponsInfoUI.ForceStopRestAttackFeedback();
        }

        EnablePlayerDamage(false);

        IsInBossFight = false;
        speedUp = false;
        CurrentState = BossFightState.Outro;
    }

    /// <summary>
    /// Runs the outro actions, spawns the rewards, returns the player's state machine to
    /// "NormalMovement" and finally removes the player's invincibility.
    /// </summary>
    public void OnAfterOutro()
    {
        for (int i = 0; i < onAfterOutroActions.Length; i++)
        {
            onAfterOutroActions[i].Action(this);
        }

        HandleRewards();

        IsInBossFight = false;
        CurrentState = BossFightState.None;
        StopSpeedUpUpdatable();

        StateMachine stateMachine = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(out stateMachine);
        if (stateMachine != null)
            stateMachine.TransitionTo("NormalMovement");

        EnablePlayerDamage(true);
    }

    /// <summary>
    /// Spawns the main reward at rewardSpawnPosition, or at this object's position when that is
    /// unset. It then gives the reward every additional reward and replaces its death actions with
    /// the group chosen by bossDifficulty. When the DamageReceiver is missing it logs an error and
    /// returns after the additional rewards were already added.
    /// </summary>
    public void HandleRewards()
    {
        if (!hasReward)
            return;
        var loadingResourcePool = PoolManager.InstantiateAtPos(SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.mainRewardCollectible, rewardSpawnPosition ? rewardSpawnPosition.position : transform.position, Quaternion.identity);
        DA_ArenaReward daReward = null;
        MagicCustomController mainRewardController = loadingResourcePool.Item1.GetComponent<MagicCustomController>();
        if (loadingResourcePool.Item1 && mainRewardController && mainRewardController.TryGetSpecificBehavior(out daReward))
        {
            for (int i = 0; i < additionalRewards.Count; i++)
            {
                daReward.AddAdditionalReward(additionalRewards[i]);
            }

            DamageReceiver dr = null;
            mainRewardController.TryGetSpecificBehavior(out dr);
            if(dr==null)
            {
                MagicDebug.DebugLogError("Damage receiver not found on reward arena collectible !", loadingResourcePool.Item1);
                return;
            }
            ArenaRewardSettings.OverrideReceiveDamageActions dcor = SingletonSerializedScriptableObject<ArenaRewardSettings>.Instance.GetOverrideReceiveDamage(bossDifficulty);
            if (dcor == null)
            {
                MagicDebug.DebugLogError($"Difficulty not found ({bossDifficulty}) for {GetType()} !", this);
            }
            else
            {
                dr.allToDoOnDeath.CurrentData = dcor.linkedReceiveDamageGroup;
            }
        }
    }

    /// <summary>
    /// This component is the invincibility source key, so the AddInvincibleSource and
    /// RemoveInvincibleSource calls pair up. Nothing happens before Link has set bossController.
    /// </summary>
    void EnableBossDamage(bool enable)
    {
        if (bossController == null)
            return;
        DamageReceiver dr = null;
        if (bossController.TryGetSpecificBehavior(out dr))
        {
            if (!enable)
                dr.AddInvincibleSource(this, true, false, 0, 0);
            else
                dr.RemoveInvincibleSource(this);
        }
    }

    /// <summary>
    /// Same source pairing as EnableBossDamage, applied to the first player; the null-conditional
    /// calls skip it when no player or controller exists.
    /// </summary>
    void EnablePlayerDamage(bool enable)
    {
        DamageReceiver dr = null;
        PlayerSpawner.GetFirstPlayer()?.controller?.TryGetSpecificBehavior(out dr);
        if (dr != null)
        {
            if (!enable)
                dr.AddInvincibleSource(this, true, false, 0, 0);
            else
                dr.RemoveInvincibleSource(this);
        }
    }
    void Update()
    {
        if (IsInBossFight)
        {
            SecurityCheck();
        }

        UpdateInput();
    }

    /// <summary>
    /// Skipped while a load is unloading or when no spawned player is alive. Exceptions are logged
    /// so that Update still reaches UpdateInput.
    /// </summary>
    void SecurityCheck()
    {
        try
        {
            if (!LoadSchedulerNotifier.isUnloading && PlayerSpawner.AtLeastOneSpawnedAlivePlayer())
            {
                for (int i = 0; i < shouldBeActiveDuringFight.Length; i++)
                {
                    if(shouldBeActiveDuringFight[i] && !shouldBeActiveDuringFight[i].activeSelf)
                    {
                        shouldBeActiveDuringFight[i].SetActive(true);
                    }
                }

                for (int i = 0; i < ShouldBeRegistered.Length; i++)
                {
                    if (ShouldBeRegistered[i] && !ShouldBeRegistered[i].IsRegistered())
                    {
                        ShouldBeRegistered[i].Register();
                        if (!ShouldBeRegistered[i].IsRegistered())
                        {
                            MagicDebug.DebugLogError("register FAILED for " + ShouldBeRegistered[i]);
                        }
                    }
                }
            }
        }
        catch (System.Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
    }

    /// <summary>
    /// Holding UICancel on the first Rewired player sets the root playable's speed to
    /// skipCutsceneSpeed; letting go sets it back to 1. Handling stops when the director is
    /// missing, its graph is invalid, the root speed is 0, or canSpeedUp is false. Because a speed
    /// of 0 is checked first, a paused director stays paused.
    /// </summary>
    void UpdateInput()
    {
        if (CurrentState == BossFightState.None)
            return;
        if (CurrentState == BossFightState.Intro || CurrentState == BossFightState.Outro)
        {
            PlayableDirector pd = CurrentState == BossFightState.Intro ? introDirector : outroDirector;
            if (pd == null || !pd.playableGraph.IsValid() || pd.playableGraph.GetRootPlayable(0).GetSpeed() == 0 || !canSpeedUp)
            {
                StopSpeedUpUpdatable();
                return;
            }
                
            if (ReInput.players.Players[0].GetButton(RewiredActions.UICancel))
            {
                pd.playableGraph.GetRootPlayable(0).SetSpeed(skipCutsceneSpeed);
                StartSpeedUpUpdatable();
            }
            else
            {
                pd.playableGraph.GetRootPlayable(0).SetSpeed(1);
                StopSpeedUpUpdatable();
            }
        }
    }
    void StartSpeedUpUpdatable()
    {
        if (onSpeedCine == null || speedUp)
            return;
        onSpeedCine.StartAll(this);
        speedUp = true;
    }
    void StopSpeedUpUpdatable()
    {
        if (onSpeedCine == null || speedUp == false)
            return;
        onSpeedCine.StopAll(this);
        speedUp = false;
    }

    /// <summary>
    /// Sets normal playback speed and blocks any further speed-up. In any state other than Intro it
    /// acts on outroDirector.
    /// </summary>
    public void DisableSpeedUpCine()
    {
        PlayableDirector pd = CurrentState == BossFightState.Intro ? introDirector : outroDirector;
        if (pd)
        {
            if (pd.playableGraph.IsValid())
                pd.playableGraph.GetRootPlayable(0).SetSpeed(1);
        }
        canSpeedUp = false;
    }

    public void Link(GameObject target)
    {
        bossController = target.GetComponent<MagicCustomController>();
    }
}
