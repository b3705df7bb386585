/*
 * Extends the traditional controller animation with player-specific idle, ritual and visibility
 * handling. UpdateWaiting counts still, grounded time against a threshold randomised on awake and
 * switches to a random waiting idle once the threshold is passed. Finished weapon animation
 * overrides trigger a ritual animation, optionally after a delay, unless the player is swapping or
 * attacking. Renderer refreshes also honour a spawn-hide flag and turn off the VFX folder in the
 * Lobby and RestRoom scenes.
 */
using UnityEngine;
using Magic.StateMachine;
using Magic.Helpers;

public class PlayerControllerAnimation : TraditionalControllerAnimation, IOnAwake
{
  public ControllerMovement movement;
  public PlayerMeleeFightComponent meleeFight;

  public int idleAnimCount = 1;
  public float minTimeBeforeWaitingAnim = 5f;
  public float maxTimeBeforeWaitingAnim = 10f;

  public int weaponRitualIndex = 1;
  public bool canCancelRitual = true;

  public float weaponRitualDelay = 0.1f;

  public GameObject playerVFXFolder;

  public bool IsSwapping { get; set; }
  public bool DontRenderOnSpawn { get; set; }

  public UserControllable userCtrl;

  private float effectiveWaitBeforeWaitIdleAnim = 0f;
  private float timeSinceNotMoving = 0f;

  private PauseMenu pauseMenu;
  /// <summary>
  /// The pause menu is looked up by module name on first access and cached afterwards.
  /// </summary>
  public PauseMenu PauseMenu
  {
    get
    {
      if (pauseMenu == null)
      {
        pauseMenu=SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
      }
      return pauseMenu;
    }
  }

  private void OnEnable()
  {
    meleeFight.OnWeaponAnimOverrideDone += OnWeaponChanged;
  }

  private void OnDisable()
  {
    meleeFight.OnWeaponAnimOverrideDone -= OnWeaponChanged;
  }

  public override void OnAwake()
  {
    base.OnAwake();
    ChooseNewRandomTimeIdleWaiting();
  }

  private void ChooseNewRandomTimeIdleWaiting()
  {
    // The float overload of Random.Range is used, so any time between the min and max can be
    // chosen.
    effectiveWaitBeforeWaitIdleAnim = Random.Range(minTimeBeforeWaitingAnim, maxTimeBeforeWaitingAnim);
  }

  /// <summary>
  /// Resets the idle timer and returns to the normal idle, so the next waiting animation needs
  /// another full wait.
  /// </summary>
  public void EndOfIdleWaiting()
  {
    timeSinceNotMoving = 0.0f;
    IdleTypeAnimParam = IdleType.normal;
  }

  public override void RefreshRenderer()
  {
    base.RefreshRenderer();

    if (DontRenderOnSpawn)
    {
      // The current renderer object is deactivated after the base refresh, so a refresh cannot
      // reveal the player while DontRenderOnSpawn is set.
      GetCurrentRendererObject().SetActive(false);
    }

    if (canEnableRenderers)
    {
      visibilityRenderer.enabled = true;
    }

    UpdateVFXFolder();
  }

  protected override void DisableAllRenderers(bool exceptCurrent = false)
  {
    base.DisableAllRenderers(exceptCurrent);
    if (!exceptCurrent)
    {
      visibilityRenderer.enabled = false;
    }
  }

  private void UpdateVFXFolder()
  {
    if (playerVFXFolder == null) { return; }

    if (userCtrl && userCtrl.roomChange.myRoom)
    {
      if (userCtrl.roomChange.myRoom.gameObject.scene.name == "Lobby" || userCtrl.roomChange.myRoom.gameObject.scene.name == "RestRoom")
      {
        playerVFXFolder.SetActive(false);
        return;
      }
    }
    playerVFXFolder.SetActive(true);
  }

  public void UpdateWaiting()
  {
    if (IdleTypeAnimParam == IdleType.normal || IdleTypeAnimParam == IdleType.waiting)
    {
      // A squared speed above 1 (speed above one unit) or being airborne counts as moving and
      // restarts the idle count.
      if (movement.Velocity.sqrMagnitude > 1f || !movement.GetIsGrounded())
      {
        timeSinceNotMoving = 0.0f;
        IdleTypeAnimParam = (int)IdleType.normal;
      }
      else if (!CinematicManager.isInCinematic)
      {
        // Each call adds one fixed timestep, so the threshold is reached after threshold ÷
        // fixedDeltaTime calls.
        timeSinceNotMoving += Time.fixedDeltaTime;

        if (timeSinceNotMoving > effectiveWaitBeforeWaitIdleAnim)
        {
          // A new waiting index is drawn only when entering the waiting idle, not on each call.
          // The int overload excludes its max, so idleAnimCount 3 yields 0 to 2.
          if (IdleTypeAnimParam != IdleType.waiting)
          {
            Animator.SetFloat(AnimToHashCode.idleTypeIndex, Random.Range(0, idleAnimCount));
          }
          IdleTypeAnimParam = IdleType.waiting;
        }
      }
    }
  }

  private void OnWeaponChanged(bool swapping)
  {
    if (weaponRitualDelay > 0f)
    {
      MagicUtility.RunAfter(() => 
      {
        PlayRitual(weaponRitualIndex, canCancelRitual, swapping);
      },
      weaponRitualDelay);
    }
    else
    {
      PlayRitual(weaponRitualIndex, canCancelRitual, swapping);
    }
  }

  public void PlayRitual(int ritualIndex, bool canExitRitual, bool swapping = false)
  {
    // A swap plays no ritual, whether the call came directly or after the delay.
    if (swapping) { return; }

    PlayerMeleeFightComponent pmfc = PlayerSpawner.GetFirstPlayer().controller.GetComponentInChildren<PlayerMeleeFightComponent>();
    if(pmfc && pmfc.IsInAtk)
    {
      return;
    }

    // A ritual that cannot be exited puts the first player into Wait and returns them to
    // NormalMovement one second later, independent of the animation length.
    if(!canExitRitual)
    {
      ((UserControllable)PlayerSpawner.GetFirstPlayer())?.Statemachine.TransitionTo("Wait", null);
      MagicUtility.RunAfter(()=> { ((UserControllable)PlayerSpawner.GetFirstPlayer())?.Statemachine.TransitionTo("NormalMovement", null); }, 1f);
    }

    Animator.SetBool(AnimToHashCode.canExitRitual, canExitRitual);
    Animator.SetFloat(AnimToHashCode.ritualIndex, ritualIndex);
    Animator.SetTrigger(AnimToHashCode.playRitual);
  }

  protected override void LinkAllDependencies()
  {
    base.LinkAllDependencies();

    if (movement == null)
    {
      movement = controller.transform.root.GetComponentInChildren<ControllerMovement>();
    }

    if (userCtrl == null)
    {
      userCtrl = controller.transform.root.GetComponentInChildren<UserControllable>(); 
    }

    if (meleeFight == null)
    {
      meleeFight = controller.transform.root.GetComponentInChildren<PlayerMeleeFightComponent>();
    }
  }
}
