/*
 * Tracks a player's normal and rare anima charges, capped together by data.GetMaxAnimaCharge.
 * TryToAddAnima rolls drops and spawns UI particles flying toward uiAnima, and UpdateAnimacount
 * adds charges, trading a normal charge for a rare one when the cap is reached. While in the
 * NormalMovement state, holding and releasing UseAnima spends one charge on a heal, and a hold
 * past timeToHoldToRareAnima asks for a rare charge. OnFixedUpdate measures the hold and fires
 * charge feedback once per hold. OnUpdate trims counts that exceed a lowered cap, and OnRelease
 * clears state when the object returns to its pool.
 */
using System.Collections;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

public class AnimaManager : MagicBehavior, IOnUpdate, IOnFixedUpdate, IOnEnable, IOnDisable, IPooled
{

    public PlayerDeathApprenticeControllableController player;
    public ClassicHealthManager healthManager;
    public Magic.StateMachine.StateMachine statemachine;
    public PlayerMeleeFightComponent fightComponent;
    public AnimaManagerData data;

    public GameAction ConvertLootForNormalAnima;
    public GameAction ConvertLootForRarelAnima;

    [HideInInspector]
    public UIAnima uiAnima;

    public AnimaCoolerManager animaCooler { get; set; }


    public int AnimaCount { get; set; } = 0;
    public int RareAnimaCount { get; set; } = 0;

    //ChanceToLoosePlus
    private float addedChance = 0;

    /// <summary>
    /// True when normal plus rare charges reach the cap; for example, cap 3 with 2 normal and 1
    /// rare counts as full.
    /// </summary>
    public bool HasMaxAnimaStock
    {
        get
        {
            return (AnimaCount + RareAnimaCount) >= data.GetMaxAnimaCharge(controller);
        }
    }

    /// <summary>
    /// Seconds UseAnima has been held, advanced in OnFixedUpdate, then read and reset on release in
    /// OnUpdate.
    /// </summary>
    private float holdedTime = 0;
    private bool isHolding = false;

    /// <summary>
    /// Cleared after each heal and set back by a timer of data.GetHealingCooldown seconds.
    /// </summary>
    bool canHeal = true;

    AnimaUIMovement animaMovement;

    /// <summary>
    /// Each flag lets its charge feedback fire once per hold, and both are set back on release.
    /// </summary>
    private bool feedbackOnceOnAttackChargePassed = true;
    private bool feedbackOnceOnConvertChargePassed = true;

    public void OnEnableBehavior()
    {
        RefreshDisplay();

        // Redraws whenever the cap changes; the matching unsubscribe is in OnDisableBehavior.
        data.maximumAnimaChargeHandle.OnValueChanged += OnMaxAnimaChargeChanged;
    }
    public void OnDisableBehavior()
    {
        data.maximumAnimaChargeHandle.OnValueChanged -= OnMaxAnimaChargeChanged;
    }

    /// <summary>
    /// Called from OnRelease, so a pooled instance starts with no charges, no bonus chance and no
    /// hold in progress.
    /// </summary>
    private void Reinit()
    {
        AnimaCount = 0;
        RareAnimaCount = 0;

        addedChance = 0;

        holdedTime = 0;
        isHolding = false;

        feedbackOnceOnAttackChargePassed = true;
        feedbackOnceOnConvertChargePassed = true;
    }

