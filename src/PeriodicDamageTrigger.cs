/*
 * Runs a repeating attack cycle in fixed update. After firstActivationDelay, a counter rises
 * toward attackCooldown. The preparation trigger fires preparationAnimationTimer seconds before
 * the cooldown ends, then the attack trigger fires and the collider object is switched on.
 * Counting pauses while attacking, until EndOfAttack (called by the animation-event holder) hides
 * the collider and restarts the cycle.
 */
using UnityEngine;
using MDS;
using Magic.ScriptableObjectAction;
using Magic.Enum;
using UnityEngine.AddressableAssets;
using Magic.UI;

public class PeriodicDamageTrigger : MagicBehavior, IOnEnable, IOnFixedUpdate
{
    public GameObject colliderGO;
    public CheapControllerAnimation controllerAnim;

    public PeriodicDamageTriggerData data;

    private bool isAttacking = false;

    private float timerCounter;
    private float firstActivationtimer;

    private int animPrepAttackParam;
    private int animAttackParam;


    public void OnEnableBehavior()
    {
        animPrepAttackParam = Animator.StringToHash("AttackPrep");
        animAttackParam = Animator.StringToHash("Attack");

        timerCounter = 0;
        firstActivationtimer = 0;
        isAttacking = false;
        doPrepOnce = true;
    }

    bool doPrepOnce = true;
    public void OnFixedUpdate()
    {
        if(firstActivationtimer < data.firstActivationDelay)
        {
            firstActivationtimer += Time.fixedDeltaTime;
            return;
        }
        if (!isAttacking)
        {
            // With the defaults 5 and 1.5, preparation fires on the first step after the counter
            // passes 3.5, and the attack on the first step after it passes 5. doPrepOnce stops
            // preparation from firing again every step.
            if (timerCounter > data.attackCooldown - data.preparationAnimationTimer && doPrepOnce)
            {
                StartPreparationAnim();
            }
            if (timerCounter > data.attackCooldown)
            {
                ActivateAttackCollider();
            }
            timerCounter += Time.fixedDeltaTime;
        }
    }
       
    void StartPreparationAnim()
    {
        // The trigger is reset after five fixed steps, which is 0.1 seconds at a 0.02 fixed
        // timestep.
        controllerAnim.SetTriggerAndReset(animPrepAttackParam, Time.fixedDeltaTime *5 );
        doPrepOnce = false;
    }

    void ActivateAttackCollider()
    {
        controllerAnim.SetTriggerAndReset(animAttackParam, Time.fixedDeltaTime *5);
        colliderGO.SetActive(true);
        isAttacking = true;
    }

    public void EndOfAttack()
    {
        if (colliderGO.activeInHierarchy)
        {
            colliderGO.SetActive(false);
        }
        // Resetting these three fields restarts the cooldown; the first-activation delay is not
        // repeated.
        timerCounter = 0;
        isAttacking = false;
        doPrepOnce = true;
    }

    #region MagicBehavior
    protected override void LinkAllDependencies()
    {
        if (controllerAnim == null)
            controllerAnim = controller.GetComponentInChildren<CheapControllerAnimation>();
    }
    #endregion
}
