/*
 * Stationary hazard that wakes when the player comes near, turns to face them, prepares an attack
 * and then strikes on a fixed cooldown. A timer advanced in the fixed step drives this cycle:
 * preparation starts once the timer passes the cooldown minus the preparation lead time, and the
 * attack fires once it passes the full cooldown. An animation event calls EndOfAttack, which
 * resets the timer and can send the hazard back to idle. On death it plays a death animation,
 * hides its damage-receiving collider and respawns after a delay, waking again straight away if
 * the player is close.
 */
using Magic;
using Magic.Helpers;
using MagicGenerator.Editor;
using UnityEngine;

public class DestructibleDamageTrigger : MagicBehavior, IOnEnable, IOnFixedUpdate, IOnDisable
{
    // ------------------------------------------

    public GameObject colliderGO;
    
    /// <summary>
    /// Each of the three flags below is reset in OnEnableBehavior, Respawn and, in part,
    /// EndOfAttack.
    /// </summary>
    public GameObject spriteRenderer;

    public GameObject receiveCollider;

    public BoxCollider2D myCol;

    public CheapControllerAnimation controllerAnim;
    
    public ClassicHealthManager healthManager;

    public DeathManager deathManager;
    
    public ClassicFightComponent fightComponent;
    
    public DestructibleDamageTriggerData data;

    public AnimationClip AwakenIdleCip;
    
    private bool isAttacking;
    
    private bool isInRange;
    
    private bool isInAttackPrep;
    
    /// <summary>
    /// Seconds since the last reset. Each block of OnFixedUpdate that runs adds one fixed step to
    /// it.
    /// </summary>
    private float timerCounter;
    
    private bool isDead;

    private int animPrepAttackParam;
    private int animAttackParam;
    private int animIsDead;
    private int animIsAwakenParam;
    private int animRespawn;
    private int animAttackPrepSpeedParam;

    /// <summary>
    /// Cleared when preparation starts and set again only in EndOfAttack or Respawn, so each cycle
    /// prepares once.
    /// </summary>
    private bool doPrepOnce = true;
    private bool mustAttack;

    public bool isAwaken { get; set; }

    public void OnEnableBehavior()
    {
        // Animator parameter names are hashed once here and reused by every animation call.
        animPrepAttackParam = Animator.StringToHash("AttackPrep");
        animAttackParam = Animator.StringToHash("Attack");
        animIsDead = Animator.StringToHash("Death");
        animIsAwakenParam = Animator.StringToHash("IsAwaken");
        animRespawn = Animator.StringToHash("Respawn");
        animAttackPrepSpeedParam = Animator.StringToHash("PrepAttackSpeed");

        timerCounter = 0;
        isAttacking = false;
        doPrepOnce = true;
        mustAttack = false;
        isInAttackPrep = false;

        isDead = false;
        isInRange = false;

        // Pairs with the unsubscribe in OnDisableBehavior.
        deathManager.OnDeath += OnDeath;
    }

    public void OnDeath(DeathManager deathManager)
    {
        isDead = true;
        controllerAnim.PlayAnim(animIsDead);
        // While dead the hazard cannot be hit, because the receiving collider is off.
        receiveCollider.SetActive(false);

        MagicUtility.RunAfter((() =>
        {
            Respawn();
        }), data.respawnTime);
    }

    public void Respawn()
    {
        healthManager.AddHealth();
        timerCounter = 0;
        isAttacking = false;
        doPrepOnce = true;
        mustAttack = false;
        isInAttackPrep = false;
        isDead = false;
        receiveCollider.SetActive(true);
        controllerAnim.PlayAnim(animRespawn);

        // The player is treated as in range when within half the box width. For example, a width
        // of 6 wakes it within 3 units.
        if (Vector3.Distance(PlayerSpawner.GetFirstPlayer().controller.transform.position, controller.transform.position) < myCol.size.x / 2)
        {
            isInRange = true;
            PlayerEnterAwakenCollider();
        }
    }