    public bool TryToAddAnima(int animaAmount, float chanceToLoot, float increaseRatio, int rareanimaamount, float rareanimachancetospawn, MonoBehaviour caller, out bool isRareAnima)
    {
        // Integer overload, so rand is a whole number from 0 to 100 inclusive. Loot succeeds when
        // rand is at most chanceToLoot plus the accumulated bonus, and rarity is checked only
        // inside that range. With chanceToLoot 30 and rare chance 5, rand 3 gives rare, 20 gives
        // normal and 50 fails.
        float rand = Random.Range(0, 101);

        isRareAnima = false;

        if (rand <= (chanceToLoot + addedChance))
        {
            if (rand < rareanimachancetospawn)
            {
                SpawnUIAnima(caller, true, rareanimaamount);
                isRareAnima = true;
            }
            else
            {
                SpawnUIAnima(caller, false, animaAmount);
                isRareAnima = false;
            }
            return true;
        }
        else
        {
            // Each miss raises the bonus by increaseRatio, and UpdateAnimacount resets it to 0
            // when a normal charge is added.
            addedChance += increaseRatio;
            return false;
        }
    }

    /// <summary>
    /// Spends one normal charge, and on success spawns a single rare particle from animaCooler.
    /// With no normal charge it logs an error and returns without spawning.
    /// </summary>
    public void TransformAnima(bool transformSucceed, MonoBehaviour animaCooler)
    {
        if (AnimaCount > 0)
        {
            AnimaCount -= 1;
        }
        else
        {
            Magic.Helpers.MagicDebug.DebugLogError("You can't tranform anima if you have no anima !");
            return;
        }

        if (transformSucceed)
        {
            SpawnUIAnima(animaCooler, true, 1);
        }
    }

    public void SpawnUIAnima(MonoBehaviour caller, bool isRareAnima, int animaAmout)
    {
        //AnimationHandling
        Vector3 spawnPos;
        ControllerMovement move = null;


        // Spawn point is the controller centre of a behaviour that has a ControllerMovement, or
        // else its controller position. Any other caller uses its own position raised by 2 units.
        if (caller is MagicBehavior behaviorCaller)
        {
            if (behaviorCaller.controller.TryGetSpecificBehavior(out move))
            {
                spawnPos = move.GetControllerCenter();
            }
            else
            {
                spawnPos = behaviorCaller.controller.transform.position;
            }
        }
        else
        {
            spawnPos = caller.transform.position + new Vector3(0, 2, 0);
        }

        // Spawns one particle per unit of animaAmout, parented under the UI canvas, and starts
        // each toward uiAnima with this manager passed along. Counts are not changed here.
        for (int i = 0; i < animaAmout; i++)
        {
            PoolManager.InstantiateAtPos(data.animaParticle, spawnPos, Quaternion.identity, uiAnima.baseCanvas.gameObject.transform).Item1.
                GetComponent<MagicCustomController>().TryGetSpecificBehavior(out animaMovement);
            animaMovement.StartMovement(spawnPos, uiAnima.gameObject, this, isRareAnima, animaAmout, uiAnima.baseCanvas);
        }

        // The data's spawn actions run once per call, not once per particle.
        if (isRareAnima)
        {
            for (int i = 0; i < data.allActionsOnRareAnimaSpawn.Length; i++)
            {
                data.allActionsOnRareAnimaSpawn[i]?.Action(caller);
            }
        }
        else
        {
            for (int i = 0; i < data.allActionsOnAnimaSpawn.Length; i++)
            {
                data.allActionsOnAnimaSpawn[i]?.Action(caller);
            }
        }
    }

    public void UpdateAnimacount(bool israreanima)
    {
        // Adds one arriving charge. Below the cap it just increments; at the cap one normal charge
        // is converted to rare whether the arrival was normal or rare, and a normal arrival is
        // then displayed as rare. For example, cap 3 with 2 normal and 1 rare plus a normal
        // arrival leaves 1 normal and 2 rare.
        UIAnima.UpdateType animaDisplayUpdate = UIAnima.UpdateType.Add;

        if (!HasMaxAnimaStock)
        {
            if (israreanima)
            {
                RareAnimaCount += 1;
                data.OnIncreaseRareAnimaActions(this);
            }
            else
            {
                AnimaCount += 1;
                // Only a normal charge landing below the cap resets the miss bonus.
                addedChance = 0;
                data.OnIncreaseAnimaActions(this);
            }
        }
        else if (israreanima && AnimaCount > 0)
        {
            RareAnimaCount += 1;
            AnimaCount -= 1;
            data.OnIncreaseRareAnimaActions(this);
        }
        else if (AnimaCount > 0)
        {
            RareAnimaCount += 1;
            AnimaCount -= 1;
            data.OnIncreaseRareAnimaActions(this);
            israreanima = true;
        }
        else
        {
            // At the cap with only rare charges the arrival is dropped, and the display is told
            // nothing was added.
            animaDisplayUpdate = UIAnima.UpdateType.None;
        }

        uiAnima.UpdateAnimaDisplay(this, animaDisplayUpdate, israreanima);
    }

