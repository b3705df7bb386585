/*
 * Applies fall damage when the controller lands after a drop. The ground check's leave and touch
 * events open and close a fall, and OnUpdate raises maxHeight to the highest controller center
 * seen in between. On landing, the drop from that peak picks a damage level from the data, which
 * hurts this controller and nearby enemies. OnEnableBehavior must run after LinkAllDependencies
 * has found the ground check, or no events are subscribed.
 */
using UnityEngine;
using Magic.StateMachine;
using System.Collections.Generic;

public class FallDamageBehaviour : MagicBehavior, IOnUpdate, IOnEnable, IOnDisable
{
  public FallDamageData data;
  public GroundCheck groundCheck;

  public StateMachine stateMachine;
  public ControllerMovement move;
  public ClassicHealthManager healthManager;
  public DamageReceiver dmgReceiver;

  /// <summary>
  /// Set by OnLeaveGround and cleared on landing or disable, so a fall interrupted by disabling
  /// deals no damage.
  /// </summary>
  public bool IsFalling { get; private set; }

  private Collider2D[] buffer = new Collider2D[32];
  private List<MagicCustomController> allTargets = new List<MagicCustomController>();

  private float maxHeight;
  public void OnEnableBehavior()
  {
    if (groundCheck)
    {
      groundCheck.OnLeaveGround += OnLeaveGround;
      groundCheck.OnTouchGround += OnTouchGround;
    }
  }

  public void OnDisableBehavior()
  {
    if (groundCheck)
    {
      groundCheck.OnLeaveGround -= OnLeaveGround;
      groundCheck.OnTouchGround -= OnTouchGround;
    }

    IsFalling = false;
  }

  public void OnUpdate()
  {
    if (IsFalling)
    {
      // Keeps the peak rather than the take-off height, so a jump that rises before dropping
      // measures the whole descent.
      maxHeight = Mathf.Max(maxHeight, move.GetControllerCenter().y);
    }
  }

  private void OnLeaveGround()
  {
    // Leaving the ground while the Attack state is active starts no fall, so such airborne moves
    // never cause fall damage.
    if (stateMachine.IsStateActive("Attack"))
    {
      return;
    }
    maxHeight = move.GetControllerCenter().y;
    IsFalling = true;
  }

  private void OnTouchGround()
  {
    if (!IsFalling)
    {
      return;
    }


    // Peak minus landing center, e.g. a peak of 10 and a landing at 4 give a height of 6.
    float height = maxHeight - move.GetControllerCenter().y;

    FallDamageData.FallDamageLevelInfo best = data.GetBestLevel(height);

    if (best != null)
    {
      DoFallDamage(best);
    }

    IsFalling = false;
  }

  private void DoFallDamage(FallDamageData.FallDamageLevelInfo fallInfo)
  {
    if (healthManager.IsDead) { return; }

    // A percentage of max life, e.g. 200 max life and a ratio of 10 give 200 × 0.1 = 20 damage.
    float amount = healthManager.CurrentMaxLife * (fallInfo.damageRatio.GetValue(controller) / 100f);

    FightComponent offensive = PlayerSpawner.GetFirstPlayer() ? PlayerSpawner.GetFirstPlayer().fight : null;

    FightCollider src = offensive?.fightCol;

    bool hasSrc = src != null;
    // The first player's collider settings are saved here and restored at the end, so the fall
    // damage type only applies during these OnTouch calls.
    int initialDamageType = hasSrc ? src.OverrideDamageType : 0;
    bool initialEnable = hasSrc && src.OverrideDamageTypeEnable;
    if (hasSrc)
    {
      src.OverrideDamageTypeEnable = true;
      src.OverrideDamageType = data.fallDamageType;
    }

    dmgReceiver.OnTouch(src, amount, default, offensive, hasSrc ? src.allData.CurrentData : default);

    if (fallInfo.onTouchGround!=null)
      fallInfo.onTouchGround.Execute(this);

    if (data.commonOnTouchGroundAction!=null)
      data.commonOnTouchGroundAction.Execute(this);

    List<MagicCustomController> allTargets = SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerInRadius(fallInfo.collisionRadius, groundCheck.controllerMovement.GetControllerBottom());
    // Stepping i back after RemoveAt keeps the element that slides into the freed slot from being
    // skipped; only enemies other than this controller remain.
    for (int i = 0; i < allTargets.Count; i++)
    {
      if (allTargets[i].controllerType != "Enemy" || allTargets[i] == controller)
      {
        allTargets.RemoveAt(i);
        i--;
      }
    }

    // Collision damage is scaled by this controller's max life, not by each target's.
    amount = healthManager.CurrentMaxLife * (fallInfo.collisionDamageRatio.GetValue(controller) / 100f);

    DamageReceiver dmg = null;
    for (int i = 0; i < allTargets.Count; i++)
    {
      dmg = null;
      // Targets need a DamageReceiver, must be alive and must have their bottom within
      // collisionHeight of this controller's bottom vertically.
      if (allTargets[i].TryGetSpecificBehavior(ref dmg) && !dmg.healthManager.IsDead && Mathf.Abs( (dmg.move.GetControllerBottom() - groundCheck.controllerMovement.GetControllerBottom()).y) < fallInfo.collisionHeight)
      {
        dmg.OnTouch(src, amount, default, offensive, hasSrc ? src.allData.CurrentData : default);
      }
    }

    if (hasSrc)
    {
      src.OverrideDamageTypeEnable = initialEnable;
      src.OverrideDamageType = initialDamageType;
    }
  }

  protected override void LinkAllDependencies()
  {
    if (groundCheck == null)
    {
      groundCheck = controller.GetComponentInChildren<GroundCheck>();
    }
    if(stateMachine==null)
    {
      stateMachine = controller.GetComponentInChildren<StateMachine>();
    }

    if(move==null)
    {
      move = controller.GetComponentInChildren<ControllerMovement>();
    }

    if (healthManager == null)
    {
      healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
    }

    if (dmgReceiver == null)
    {
      dmgReceiver = controller.GetComponentInChildren<DamageReceiver>();
    }
  }
}
