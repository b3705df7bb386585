/*
 * Keeps a mana pool for one controller: SpendMana lowers it and arms a delay timer, then OnUpdate
 * counts that timer down and refills at a per-second rate until the max is reached. Every change
 * is pushed to the optional progress bar. InitMana, run from OnEnableBehavior, sets current and
 * max mana from the current data's max handle, and later changes to that handle rescale the pool
 * through IncreaseMaxMana. When the data asks for it, the bar is dimmed while neither equipped
 * additional weapon's first ground-combo attack costs mana.
 */
using System;
using UnityEngine;
using MagicUI;
using Magic.Helpers;
public class ManaManagerData : GameData
{
    public HandleFloat maxManaHandle = new HandleFloat(100, "Max Mana",typeof(ManaManagerData));
    [Tooltip("Need a complete mana cost to validate attack")]
    public bool needCompleteCostForAttack = false;
    /// <summary>
    /// When true, InitMana builds the bar at the handle's default value and then applies the
    /// difference to the real value through IncreaseMaxMana, so the bar receives that change
    /// through ApplyNewMaxLife.
    /// </summary>
    public bool useDefaultMaxValueOnUIInit = false;
    public bool fadeManabarIfNoManaWeapon = false;
    /// <summary>
    /// Seconds SpendMana arms before refill starts when mana is left; emptyRefillDelay is used
    /// instead when a spend drains the pool to exactly zero.
    /// </summary>
    public float refillDelay = 0.5f;
    public float emptyRefillDelay = 1.5f;
    [Tooltip("Refill speed in mana point per second")]
    public float refillSpeed = 1;
    [Tooltip("Refill speed in mana point per second after the bar has been emptied")]
    public float emptyRefillSpeed = 1;
    public float disableManaAlpha = 0.2f;
    /// <summary>
    /// OnUpdate multiplies the refill speed by this value, so it works as a factor, not an
    /// addition: at 0 no mana comes back.
    /// </summary>
    public HandleFloat bonusManaRegenHandle = new HandleFloat(0, "BonusManaRegen", typeof(ManaManagerData));
    /// <summary>
    /// Percent taken off each spend: at 25, a cost of 8 becomes 8 * (1 - 25/100) = 6.
    /// </summary>
    public HandleFloat redecuedManaCostHandle = new HandleFloat(0, "RedecuedManaCost", typeof(ManaManagerData));
    /// <summary>
    /// Started when the refill delay runs out and stopped by StopRefill, either on a spend during
    /// the refill or when mana reaches the max; gameactionOnFullRefillEnded runs only in that
    /// second case.
    /// </summary>
    public UpdatableGameActionGroup gameActionOnRefill;
    public GameAction[] gameactionOnFullRefillEnded;
}
public class ManaManager : MagicBehavior ,IOnEnable ,IOnDisable,IOnUpdate
{   
    [System.Serializable]
    public class ManaCouple : FlagDataCouple<ManaManagerData> { }
    [System.Serializable]
    public class ManaCustomFlagToData : FlagToDataList<ManaManagerData, ManaCouple> { }
    public ManaCustomFlagToData allData = new ManaCustomFlagToData();
    public float CurrentMana { get; protected set; }
    public float CurrentMaxMana { get; protected set; }
    /// <summary>
    /// Divides by CurrentMaxMana, which InitMana and IncreaseMaxMana keep at 1 or more.
    /// </summary>
    public float ManaRatio => CurrentMana / CurrentMaxMana;
    public bool IsEmpty => CurrentMana == 0;
    public ProgressBarUI manaBar;
    public PlayerMeleeFightComponent fightComp;
    /// <summary>
    /// Counts down in OnUpdate; refill only runs once it is 0 or below. It starts at 0 with full
    /// mana, so nothing happens until the first spend.
    /// </summary>
    private float refillTimer;
    /// <summary>
    /// Set by the last spend; picks emptyRefillSpeed over refillSpeed for the whole following
    /// refill.
    /// </summary>
    private bool wasEmpty;
    private bool isInRefill;
    private void InitMana()
    {
        this.CurrentMana = Mathf.Max(1,this.allData.CurrentData.maxManaHandle.GetValue(this.controller));
        if (this.allData.CurrentData.useDefaultMaxValueOnUIInit)
        {
            this.CurrentMaxMana = Mathf.Max(1, this.allData.CurrentData.maxManaHandle.defaultValue);
            if (manaBar)
            {
                this.manaBar.InitProgressBar(this.CurrentMaxMana);
            }
            this.RefreshManaBar();
            float maxManaValue = Mathf.Max(1,this.allData.CurrentData.maxManaHandle.GetValue(this.controller));
            if(maxManaValue != this.allData.CurrentData.maxManaHandle.defaultValue)
            {
                this.IncreaseMaxMana(maxManaValue - this.allData.CurrentData.maxManaHandle.defaultValue);
            }
        }
        else
        {
            this.CurrentMaxMana = Mathf.Max(1, this.allData.CurrentData.maxManaHandle.GetValue(this.controller));
            if (manaBar)
            {
                this.manaBar.InitProgressBar(this.CurrentMaxMana);
            }
            this.RefreshManaBar();
        }
        // A weapon counts as a mana weapon when the first attack of its ground combo costs more
        // than 0; either slot is enough.
        bool hasManaAtk = false;
        if (fightComp.CurrentAdditionalWeapon1 != null)
        {
            hasManaAtk |= fightComp.allAdditionalAtk.GetDataDependingOnUniqueFlag(this.fightComp.CurrentAdditionalWeapon1.weaponFlag).groundCombo.comboList[0].manaCostHandle.GetValue(this.controller) > 0;
        }
        if (fightComp.CurrentAdditionalWeapon2 != null)
        {
            hasManaAtk |= fightComp.allAdditionalAtk.GetDataDependingOnUniqueFlag(this.fightComp.CurrentAdditionalWeapon2.weaponFlag).groundCombo.comboList[0].manaCostHandle.GetValue(this.controller) > 0;
        }
        if (manaBar && allData.CurrentData.fadeManabarIfNoManaWeapon)
        {
            (this.manaBar as DeathApprenticeManaBarUI).canvasGroup.alpha = hasManaAtk ? 1 : allData.CurrentData.disableManaAlpha;
        }
    }
    public void OnEnableBehavior()
    {
        this.InitMana();
        this.RefreshManaBar();
        this.fightComp.onChangeWeapon += OnChangeWeapon;
        this.allData.CurrentData.maxManaHandle.OnValueChanged += OnMaxManaChange;

    }
    public void OnDisableBehavior()
    {
        this.fightComp.onChangeWeapon -= OnChangeWeapon;
        this.allData.CurrentData.maxManaHandle.OnValueChanged -= OnMaxManaChange;
    } 
    private void RefreshManaBar()
    {
        if (manaBar)
        {
            this.manaBar.ApplyNewProgressRatio(ManaRatio, false, false);
            this.manaBar.UpdateValues(CurrentMana, this.CurrentMaxMana);
        }
    }
    private void OnChangeWeapon(bool isRecycled, int weaponIndex)
    {
        if (this.allData.CurrentData.fadeManabarIfNoManaWeapon)
        {
            var manaBar = this.manaBar as DeathApprenticeManaBarUI;   
            bool hasManaAtk = false;
            if (fightComp.CurrentAdditionalWeapon1 != null)
            {
                hasManaAtk |= fightComp.allAdditionalAtk.GetDataDependingOnUniqueFlag(this.fightComp.CurrentAdditionalWeapon1.weaponFlag).groundCombo.comboList[0].manaCostHandle.GetValue(this.controller) > 0;
            }
            if (fightComp.CurrentAdditionalWeapon2 != null)
            {
                hasManaAtk |= fightComp.allAdditionalAtk.GetDataDependingOnUniqueFlag(this.fightComp.CurrentAdditionalWeapon2.weaponFlag).groundCombo.comboList[0].manaCostHandle.GetValue(this.controller) > 0;
            }
            // Fades over 0.2 seconds only when the state changes: from fully shown to dimmed when
            // no slot uses mana, or from any lower alpha back to 1 when one does.
            if(manaBar.canvasGroup.alpha != 1 && hasManaAtk)
            {
                MagicAnimation.CrossFadeAlphaCanvasGroup(this, manaBar.canvasGroup, 1, 0.2f, true);
            }
            else if (manaBar.canvasGroup.alpha == 1 && !hasManaAtk)
            {
                MagicAnimation.CrossFadeAlphaCanvasGroup(this, manaBar.canvasGroup, this.allData.CurrentData.disableManaAlpha, 0.2f, true);
            }
        }
    }
    public void SpendMana(float manaToSpend)
    {
        // The reduced cost is clamped to 0..99999 before subtracting, so a reduction over 100
        // percent cannot add mana.
        this.CurrentMana -= Mathf.Clamp(manaToSpend*(1 - this.allData.CurrentData.redecuedManaCostHandle.GetValue(this.controller) / 100),0,99999);
        this.CurrentMana = Mathf.Clamp(CurrentMana, 0, this.CurrentMaxMana);
        // The delay, and through wasEmpty the later refill speed, depend on whether this spend
        // emptied the pool.
        if (IsEmpty)
        {
            wasEmpty = true;
            this.refillTimer = this.allData.CurrentData.emptyRefillDelay;
        }
        else
        {
            wasEmpty = false;
            this.refillTimer = this.allData.CurrentData.refillDelay;
        }
        // A spend during a refill stops the refill actions without running the full-refill
        // actions; refill resumes once the new delay runs out.
        if (isInRefill)
        {
            this.StopRefill(false);
        }
        this.RefreshManaBar();
    }
    private void DebugSpendMana()
    {
        this.SpendMana(2);
    }
    public void AddMana(float manaToAdd)
    {
        this.CurrentMana += manaToAdd;
        this.CurrentMana = Mathf.Clamp(CurrentMana, 0, this.CurrentMaxMana);
        this.RefreshManaBar();
    }
    protected override void LinkAllDependencies()
    {
        if(this.fightComp == null) this.fightComp = this.controller.GetComponentInChildren<PlayerMeleeFightComponent>();
    }
    public void OnUpdate()
    {
        // With the delay at 0 or less and mana below max, mana grows by deltaTime * speed * bonus,
        // so speed 1 and bonus 2 give 2 points per second. Otherwise the delay counts down.
        if (this.refillTimer <= 0 && CurrentMana < CurrentMaxMana)
        {
            this.CurrentMana += Time.deltaTime * (wasEmpty ? this.allData.CurrentData.emptyRefillSpeed : this.allData.CurrentData.refillSpeed) * this.allData.CurrentData.bonusManaRegenHandle.GetValue(this.controller);
            this.CurrentMana = Mathf.Clamp(CurrentMana, 0, this.CurrentMaxMana);
            this.RefreshManaBar();
            if (this.CurrentMana >= this.CurrentMaxMana)
            {
                this.StopRefill(true);
            }
        }
        else if (this.refillTimer > 0)
        {
            this.refillTimer -= Time.deltaTime;
            // The refill actions start on the frame the delay crosses 0; mana itself grows from
            // the next frame.
            if (this.refillTimer <= 0)
            {
                this.isInRefill = true;
                this.allData.CurrentData.gameActionOnRefill.StartAll(this);
            }
        }
    }
    private void StopRefill(bool fullyReffiled)
    {
        this.isInRefill = false;
        this.allData.CurrentData.gameActionOnRefill.StopAll(this);
        if (fullyReffiled)
        {
            this.allData.CurrentData.gameactionOnFullRefillEnded.Execute(this);
        }
    }