    public void OnUpdate()
    {
        //Anima Use
        if (statemachine.IsStateActive("NormalMovement"))
        {
            //Anima Attack 
            if (player.inputHandler.GetInputValue(InputKeyCode.UseAnima))
            {
                // Any frame with the key down marks a hold; the release branch runs on the first
                // frame the key is up afterwards.
                isHolding = true;
            }
            else if (isHolding && !player.inputHandler.GetInputValue(InputKeyCode.UseAnima))
            {
                isHolding = false;

                // Uses the hold time accumulated by OnFixedUpdate before it is cleared.
                ChoseAnimaFunction(holdedTime);

                holdedTime = 0;

                feedbackOnceOnAttackChargePassed = true;
                feedbackOnceOnConvertChargePassed = true;
            }
        }

        //RefreshAnimaAmount from
        if (AnimaCount + RareAnimaCount > data.GetMaxAnimaCharge(controller))
        {
            // Trims counts when the cap has dropped below the current total, taking normal charges
            // first. For example, cap 3 with 1 normal and 4 rare gives excess 2, so normal goes to
            // 0 and the remaining -1 is added to rare, leaving 3.
            int animaExcess = AnimaCount + RareAnimaCount - data.GetMaxAnimaCharge(controller);

            if (AnimaCount > animaExcess)
            {
                AnimaCount -= animaExcess;
            }
            else
            {
                int animaExcessBeforeNegation = AnimaCount - animaExcess;

                AnimaCount = 0;

                RareAnimaCount += animaExcessBeforeNegation;
                if (RareAnimaCount < 0)
                {
                    RareAnimaCount = 0;
                }
            }

            uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.None, false);
            uiAnima.Resetparticle();
        }
    }

    public void OnFixedUpdate()
    {
        if (isHolding)
        {
            // Once the hold reaches timeToHoldToConvertSouls both feedback action sets fire, each
            // only once until release.
            if (holdedTime >= data.timeToHoldToConvertSouls)
            {
                if (feedbackOnceOnAttackChargePassed)
                {
                    data.OnSuperAttackChargePassedActions(this);
                    feedbackOnceOnAttackChargePassed = false;
                }

                if (feedbackOnceOnConvertChargePassed)
                {
                    data.OnConvertSoulChargedPassedAction(this);
                    feedbackOnceOnConvertChargePassed = false;
                }
            }

            holdedTime += Time.fixedDeltaTime;
        }
    }

    private void ChoseAnimaFunction(float timeholded)
    {
        // A release after more than timeToHoldToRareAnima seconds asks for a rare charge; either
        // way one charge goes to healing.
        if (timeholded > data.timeToHoldToRareAnima)
        {
            AnimaHeal(1, data.GetHealingAmount(controller), true);
        }
        else
        {
            AnimaHeal(1, data.GetHealingAmount(controller), false);
        }
    }

    private void AnimaHeal(float animatoheal, float healamount, bool forceRareUse)
    {
        if (canHeal && (AnimaCount + RareAnimaCount) >= animatoheal)
        {
            // && binds tighter than ||, so the rare branch runs when rare use is forced and a rare
            // charge exists, or when no normal charge is left (the total check above then
            // guarantees a rare one). That branch heals permanent damage, while the other adds
            // ordinary health.
            if (forceRareUse && RareAnimaCount > 0 || AnimaCount == 0)
            {
                healthManager.HealPermanentDamage(data.GetPermanentDamageHealingAmount(controller));
                RareAnimaCount -= 1;

                data.OnHealWithRareAnimaActions(this);
                uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.Consume, true);
            }
            else
            {
                healthManager.AddHealth(healamount, false, healthManager.controller);
                AnimaCount -= 1;

                data.OnHealActions(this);
                uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.Consume, false);
            }

            canHeal = false;

            // Healing stays locked until this cooldown timer fires.
            Magic.Helpers.MagicUtility.RunAfter(() => { canHeal = true; }, data.GetHealingCooldown(controller)); ;
        }
    }

    /// <summary>
    /// Passed as the completion callback to PerformAnimaAttack. Consumes
    /// animaAttackChargeToBeConsummed charges, normal first, clamping each count at zero.
    /// </summary>
    public void AttackDone()
    {
        for (int i = 0; i < data.animaAttackChargeToBeConsummed; i++)
        {
            if (AnimaCount > 0)
            {
                AnimaCount -= 1;
                if (AnimaCount < 0)
                {
                    AnimaCount = 0;
                }
            }
            else
            {
                RareAnimaCount -= 1;
                if (RareAnimaCount < 0)
                {
                    RareAnimaCount = 0;
                }
            }
        }

        uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.None, false);
    }

    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
    }

    public void OnRelease()
    {
        // Pool release clears charges and hold state.
        Reinit();
    }

    private void AnimaConvertSouls()
    {
        // Counts are copied first because the loops decrement them. Each charge triggers one
        // conversion action of its kind, normal charges before rare.
        int animaAmountToConvert = AnimaCount;
        int rareAnimaAmountToConvert = RareAnimaCount;

        for (int i = 0; i < animaAmountToConvert; i++)
        {
            ConvertLootForNormalAnima.Action(this);
            AnimaCount -= 1;
            if (AnimaCount < 0)
            {
                AnimaCount = 0;
            }
        }

        for (int i = 0; i < rareAnimaAmountToConvert; i++)
        {
            ConvertLootForRarelAnima.Action(this);
            RareAnimaCount -= 1;
            if (RareAnimaCount < 0)
            {
                RareAnimaCount = 0;
            }
        }

        data.OnConvertSoulActions(this);
        uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.None, false);
    }

    private void AnimaSuperAttack()
    {
        // Requires enough total charges and a current attack that can be cancelled; charges are
        // only spent when AttackDone is called back.
        if (AnimaCount + RareAnimaCount >= data.animaAttackChargeToBeConsummed)
        {
            if (fightComponent.CanCancelAttack(fightComponent.playerMeleeData.CurrentData.animaAttackCancelAttackType))
            {
                fightComponent.PerformAnimaAttack(AttackDone);

                data.OnSuperAttackActionActions(this);
            }
        }
    }

    /// <summary>
    /// Fills only references left unassigned, searching the controller's children.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (this.player == null)
        {
            this.player = controller.GetComponentInChildren<PlayerDeathApprenticeControllableController>();
        }

        if (this.healthManager == null)
        {
            this.healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }

        if (this.fightComponent == null)
        {
            this.fightComponent = controller.GetComponentInChildren<PlayerMeleeFightComponent>();
        }

        if (this.statemachine == null)
        {
            this.statemachine = controller.GetComponentInChildren<Magic.StateMachine.StateMachine>();
        }
    }

    public void RefreshDisplay()
    {
        uiAnima.UpdateAnimaDisplay(this, UIAnima.UpdateType.None, false);
    }

    /// <summary>
    /// Ignores the new value and redraws from the current counts.
    /// </summary>
    private void OnMaxAnimaChargeChanged(int newValue)
    {
        RefreshDisplay();
    }
}