    public void OnFixedUpdate() 
    {
        if (!isDead) 
        {
            // Runs while the hazard is awake, or while it is still preparing after the player has
            // left.
            if (isAwaken || isInAttackPrep)
            {
                if (data.canFlipDuringAttack)
                {
                    CheckFacingToPlayer();
                }
                else if (!isInAttackPrep && !isAttacking)
                {
                    CheckFacingToPlayer();
                }
            
                if (mustAttack && doPrepOnce)
                {
                    if (isInRange)
                    {
                        StartPreparationAnim();
                    }
                }
                else if (timerCounter > data.attackCooldown - data.preparationAnimationTimer && doPrepOnce)
                {
                    if (isInRange)
                    {
                        StartPreparationAnim();
                    }
                }

                // The attack fires once the full cooldown has passed, but only from the preparing
                // state.
                if (timerCounter > data.attackCooldown && isInAttackPrep)
                {
                    ActivateAttackCollider();
                }
            
                timerCounter += Time.fixedDeltaTime;
            }

            // Lets a preparation that started before the player left still finish and strike.
            if (!isAwaken && isInAttackPrep)
            {
                if (timerCounter > data.attackCooldown)
                {
                    ActivateAttackCollider();
                }
            
                timerCounter += Time.fixedDeltaTime;
            }
        
            // The idle timer advances only up to the preparation threshold while no attack is
            // running.
            if (!isAttacking && timerCounter < data.attackCooldown - data.preparationAnimationTimer)
            {
                if (timerCounter > data.attackCooldown - data.preparationAnimationTimer && doPrepOnce)
                {
                    mustAttack = true;
                }
            
                timerCounter += Time.fixedDeltaTime;
            }
        }
    }

    public void BackToIdle()
    {
        isAwaken = false;
        receiveCollider.SetActive(false);

        // During preparation the timer and the awake animation are kept, so the pending attack
        // still fires.
        if (!isInAttackPrep)
        {
            timerCounter = 0;
            controllerAnim.SetBool(animIsAwakenParam, false);
        }
    }

    private void CheckFacingToPlayer()
    {
        if (PlayerSpawner.SpawnedPlayers.Count > 0)
        {
            // Only scales of exactly 1 or -1 are flipped. The hazard faces right when the scale is
            // 1 and the player is to its right.
            if (controller.transform.position.x < PlayerSpawner.GetFirstPlayer().controller.transform.position.x &&
                controller.transform.localScale.x == -1)
            {
                controller.transform.localScale = new Vector3(controller.transform.localScale.x * -1, 
                    controller.transform.localScale.y, controller.transform.localScale.z);
            }

            if (controller.transform.position.x > PlayerSpawner.GetFirstPlayer().controller.transform.position.x &&
                controller.transform.localScale.x == 1)
            {
                controller.transform.localScale = new Vector3(controller.transform.localScale.x * -1, 
                    controller.transform.localScale.y, controller.transform.localScale.z);
            }   
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The root object's tag is checked, so child colliders of the player count too.
        if (collision.gameObject.transform.root.tag == "Player")
        {
            isInRange = true;
        }
    }
    
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.transform.root.tag == "Player")
        {
            isInRange = false;
        }
    }

    public void PlayerEnterAwakenCollider()
    {
        controllerAnim.SetBool(animIsAwakenParam, true);
        isAwaken = true;
        receiveCollider.SetActive(true);
    }

    private void StartPreparationAnim()
    {
        // Playback speed makes the clip fit the set duration. For example, a 3 s clip over 1.5 s
        // plays at speed 2.
        float _speed = AwakenIdleCip.length / data.prepAttackAnimOverrideDuration;
        
        controllerAnim.SetFloat(animAttackPrepSpeedParam, _speed);
        controllerAnim.SetTrigger(animPrepAttackParam);
        doPrepOnce = false;
        isInAttackPrep = true;
        mustAttack = false;
        // The hazard can be hit while preparing, even if it is not awake.
        receiveCollider.SetActive(true);
    }

    private void ActivateAttackCollider()
    {
        // The fight component is looked up again if it was not linked earlier.
        if (fightComponent == null)
        {
            fightComponent = controller.GetComponentInChildren<ClassicFightComponent>();
        }
        
        if (fightComponent)
        {
            fightComponent.ChooseAndPerformAttack(false);
        }

        controllerAnim.SetTrigger(animAttackParam);
        isAttacking = true;
        isInAttackPrep = false;
    }

    public void EndOfAttack()
    {
        // The attack collider object is switched off if it is still active.
        if(colliderGO.activeInHierarchy)
            colliderGO.SetActive(false);
        
        
        timerCounter = 0;
        isAttacking = false;
        doPrepOnce = true;
        controllerAnim.ResetTrigger(animPrepAttackParam);
        controllerAnim.ResetTrigger(animAttackParam);

        // If the player left during the attack, the hazard returns to idle now.
        if (!isAwaken)
        {
            BackToIdle();
        }
    }

    public void OnDisableBehavior()
    {
        deathManager.OnDeath -= OnDeath;
    }

    protected override void LinkAllDependencies()
    {
        if (controllerAnim == null)
        {
            controllerAnim = controller.GetComponentInChildren<CheapControllerAnimation>();
        }

        if (healthManager == null)
        {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }

        if (deathManager == null)
        {
            deathManager = controller.GetComponentInChildren<DeathManager>();
        }
        
        if(fightComponent == null)
        {
            fightComponent = controller.GetComponentInChildren<ClassicFightComponent>();
        }
    }
}
