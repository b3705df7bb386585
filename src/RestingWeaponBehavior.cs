/*
 * Fills a rest-attack gauge as the player's melee hits land on enemies and drives its UI, book
 * effects and engage actions. Each hit restarts one of three weapon timers; every running timer
 * adds one to a multiplier, so hitting with several weapons fills the gauge faster. Timers expire
 * after timerMaxTime seconds without a hit, lowering the multiplier, and when the last one expires
 * the whole gauge empties. Crossing a full gauge runs the availability actions once,
 * EngageRestAttack and DisengageRestAttack follow the rest input, and UseResting spends the gauge.
 * Pooling calls OnRelease to return everything to its starting values.
 */
using System.Collections;
using MagicLoading.Runtime.Loading;
using Sirenix.OdinInspector;
using UnityEngine;

public class RestingWeaponBehavior : MagicBehavior, IOnEnable, IOnDisable, Magic.Packages.MagicLoading.Runtime.Loading.IPooled
{
    [System.Serializable]
    public class FlagDataCouple : global::FlagDataCouple<RestingWeaponBehaviorData>
    {
    }

    [System.Serializable]
    public class FlagToDataList : global::FlagToDataList<RestingWeaponBehaviorData, FlagDataCouple>
    {
    }

    /// <summary>
    /// One slot's combo window; isEnable marks whether the slot currently counts toward the
    /// multiplier.
    /// </summary>
    public class RestingWeaponTimer
    {
        public bool isEnable = false;
        public float currentTimeTimer = 0;
    }
    
    public FlagToDataList allData = new FlagToDataList();
    /// <summary>
    /// Slot 0 is the normal weapon, 1 and 2 the two additional weapons, matching the indices chosen
    /// in OnAtkHit.
    /// </summary>
    private RestingWeaponTimer[] timers = new RestingWeaponTimer[] {
        new RestingWeaponTimer(),
        new RestingWeaponTimer(),
        new RestingWeaponTimer()
    };

    public PlayerMeleeFightComponent fightComp;
    public PlayerUIBehavior playerUIBehavior;
    public BookHolder bookHolder;

    public bool debugTimer = false;

    public bool CanListenToHit { get; set; } = true;
    public RestWeaponUI WeaponsInfoUI { get; private set; }
    public bool IsAutoFilling { get; private set; } = false;
    public float AutoFillingValueBySeconds { get; private set; } = 0f;
    public bool IsRestAtkReady => RestAtkRatio >= 1f;


    private float restAtkJauge = 0;

    /// <summary>
    /// Equals the number of enabled timer slots: it rises when a slot turns on and falls when an
    /// enabled slot expires or all are reset.
    /// </summary>
    private float currentMultiplier;
    private bool isEngaged;

    /// <summary>
    /// With a maxRestValue of 100 and a gauge of 40, the ratio is 0.4; 1 means the rest attack is
    /// ready.
    /// </summary>
    public float RestAtkRatio => restAtkJauge / allData.CurrentData.maxRestValue.GetValue(controller);

    /// <summary>
    /// Prevents the book's actions from being started twice; cleared again by DisableBookAction.
    /// </summary>
    bool bookActionsStarted = false;
    
    protected override void LinkAllDependencies()
    {
        if(fightComp == null)
        {
            fightComp = controller.GetComponentInChildren<PlayerMeleeFightComponent>();
        }

        if(playerUIBehavior == null)
        {
            playerUIBehavior = controller.GetComponentInChildren<PlayerUIBehavior>();
        }

        if (bookHolder == null)
        {
            bookHolder = controller.GetComponentInChildren<BookHolder>();
        }
    }

    /// <summary>
    /// Brings the behaviour back to its freshly created state when released to the pool, including
    /// re-enabling hit listening.
    /// </summary>
    private void Reinit()
    {
        foreach (var timer in timers)
        {
            timer.currentTimeTimer = 0;
            timer.isEnable = false;
        }

        restAtkJauge = 0f;
        currentMultiplier = 0f;
        isEngaged = false;
        IsAutoFilling = false;
        AutoFillingValueBySeconds = 0f;
        CanListenToHit = true;
    }

    /// <summary>
    /// While enabled, Update adds autofillingValue per second to the gauge through IncreaseJauge.
    /// </summary>
    public void SetAutoFilling(bool autofilling, float autofillingValue)
    {
        IsAutoFilling = autofilling;
        AutoFillingValueBySeconds = autofillingValue;
    }

    public void OnEnableBehavior()
    {
        // Subscribes to attack hits; OnDisableBehavior unregisters the same callback with the
        // false argument.
        fightComp.RegisterOnAttackHit(OnAtkHit);

        WeaponsInfoUI = SingletonNoEdit<Magic.UI.UIModuleManager>.singleton.GetModule("RestWeaponUI") as RestWeaponUI;

        // The UI is shown and initialised only if it is hidden and not forced hidden by the player
        // UI.
        if(!WeaponsInfoUI.IsDisplay && !playerUIBehavior.forceHideAllUI.GetValue(controller))
        {
            WeaponsInfoUI.DisplayUI(true);
            WeaponsInfoUI.Init();
        }

        UpdateRestUI();

        WeaponsInfoUI.endOfRestAtk += EndOfRestAtk;
    }

