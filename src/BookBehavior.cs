/*
 * Moves a spawned book each fixed step. While idle it follows BookTarget at the bookData speed;
 * during an attack it homes on BookAttackTarget plus an offset, and after maxTravelTime it can
 * snap there. SetParam, SetChargeAttack and SetChannelAttack store settings that StartAttack and
 * the movement code then read, so they must be called before StartAttack. Charge and channel
 * attacks play a loop animation whose end trigger fires after a timer, and they stay in the attack
 * state until StopAttack is forced. It also matches the player's facing and plays the hit, death
 * and static animations.
 */
using Magic;
using Magic.Helpers;
using UnityEngine;

public class BookBehavior : BaseControllerMovement, IOnFixedUpdate
{
  public ControllerAnimation anim;
  public Animator animator;

  public BookBehaviorData bookData;

  /// <summary>
  /// Hashes are computed once per instance and must match the Animator's parameter names: the
  /// ...LoopParam fields hash loop index floats, and the ...LoopParamIndex fields hash end-of-loop
  /// triggers.
  /// </summary>
  int attackParamIndex = Animator.StringToHash("AttackIndex");
  int chargeLoopParam = Animator.StringToHash("ChargeLoopIndex");
  int chargeLoopParamIndex = Animator.StringToHash("EndChargeLoop");
  int channelLoopParam = Animator.StringToHash("ChannelLoopIndex");
  int channelLoopParamIndex = Animator.StringToHash("EndChannelLoop");
  int uturnParamIndex = Animator.StringToHash("Uturn");
  int ChannelStartAnimIndex = Animator.StringToHash("ChannelStart");

  int animHit = Animator.StringToHash("Hit");
  int animDeath = Animator.StringToHash("Death");
  int animStatic = Animator.StringToHash("Static");


  public SpriteRenderer spriteRenderer;

  public GameObject BookTarget { get; set; }
  public GameObject BookAttackTarget { get; set; }
  public Vector2 attackTargetOffset = new Vector2(0, 0);

  bool isInAttack = false;
  float speedinAttack = 0;
  bool isInPlace = false;
  float currentAttackIndex = 0;

  /// <summary>
  /// startingTime counts fixed-step seconds since StartAttack reset it; doOnceTravelTime limits the
  /// teleport to one per attack.
  /// </summary>
  float startingTime = 0f;
  float maxTravelTime = 0f;
  bool doOnceTravelTime = false;

  bool startAnimationWhenInPlace = false;
  bool doOnceAnimation = false;
  bool lockUturnWhenSpellStart = false;
  bool canBookMoveDuringAttack = false;
  float animationIndex;

  bool hasChargeAttack = false;
  int chargeAttackLoopIndex;
  float chargeAttackTimer;

  bool hasChannelAttack = false;
  int channelAttackLoopIndex;
  float channelAttackTimer;

  /// <summary>
  /// Exposes only the charge loop duration, not the channel one.
  /// </summary>
  public float loopTimer { get { return chargeAttackTimer; } }

  protected override void LinkAllDependencies()
  {
    if (anim == null)
      anim = controller.transform.root.GetComponentInChildren<ControllerAnimation>();

    if (animator == null)
      animator = controller.transform.root.GetComponentInChildren<Animator>();
  }

  public void Death()
  {
    anim.PlayAnim(animDeath);
  }

  public void HitReceive()
  {
    anim.PlayAnim(animHit);
  }

  public override void OnFixedUpdate()
  {
    if (isInAttack)
    {
      if (!isInPlace)
      {
        
        // Being within 0.2 units of the offset attack point counts as arrival. The attack
        // animation starts here only for plain attacks set to wait until in place, and only once
        // per attack.
        if (Vector2.Distance(controller.transform.position, (Vector2)BookAttackTarget.transform.position + attackTargetOffset) < 0.2f)
        {
          if(!doOnceAnimation && startAnimationWhenInPlace && !hasChargeAttack && !hasChannelAttack) {
            anim.SetFloat(attackParamIndex, animationIndex);
            anim.PlayAnim("Attack");
            doOnceAnimation = true;
          }
          if (!canBookMoveDuringAttack)
          {
            isInPlace = true;
          }
        }
        // Movement is proportional to the remaining distance, so the book slows as it nears the
        // point; for example, 2 units away at speed 5 adds a vector of length 10. This still runs
        // on the step the book arrives.
        Vector2 followDir = (Vector2)BookAttackTarget.transform.position + attackTargetOffset - (Vector2)controller.transform.position;
        AddMovement(followDir * speedinAttack);

        // Unless locked for the spell, flips the book horizontally by negating localScale.x
        // whenever the first player's sprite direction differs from the sign of the book's scale.
        if (!lockUturnWhenSpellStart && PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().uturnHandler.GetSpriteDirection() != Mathf.Sign(controller.transform.localScale.x))
        { 
          controller.transform.localScale = new Vector3(controller.transform.localScale.x * -1, controller.transform.localScale.y, controller.transform.localScale.z);
        }
       
      }
    }
    else
    {
      // Idle follow, skipped while no target is assigned.
      if (BookTarget != null)
      {
        Vector2 followDir = (Vector2)BookTarget.transform.position + bookData.bookTargetOffset - (Vector2)controller.transform.position;
        AddMovement(followDir * bookData.movementSpeed);
      }
    }

    // Movement added above accumulates and is applied here once per fixed step.
    ApplyCurrentFrameMove();
    
    // Outside attacks a facing mismatch fires the U-turn trigger instead of flipping the scale
    // here; the trigger resets after two fixed steps.
    if(PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().uturnHandler.GetSpriteDirection() != Mathf.Sign(controller.transform.localScale.x) && !isInAttack)
    {
        anim.SetTriggerAndReset(uturnParamIndex, Time.fixedDeltaTime * 2);
    }

    // startingTime is checked before it is incremented and must strictly exceed maxTravelTime; a
    // maxTravelTime of 0 turns this snap off.
    if (isInAttack && !doOnceTravelTime && maxTravelTime > 0 && startingTime > maxTravelTime)
    {
        controller.transform.position = BookAttackTarget.transform.position + (Vector3)attackTargetOffset;
        doOnceTravelTime = true;
    }

    startingTime += Time.fixedDeltaTime;
  }