    /// <summary>
    /// Treats its argument as the previous max; both values are raised to at least 1 as in
    /// InitMana, and only their difference is applied, so going from 100 to 150 calls
    /// IncreaseMaxMana(50).
    /// </summary>
    public virtual void OnMaxManaChange(float oldValue)
    {
        float newMaxMana = allData.CurrentData.maxManaHandle.GetValue(controller);
        float newMaxManaClamped = Mathf.Max(1, newMaxMana);
        float previousMaxManaClamped = Mathf.Max(1, oldValue);
        if (newMaxManaClamped != previousMaxManaClamped)
        {
            IncreaseMaxMana(newMaxManaClamped - previousMaxManaClamped);
        }
    }
    public virtual void IncreaseMaxMana(float toAdd)
    {
        // The fill ratio is kept: at 30 of 100, adding 50 gives 45 of 150, and the bar gets
        // increaseRatio 0.5. A max pushed to 0 or below is reset to 1.
        float increaseRatio = toAdd / this.CurrentMaxMana;
        float manaRatio = this.ManaRatio;
        this.CurrentMaxMana += toAdd;
        if (this.CurrentMaxMana <= 0)
        {
            this.CurrentMaxMana = 1;
        }
        this.CurrentMana = manaRatio * this.CurrentMaxMana;
        this.CurrentMana = Mathf.Clamp(this.CurrentMana, 0, this.CurrentMaxMana);
        if (this.manaBar)
        {
            this.manaBar.ApplyNewMaxLife(increaseRatio);
        }
        this.RefreshManaBar();
    }

}