    public void OnDisableBehavior()
    {
        // Unhooking both the hit callback and the UI event keeps a disabled behaviour from
        // reacting to either.
        fightComp.RegisterOnAttackHit(OnAtkHit, false);

        if (WeaponsInfoUI)
        {
            WeaponsInfoUI.endOfRestAtk -= EndOfRestAtk;
            WeaponsInfoUI.ForceStopRestAttackFeedback();
        }

        DisableBookAction();
    }

    private void OnAtkHit(DamageReceiver damageReceiver, FightCollider atkCollider)
    {
        // Hits are ignored after UseResting until the behaviour is reinitialised or CanListenToHit
        // is set again.
        if (!CanListenToHit) return;

        if (damageReceiver == null) return;

        // Only hits on controllers typed "Enemy" feed the gauge.
        if (damageReceiver.controller.controllerType != "Enemy") return;

        int timerIndex = 0;
        // Weapons are matched by flag GUID; a hit with no flag or an unmatched flag counts for
        // slot 0.
        if (atkCollider.WeaponUsedFlag)
        {
            if (atkCollider.WeaponUsedFlag.GetGuid() == fightComp.CurrentNormalWeaponFlag.GetGuid())
            {
                timerIndex = 0;
            }
            else if (fightComp.CurrentAdditional1WeaponFlag != null && atkCollider.WeaponUsedFlag.GetGuid() == fightComp.CurrentAdditional1WeaponFlag.GetGuid())
            {
                timerIndex = 1;
            }
            else if(fightComp.CurrentAdditional2WeaponFlag != null &&  atkCollider.WeaponUsedFlag.GetGuid() == fightComp.CurrentAdditional2WeaponFlag.GetGuid())
            {
                timerIndex = 2;
            }
            else
            {
                timerIndex = 0;
            }
        }

        // A slot adds to the multiplier only on its first hit; later hits just restart its timer.
        if (!timers[timerIndex].isEnable)
        {
            timers[timerIndex].isEnable = true;
            currentMultiplier += 1f;
            
        }
        timers[timerIndex].currentTimeTimer = 0;

        // The ratio before the addition is kept so the availability check can detect the crossing
        // to full.
        float a = RestAtkRatio;

        // With restValueToAddOnHit at 5: a normal hit adds 5, a following additional-weapon hit
        // makes the multiplier 2 and adds 10, then each hit adds 10 while both slots stay active,
        // up to maxRestValue.
        restAtkJauge += allData.CurrentData.restValueToAddOnHit.GetValue(controller) * currentMultiplier;
        restAtkJauge = Mathf.Clamp(restAtkJauge, 0, allData.CurrentData.maxRestValue.GetValue(controller));

        CheckIfRestIsAvaiable(a);

        UpdateRestUI();
    }

    private void CheckIfRestIsAvaiable(float previousJauge)
    {
        // Actions run only on the frame the ratio goes from below 1 to at least 1, not on every
        // hit while full.
        if(previousJauge < 1f && RestAtkRatio >= 1f)
        {
            allData.CurrentData.toDoRestBecameAvailable?.Execute(this);
            if (!bookActionsStarted && bookHolder != null && bookHolder.AttachedBook != null)
            {
                allData.CurrentData.bookRestAvailable.StartAll(bookHolder.AttachedBook);
                bookActionsStarted = true;
            }
        }
    }


    /// <summary>
    /// Adds a raw amount with no multiplier; negative values lower the gauge, clamped between 0 and
    /// maxRestValue.
    /// </summary>
    public void IncreaseJauge(float value)
    {
        float a = RestAtkRatio;

        restAtkJauge += value;
        restAtkJauge = Mathf.Clamp(restAtkJauge, 0, allData.CurrentData.maxRestValue.GetValue(controller));

        CheckIfRestIsAvaiable(a);

        UpdateRestUI();
    }

    public void Update() 
    {
        #region timer

        // Stays true when no slot is still active; the reset runs only on a frame where a slot
        // expired.
        bool timersIdle = true;
        bool slotExpired = false;
        for (int i = 0; i < timers.Length; i++)
        {
            if(timers[i].isEnable)
            {
                // Only enabled slots advance; a disabled slot stays at 0 after ResetRestWeapon.
                timers[i].currentTimeTimer += Time.deltaTime;
            }

            // An expired slot is disabled and stops counting toward the multiplier.
            if (timers[i].currentTimeTimer >= allData.CurrentData.timerMaxTime.GetValue(controller))
            {
                if (timers[i].isEnable)
                {
                    currentMultiplier -= 1f;
                    slotExpired = true;
                }
                ResetRestWeapon(i);
            }
            else if (timers[i].isEnable)
            {
                timersIdle = false;
            }
        }

        // With timerMaxTime 3, if the normal weapon's last hit was 3 s ago and no other slot is
        // running, that slot expires and the whole gauge is emptied.
        if (timersIdle && slotExpired)
        {
            ResetRest();
        }

        #endregion

        HandleAutoFilling(Time.deltaTime);

        if (WeaponsInfoUI) WeaponsInfoUI.UpdateRestTimer();
    }