  /// <summary>
  /// A forced stop, the only way here to end a charge or channel attack.
  /// </summary>
  public void StopAttackAfterPrepareLoop()
  { 
    StopAttack(true);
  }

    public void PlayAnimAttack(bool force = false)
    {
        // Plays when the attack isn't set to wait for arrival, or when forced; otherwise
        // OnFixedUpdate starts plain attacks on arrival.
        if (!startAnimationWhenInPlace | force)
        {
            anim.SetFloat(attackParamIndex, animationIndex);
            anim.PlayAnim("Attack");
        }
    }

    public void PlayChargeLoop()
    {
        anim.SetFloat(chargeLoopParam, chargeAttackLoopIndex);
        anim.PlayAnim("ChargeLoopStart");
       
        // Fires the end-loop trigger after chargeAttackTimer seconds, so the loop animation lasts
        // that long.
        MagicUtility.RunAfter(() =>
        {
            anim.SetTriggerAndReset(chargeLoopParamIndex, Time.fixedDeltaTime * 2);
        }, chargeAttackTimer, false, "");
    }

    public void PlayChannelLoop()
    {
        anim.SetFloat(channelLoopParam, (float)channelAttackLoopIndex);
        anim.PlayAnim(ChannelStartAnimIndex);

        MagicUtility.RunAfter(() =>
        {
            anim.SetTriggerAndReset(channelLoopParamIndex, Time.fixedDeltaTime * 2);
        }, channelAttackTimer, false, "");
    }


  /// <summary>
  /// Resets per-attack state and applies offsetRotation as a Z rotation right away. If both charge
  /// and channel flags are set, the charge branch wins.
  /// </summary>
  public void StartAttack(int attackIndex, float speedInAttack, Vector2 attackOffset, float offsetRotation)
  { 
    isInPlace = false;
    isInAttack = true;
    currentAttackIndex = attackIndex;
    speedinAttack = speedInAttack;
    attackTargetOffset = attackOffset;
    controller.transform.rotation = Quaternion.Euler(0, 0, offsetRotation);
    startingTime = 0f;
    doOnceAnimation = false;
    doOnceTravelTime = false;

        if (hasChargeAttack)
        {
            PlayAnimAttack();
            PlayChargeLoop();
        }
        else
        {
            if (hasChannelAttack)
            {
                PlayAnimAttack();
                PlayChannelLoop();
            }
            else
            {
                PlayAnimAttack();
            }
        }
    }

  public void StopAttack(bool forceStop = false)
  {
    // A plain attack stops on any call; charge or channel attacks keep homing on the attack target
    // until forceStop is true.
    if ((!hasChargeAttack && !hasChannelAttack)|| forceStop)
    { 
		isInAttack = false; 
    }
  }

    public void GoToStaticState(bool enable)
    {
        anim.SetBool(animStatic, enable);
    }

    /// <summary>
    /// The values are kept until the next call, so they also apply to later attacks that don't call
    /// this again.
    /// </summary>
    public void SetParam(float maxtraveltime, bool startanimationwheninplace, bool lockuturnwhenspellstart, bool canbookmoveduringattak, float animationindex)
    {
        maxTravelTime = maxtraveltime;
        startAnimationWhenInPlace = startanimationwheninplace;
        lockUturnWhenSpellStart = lockuturnwhenspellstart;
        canBookMoveDuringAttack = canbookmoveduringattak;
        animationIndex = animationindex;
    }

  /// <summary>
  /// Stored until the next call; StartAttack reads the flag, and PlayChargeLoop reads the index and
  /// the duration.
  /// </summary>
  public void SetChargeAttack(bool haschargeattack, int index, float looptime)
  { 
    hasChargeAttack = haschargeattack;
    chargeAttackLoopIndex = index;
    chargeAttackTimer = looptime;
  }

  public void SetChannelAttack(bool haschannelattack, int index, float looptime)
  {
    hasChannelAttack = haschannelattack;
    channelAttackLoopIndex = index;
    channelAttackTimer = looptime;
  }
}