    /// <summary>
    /// When rest gauge is full, launch when player use rest input
    /// </summary>
    public void EngageRestAttack()
    {
        // Engaging sets no gauge condition itself; callers are expected to check IsRestAtkReady.
        isEngaged = true;
        
        WeaponsInfoUI.ActivateEngagedFX();
        allData.CurrentData.toDoOnEngagedPlayer?.Execute(this);
        allData.CurrentData.playerEngaged.StartAll(this);
    }
    
    /// <summary>
    /// When player release rest button
    /// </summary>
    public void DisengageRestAttack()
    {
        // Ignored when not engaged, so disengage actions don't run for a release without a prior
        // engage.
        if (!isEngaged) return;

        isEngaged = false;

        WeaponsInfoUI.DesactivateEngagedFX();
        allData.CurrentData.toDoOnDisengagedPlayer?.Execute(this);
        allData.CurrentData.playerEngaged.StopAll(this);
    }

    /// <summary>
    /// Spending the rest attack clears the engage state, empties the gauge and timers, and stops
    /// hit listening so the rest attack itself can't refill the gauge.
    /// </summary>
    public void UseResting()
    {
        isEngaged = false;
        allData.CurrentData.playerEngaged.StopAll(this);
        ResetRest();
        CanListenToHit = false;
        WeaponsInfoUI.FXOnRestAttackStart();

        DisableBookAction();
    }
    
    public void SetResetTimeRestAtk(float delay)
    {
        WeaponsInfoUI.StopRestAttackFeedbackWithDelay(delay);
    }

    /// <summary>
    /// Turns one slot off without touching the multiplier; Update adjusts the multiplier before
    /// calling this.
    /// </summary>
    private void ResetRestWeapon(int indexWeapon)
    {
        timers[indexWeapon].currentTimeTimer = 0;
        timers[indexWeapon].isEnable = false;
    }

    private void ResetRest()
    {
        foreach(var timer in timers)
        {
            timer.isEnable = false;
            timer.currentTimeTimer = 0;
        }
            
        // Clearing every slot and zeroing the multiplier keeps it equal to the count of enabled
        // slots.
        currentMultiplier = 0f;
        restAtkJauge = 0;

        UpdateRestUI();
    }
    
    /// <summary>
    /// Fills the gauge directly, skipping the availability actions; only the book actions are
    /// started through CheckBookActionDisplay.
    /// </summary>
    public void GodModeReadyRestBar()
    {
        restAtkJauge = allData.CurrentData.maxRestValue.GetValue(controller);
        UpdateRestUI();
        CheckBookActionDisplay();
    }

    private void UpdateRestUI()
    {
        WeaponsInfoUI?.UpdateProgressBar(RestAtkRatio, true);
        WeaponsInfoUI?.restBar.UpdateValues(restAtkJauge, allData.CurrentData.maxRestValue.GetValue(controller));
        // An empty gauge stops any book effects started when it was full.
        if (RestAtkRatio == 0)
        {
            DisableBookAction();
        }
    }
    
    /// <summary>
    /// Sets the gauge from a ratio, e.g. 0.5 with a max of 100 gives 50; no clamp or availability
    /// actions run here.
    /// </summary>
    public void ForceSetRatio(float ratio)
    {
        restAtkJauge = ratio * allData.CurrentData.maxRestValue.GetValue(controller);
        UpdateRestUI();
    }

    private void EndOfRestAtk()
    {
        
    }

    /// <summary>
    /// Same book start as in CheckIfRestIsAvaiable, but based only on the current ratio rather than
    /// a crossing.
    /// </summary>
    public void CheckBookActionDisplay()
    {
        if (!bookActionsStarted && RestAtkRatio >= 1f && bookHolder != null && bookHolder.AttachedBook != null)
        {
            allData.CurrentData.bookRestAvailable.StartAll(bookHolder.AttachedBook);
            bookActionsStarted = true;
        }
    }

    /// <summary>
    /// The started flag is cleared only when a book is attached, since otherwise nothing could have
    /// been started.
    /// </summary>
    public void DisableBookAction()
    {
        if (bookHolder != null && bookHolder.AttachedBook != null)
        {
            allData.CurrentData.bookRestAvailable.StopAll(bookHolder.AttachedBook);
            bookActionsStarted = false;
        }
    }

    private void HandleAutoFilling(float deltaTime)
    {
        // Called from Update, so the gauge rises by AutoFillingValueBySeconds each second; 20 per
        // second fills a max of 100 in 5 s.
        if (IsAutoFilling)
            IncreaseJauge(deltaTime * AutoFillingValueBySeconds);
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
        Reinit();
    }
}
