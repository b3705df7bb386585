using System;
#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using MagicSaving;
using System.Collections;
using Magic.Helpers;
using Magic.Packages.MagicPlatform.Runtime.Platform;
using UnityEngine.Events;
using Magic.UI;
using UnityEngine.SceneManagement;
using Magic;

public class PlayerMeleeFightComponent : ComplexFightComponent, IOnUpdate, IOnFixedUpdate, IFlagable, ICustomDeepReferencer, IOnEnable, IOnDisable, IOnAwake, IPooled
{
    public class AtkAndFlag
    {
        public Attack currentAtk;
        public AttackSet currentAtkSet;
        public Flag weapon;
        public AtkInstanceData data;
    }
    public class CoolDownOnAttack
    {
        public class ChargeData
        {
            public float currentTime;
        }
        public Attack attack;
        public Flag
            weaponFlag;
        public int AttackSetIndex, AttackIndex;
        public bool isChargeCD;
        public float cooldown;
        public float maxTimeCooldown;
        public bool isAerialAtk;
        public List<ChargeData> charges = new List<ChargeData>();
        public int nbMaxCharge;
        public int nbCurrentCharge;
        public float maxTimeByCharge;

        public bool Update(float deltaTime)
        {
            if (cooldown >= 0)
                cooldown -= deltaTime;

            if (isChargeCD)
            {
                for (int i = 0; i < charges.Count; i++)
                {
                    charges[i].currentTime += deltaTime;
                    if (charges[i].currentTime >= maxTimeByCharge)
                    {
                        charges.RemoveAt(i);
                        i--;

                        nbCurrentCharge--;
                    }
                }
                return nbCurrentCharge <= 0 && cooldown <= 0;
            }
            else return cooldown <= 0;
        }
    }

    public class AtkInstanceData
    {
        public float cooldown;
        public float timeSinceInAttack;
        public bool done;
        public float atkDurationOffset;
    }

    #region data

    [Serializable]
    public class WeaponInfo : ISaveCallbackReceiver
    {
        [NonSerialized] public Flag weaponFlag;
        public int level;
        public int spentCurrency;
        [SerializeField] private string save_weaponFlag;

        public WeaponInfo()
        {
        }
        public WeaponInfo(WeaponInfo toCopy)
        {
            if (toCopy == null) return;
            weaponFlag = toCopy.weaponFlag;
            level = toCopy.level;
            spentCurrency = toCopy.spentCurrency;
        }

        public void OnBeforeSave()
        {
            if (weaponFlag == null)
                return;
            save_weaponFlag = ScriptableSaveDatabase.Instance.GetSavableIDFromScriptable(typeof(Flag), weaponFlag);
        }

        public void OnAfterLoad()
        {
            if (string.IsNullOrEmpty(save_weaponFlag)) return;
            weaponFlag = (Flag)ScriptableSaveDatabase.Instance.GetScriptableReferenceFromSavableID(typeof(Flag),
                save_weaponFlag);
        }
    }

    [Serializable]
    public class PlayerMeleeDataCouple : FlagDataCouple<PlayerMeleeFightData>
    {
    }

    [Serializable]
    public class PlayerMeleeDataCustomFlagToData : FlagToDataList<PlayerMeleeFightData, PlayerMeleeDataCouple>
    {
    }

    [Serializable]
    public class ComboSetDataCouple : FlagDataCouple<ComboSetData>
    {
    }

    [Serializable]
    public class ComboSetDataCustomFlagToData : FlagToDataList<ComboSetData, ComboSetDataCouple>
    {
    }
    #endregion
    #region Getter Setter
    public override bool IsInAtk
    {
        get { return currentAtks.Count > 0; }
    }

    public bool IsInChargeAtk
    {
        get { return isInChargeAtk; }
    }
    public bool CanAttack { get; set; } = true;

    public bool IsInAnimaAtk { get; set; } = false;
    public bool CurrentAttackIgnoreRepulsor { get; set; } = false;
    public WeaponInfo LastRecycledWeapon { get; set; } = null;

    public event Action<bool,int> onChangeWeapon;
    public event Action onTrashWeapon;
    public bool UseRestWeaponAttack { get; protected set; }
    public bool IsInputAtk { get { return isInputAtk; } }
    public override bool CanBePooled => false;

    public WeaponDisplayHUD WeaponDisplayScythe { get; private set; }
    public WeaponDisplayHUD WeaponDisplayAdditional1 { get; private set; }
    public WeaponDisplayHUD WeaponDisplayAdditional2 { get; private set; }
    public WeaponDisplayHUD TrashWeaponDisplay { get; private set; }
    public WeaponInfo CurrentNormalWeapon
    {
        get { return currentNormalWeapon;}
    }

    public WeaponInfo CurrentAdditionalWeapon1
    {
        get { return currentAdditionalWeapon1; }
    }

    public WeaponInfo CurrentAdditionalWeapon2
    {
        get { return currentAdditionalWeapon2; }
    }

    public WeaponInfo CurrentAnimaWeapon
    {
        get { return currentAnimaWeapon; }
    }

    public WeaponInfo CurrentTrashWeapon
    {
        get { return currentTrashWeapon; }
    }

    public Flag CurrentNormalWeaponFlag
    {
        get
        {
            if (currentNormalWeapon != null)
                return currentNormalWeapon.weaponFlag;

            return null;
        }
    }

    public Flag CurrentAdditional1WeaponFlag
    {
        get
        {
            if (currentAdditionalWeapon1 != null)
                return currentAdditionalWeapon1.weaponFlag;

            return null;
        }
    }

    public Flag CurrentAdditional2WeaponFlag
    {
        get
        {
            if (currentAdditionalWeapon2 != null)
                return currentAdditionalWeapon2.weaponFlag;

            return null;
        }
    }

    public Flag CurrentAnimaWeaponFlag
    {
        get
        {
            if (currentAnimaWeapon != null)
                return currentAnimaWeapon.weaponFlag;

            return null;
        }
    }

    public UnityEngine.Object Holder
    {
        get { return this; }
    }

    #endregion

    #region Variables
    public PlayerMeleeDataCustomFlagToData playerMeleeData = new PlayerMeleeDataCustomFlagToData();
    public ComboSetDataCustomFlagToData
        allNormalComboData = new ComboSetDataCustomFlagToData(),
        allAdditionalAtk = new ComboSetDataCustomFlagToData(),
        allSpecialComboData = new ComboSetDataCustomFlagToData(),
        allManaComboData = new ComboSetDataCustomFlagToData();

    private ComboSetData additionalAtk1ComboSet, additionalAtk2ComboSet;

    public PlayerDeathApprenticeControllableController player;
    public DeathApprenticeInputBuffer inputBuffer;
    public ManaManager manaManager;
    public RestingWeaponBehavior restingWeapon;
    public ClassicDashHandler dashhandler;
    public CornerTriggerHandler cornerHandler;
    public DAWeaponAccessibilityBehaviour weaponAccessibility;

    public List<AtkAndFlag> currentAtks { get; set; } = new();
    public List<CoolDownOnAttack> temporaryDisabledAttack { get; set; } = new List<CoolDownOnAttack>();

    private List<GameData> completedGameActions = new List<GameData>();
    private List<DelayableManager.DelayableData> updateableGameActionDataList = new List<DelayableManager.DelayableData>();

    public GameObject[] FXToActivate, FXToActivateWhenFullCharge, FXToDesactivate;

    [UniqueFlagCategory] public string
        normalAttackCategory,
        specialAttackCategory,
        manaAttackCategory,
        animaAttackSetCategory;

    [AttackSetTypeOdin] public int animaAttackSet;

    public HandleBool canSwitchWeapon = new HandleBool(true, "CanSwitchWeapon", typeof(PlayerMeleeFightComponent));
    #region Attacks Values

    protected int startChargeAnimState = Animator.StringToHash("Charge_Start");
    protected bool isInChargeAtk;
    protected float chargeTimer;
    protected int chargeLevel;

    private bool isInputAtk;
    protected bool doChargeDash;

    protected float timeSinceLastAttack;

    protected bool
        resetCombo;

    protected ComboData currentComboSet;
    protected ComboData.ComboElement currentComboElement;

    protected ComboChargeData currentChargeInfo;
    protected bool currentAttackIsAerial;

    protected WeaponInfo currentNormalWeapon;
    protected WeaponInfo currentAdditionalWeapon1,
        currentAdditionalWeapon2,
        currentAnimaWeapon,
        currentTrashWeapon;

    protected bool restInputPressed = false;
    #endregion

    #region updateables stuff

    private DelayableManager.DelayableData runAction;

    #endregion
    #endregion
    public override void PerformAttackWithWeapon(Flag weapon, bool heavy = false, bool interrupt = false)
    {
        ChooseAndPerformAttack(heavy);
    }


    private InputBuffer.InputData.Direction GetCurrentInputDirection()
    {
        Vector2 dir = new Vector2(player.inputHandler.GetAxisInputValue(DA_InputType.Horizontal), player.inputHandler.GetAxisInputValue(DA_InputType.Vertical));

        if (dir.magnitude < 0.3f)
            return InputBuffer.InputData.Direction.Neutral;

        if (Mathf.Abs(dir.x) >= allNormalComboData.CurrentData.horizontalSensibility)
        {
            return InputBuffer.InputData.Direction.Horizontal;
        }
        else if (dir.y >= allNormalComboData.CurrentData.verticalSensibility)
        {
            return InputBuffer.InputData.Direction.Up;
        }
        else if (dir.y <= -allNormalComboData.CurrentData.verticalSensibility)
        {
            return InputBuffer.InputData.Direction.Down;
        }
        return InputBuffer.InputData.Direction.Neutral;
    }

    public override bool UpdatePlayerAtkInput()
    {
        isInputAtk = false;
        if (player.inputHandler.GetInputValue(DA_InputType.Attack))
        {
            var inputDirection = GetCurrentInputDirection();

            CheckInterruptAttack(inputDirection);
            CheckRestAttackInterupt(DA_InputType.Attack);

            inputBuffer.PressInput((int)DA_InputType.Attack, GetCurrentInputDirection());
        }
        else if (player.inputHandler.GetInputValue(DA_InputType.AttackSpecial))
        {
            CheckRestAttackInterupt(DA_InputType.AttackSpecial);

            inputBuffer.PressInput((int)DA_InputType.AttackSpecial,
                GetCurrentInputDirection());
        }
        else if (player.inputHandler.GetInputValue(DA_InputType.AttackMana))
        {
            CheckRestAttackInterupt(DA_InputType.AttackMana);
            inputBuffer.PressInput((int)DA_InputType.AttackMana,
                GetCurrentInputDirection());
        }


        if (!IsInAtk && inputBuffer.InputCount > 0 && !isInChargeAtk)
        {
            PerformAttackWithWeapon(null);
        }
        if (!IsInAtk && !isInChargeAtk && !dashhandler.IsDashing)
        {
            if ((player.inputHandler.GetInputValue(DA_InputType.AttackHold)) ||
                (player.inputHandler.GetInputValue(DA_InputType.AttackSpecialHold)) ||
                (player.inputHandler.GetInputValue(DA_InputType.AttackManaHold)))
            {
                if (move.GetIsGrounded() && !player.jump.IsJumping)
                {
                    StartChargeAttack();
                }
            }
        }


        if (isInChargeAtk)
        {
            UpdateChargeAttack();
        }

        return false;
    }

    public void FillWeaponFlags(ref List<Flag> weaponFlags)
    {
        weaponFlags.Clear();
        if (CurrentNormalWeaponFlag != null)
        {
            weaponFlags.Add(CurrentNormalWeaponFlag);
        }
        if (CurrentAdditional1WeaponFlag != null)
        {
            weaponFlags.Add(CurrentAdditional1WeaponFlag);
        }
        if (CurrentAdditional2WeaponFlag != null)
        {
            weaponFlags.Add(CurrentAdditional2WeaponFlag);
        }
    }

    public WeaponInfo GetWeaponInfo(Flag weaponFlag, bool getDefaultIfNull = false)
    {
        if (weaponFlag == CurrentNormalWeaponFlag)
        {
            return CurrentNormalWeapon;
        }
        else if (weaponFlag == CurrentAdditional1WeaponFlag)
        {
            return CurrentAdditionalWeapon1;
        }
        else if (weaponFlag == CurrentAdditional2WeaponFlag)
        {
            return CurrentAdditionalWeapon2;
        }
        else if (CurrentTrashWeapon != null && weaponFlag == CurrentTrashWeapon.weaponFlag)
        {
            return CurrentTrashWeapon;
        }
        else if (getDefaultIfNull) return CurrentAdditionalWeapon2;

        return null;
    }

    private void CheckInterruptAttack(InputBuffer.InputData.Direction inputDirection)
    {
        if (IsInAtk && playerMeleeData != null && playerMeleeData.CurrentData.dashAttackCanInterruptAttack && !UseRestWeaponAttack &&
            CanCancelAttack(playerMeleeData.CurrentData.dashAttackCancelAttackType))
        {
            if (player.groundCheck.IsGrounded && inputDirection == InputBuffer.InputData.Direction.Up ||
                !player.groundCheck.IsGrounded && inputDirection == InputBuffer.InputData.Direction.Down)
            {
                inputBuffer.ClearBuffer();
                StopAllAttacks();
            }
        }

    }

    private void CheckRestAttackInterupt(int attackType)
    {
        if (!CanCancelAttack(playerMeleeData.CurrentData.restAttackCancelAttackType)) return;

        bool currentAttackSupportRestAtk = false;

        if (currentComboSet != null)
        {
            for (int i = 0; i < currentComboSet.comboList.Count; i++)
            {
                if (currentComboSet.comboList[i].restWeaponAttack)
                {
                    currentAttackSupportRestAtk = true;
                    break;
                }
            }
        }

        var isAlreadyInRestAtk = UseRestWeaponAttack && IsInAtk;

        if (restInputPressed && !isAlreadyInRestAtk && currentAttackSupportRestAtk && restingWeapon.IsRestAtkReady)
            switch (attackType)
            {
                case (int)DA_InputType.Attack:
                case (int)DA_InputType.AttackSpecial:
                case (int)DA_InputType.AttackMana:
                    inputBuffer.ClearBuffer();
                    StopAllAttacks();
                    break;
            }
    }
    private void StartChargeAttack()
    {
        ComboChargeData cd = null;

        if (player.inputHandler.GetInputValue(DA_InputType.AttackHold) && allNormalComboData.CurrentData.hasChargeAttack)
        {
            cd = allNormalComboData.CurrentData.charge;
        }
        if (cd == null && player.inputHandler.GetInputValue(DA_InputType.AttackSpecialHold) && allSpecialComboData.CurrentData.hasChargeAttack)
        {
            cd = allSpecialComboData.CurrentData.charge;
        }

        if (cd == null && player.inputHandler.GetInputValue(DA_InputType.AttackManaHold) && allManaComboData.CurrentData.hasChargeAttack)
        {
            cd = allManaComboData.CurrentData.charge;
        }

        if (cd == null) return;

        currentChargeInfo = cd;
        isInChargeAtk = true;
        chargeTimer = 0;
        chargeLevel = 0;
        move.CanPerformNormalMovement--;

        if (uturn)
        {
            uturn.DoDirectFlip = true;
        }

        doChargeDash = false;
        animContr.SetFloat(cd.ChargeAnimTypeParam, cd.chargeAnimIndex);
        animContr.PlayAnim(startChargeAnimState, 0);

        for (int i = 0; i < cd.onBeginChargeActions.Length; i++)
        {
            cd.onBeginChargeActions[i].Action(this);
        }

        cd.toDoDuringChargeGlobal.StartAll(this);

        cd.BeginChargeLevel(0, this);

        for (int i = 0; i < FXToActivate.Length; i++)
        {
            FXToActivate[i].gameObject.SetActive(true);
        }
    }

    private void UpdateChargeAttack()
    {
        chargeTimer += Time.deltaTime;
        int level = currentChargeInfo.GetChargeLevel(chargeTimer);
        if (level != chargeLevel)
        {
            chargeLevel = level;

            if (chargeLevel == currentChargeInfo.attacks.Count - 1)
            {
                for (int i = 0; i < FXToActivateWhenFullCharge.Length; i++)
                {
                    FXToActivateWhenFullCharge[i].gameObject.SetActive(true);
                }
            }

            IncreaseChargeLevel();
        }

        if (!player.inputHandler.GetInputValue(DA_InputType.AttackHold))
        {
            PerformChargeAttack();
        }
    }

    private void PerformChargeAttack()
    {
        move.CanPerformNormalMovement++;

        PerformAttackWithWeapon(CurrentNormalWeaponFlag);

        isInChargeAtk = false;

        StopChargeEffect();

        CurrentAttackIgnoreRepulsor = true;
    }

    public void PerformChargeDash()
    {
        doChargeDash = true;
        PerformChargeAttack();
    }

    private void IncreaseChargeLevel()
    {
        currentChargeInfo.BeginChargeLevel(chargeLevel, this);
    }

    private void StopChargeEffect()
    {
        currentChargeInfo.toDoDuringChargeGlobal.StopAll(this);
        currentChargeInfo.StopChargeAtLevel(chargeLevel, this);
        for (int i = 0; i < FXToDesactivate.Length; i++)
        {
            FXToDesactivate[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < currentChargeInfo.onChargeAttackCancel.Length; i++)
        {
            currentChargeInfo.onChargeAttackCancel[i].Action(this);
        }
    }

    public void StopAllAttacks()
    {
        if (isInChargeAtk)
        {
            move.CanPerformNormalMovement++;
            StopChargeEffect();
            currentChargeInfo = null;
            isInChargeAtk = false;
        }

        for (int i = currentAtks.Count - 1; i >= 0; i--)
        {
            StopThisAtk(currentAtks[i].currentAtk);
        }
    }

    public override void StopThisAtk(Attack atk)
    {
        base.StopThisAtk(atk);
        AtkAndFlag toCancel = GetAtkGFromAtk(atk);
        if (toCancel != null)
        {
            toCancel.data.cooldown = 0;
            atkAndFlagPool.PutBackAvailable(toCancel);
            atkInstancePool.PutBackAvailable(toCancel.data);
            OnAtkExit(toCancel);
            currentAtks.Remove(toCancel);
        }
    }

    #region Getters
    public AtkAndFlag GetAtkFromFlag(Flag flag)
    {
        if (!flag)
        {
            if (currentAtks.Count > 0)
                return currentAtks[0];

            return null;
        }

        for (int i = 0; i < currentAtks.Count; i++)
        {
            if (currentAtks[i].weapon && currentAtks[i].weapon.UniqueID == flag.UniqueID)
            {
                return currentAtks[i];
            }
        }

        return null;
    }
        
    public AtkAndFlag GetAtkGFromAtk(Attack atk)
    {
        if (!atk)
        {
            return null;
        }

        for (int i = 0; i < currentAtks.Count; i++)
        {
            if (currentAtks[i].currentAtk == atk)
            {
                return currentAtks[i];
            }
        }
        return null;
    }
    #endregion

    public override int GetCurrentAttackSetType(bool heavy)
    {
        if (IsInAnimaAtk)
            return animaAttackSet;

        return UseRestWeaponAttack && currentComboElement.restWeaponAttack
            ? currentComboElement.restAttackSetIndex
            : currentComboElement.AttackSetIndex;
    }

    public override void NoFlipDuringDuration(Attack atk)
    {
        var data = GetAtkGFromAtk(atk);
        if (uturn)
            uturn.NoCanFlipTime = atk.allData.CurrentData.Duration(controller) + data.data.atkDurationOffset + data.data.cooldown + 0.1f;
    }

    public override void ChooseAndPerformAttack(bool heavy)
    {
        if (!CanAttack)
            return;

        UseRestWeaponAttack = false;
        Flag weapon = null;
        int atkInputType = -1;
        int indexAtkAnim = -1;
        if (IsInAnimaAtk)
        {
            weapon = CurrentAnimaWeaponFlag;
        }
        else
        {
            if (!isInChargeAtk || (isInChargeAtk && chargeLevel == 0))
            {
                var tmp = temporaryDisabledAttack;
                
                ComboData nextComboSet = null;

                InputBuffer.InputData inputData = null;

                if (isInChargeAtk)
                    inputBuffer.PressInput((int)DA_InputType.Attack, GetCurrentInputDirection());

                inputData = inputBuffer.ConsumeInput();
                atkInputType = inputData.inputType;
                GetComboSetAndData(player.groundCheck.IsGrounded && !player.jump.IsJumping, inputData.inputType,
                    ref nextComboSet, ref weapon, ref indexAtkAnim);

                if (currentComboSet != nextComboSet)
                    currentComboElement = null;

                currentComboSet = nextComboSet;

                bool currentAttackSupportRestAtk = false;

                if (currentComboSet != null)
                {
                    for (int i = 0; i < currentComboSet.comboList.Count; i++)
                    {
                        if (currentComboSet.comboList[i].restWeaponAttack)
                        {
                            currentAttackSupportRestAtk = true;
                            break;
                        }
                    }
                }

                if (restInputPressed && currentAttackSupportRestAtk && restingWeapon.IsRestAtkReady)
                    if (inputData.inputType == (int)DA_InputType.Attack ||
                        inputData.inputType == (int)DA_InputType.AttackSpecial ||
                        inputData.inputType == (int)DA_InputType.AttackMana)
                    {
                        restingWeapon.UseResting();
                        currentComboElement = null;
                        UseRestWeaponAttack = true;
                        restInputPressed = false;
                        dashhandler.DisableDash = true;
                        player.jump.AvailableJumps = 0;
                    }

                currentComboElement = currentComboSet
                    ? currentComboSet.GetNextComboElement(inputData, currentComboElement, tmp, manaManager.CurrentMana,
                        manaManager.allData.CurrentData.needCompleteCostForAttack, UseRestWeaponAttack, UseRestWeaponAttack)
                    : null;
            }
            else
            {
                currentComboElement = currentChargeInfo.GetAttack(chargeLevel, doChargeDash);

                weapon = CurrentNormalWeaponFlag;
            }

            base.LastUsedWeapon = weapon;
            if (currentComboElement == null) return;
        }


        AttackSetGroup atkSet = allAttackSetGroups.allData.DefaultData;

        currentAttackIsAerial = !player.groundCheck.IsGrounded;

        if (weapon != null)
        {
            atkSet = allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(weapon);
        }

        AtkAndFlag toAdd = atkAndFlagPool.GetNextAvailable();
        toAdd.currentAtkSet = GetAttackSetOfType(atkSet, GetCurrentAttackSetType(false));

        if (toAdd.currentAtkSet == null)
        {
            return;
        }

        resetCombo = IsInAnimaAtk;

        toAdd.currentAtk = UseAtkSetAndPerformAtk(toAdd.currentAtkSet, null, indexAtkAnim);

        if (!toAdd.currentAtk)
            return;

        toAdd.weapon = weapon;
        toAdd.data = atkInstancePool.GetNextAvailable();
        toAdd.data.timeSinceInAttack = 0;
        toAdd.data.cooldown = 0;
        toAdd.data.timeSinceInAttack = 0;
        toAdd.data.done = false;

        if (UseRestWeaponAttack && toAdd.currentAtk && atkInputType != -1)
        {
            restingWeapon.SetResetTimeRestAtk(toAdd.currentAtk.allData.CurrentData.GetOverrideDuration(controller));
        }

        if (currentComboElement != null && currentComboElement.manaCostHandle.GetValue(controller) != 0)
            manaManager.SpendMana(currentComboElement.manaCostHandle.GetValue(controller));

        currentAtks.Add(toAdd);

        OnAttackStart?.Invoke();
    }

    public void PerformAnimaAttack(Action onAttackDone)
    {
        IsInAnimaAtk = true;
        ChooseAndPerformAttack(false);

        onAttackDone?.Invoke();

        IsInAnimaAtk = false;
    }
    private void GetComboSetAndData(bool isGrounded, int inputType, ref ComboData nextComboSet, ref Flag weapon,
        ref int indexAtkAnim)
    {
        switch (inputType)
        {
            case (int)DA_InputType.Attack:
                nextComboSet = isGrounded
                    ? allNormalComboData.CurrentData.groundCombo
                    : allNormalComboData.CurrentData.airCombo;

                weapon = CurrentNormalWeaponFlag;

                indexAtkAnim = 0;
                break;
            case (int)DA_InputType.AttackSpecial:
                nextComboSet = isGrounded
                    ? additionalAtk1ComboSet == null
                        ? allAdditionalAtk.DefaultData.groundCombo
                        : additionalAtk1ComboSet.groundCombo
                    : additionalAtk1ComboSet == null
                        ? allAdditionalAtk.DefaultData.airCombo
                        : additionalAtk1ComboSet.airCombo;

                weapon = CurrentAdditional1WeaponFlag;

                indexAtkAnim = 3;
                break;
            case (int)DA_InputType.AttackMana:
                nextComboSet = isGrounded
                    ? additionalAtk2ComboSet == null
                        ? allAdditionalAtk.DefaultData.groundCombo
                        : additionalAtk2ComboSet.groundCombo
                    : additionalAtk2ComboSet == null
                        ? allAdditionalAtk.DefaultData.airCombo
                        : additionalAtk2ComboSet.airCombo;

                weapon = CurrentAdditional2WeaponFlag;

                indexAtkAnim = 2;
                break;
        }
    }

    private ComboData.AttackDescription FindAttackInAttackSetGroup(AttackSetGroup atkSG, Attack attackToFind)
    {
        foreach (KeyValuePair<int, AttackSet> pair in atkSG.allAttackSetsData)
        {
            for (int i = 0; i < pair.Value.allAttacks.Length; i++)
            {
                if (pair.Value.allAttacks[i] == attackToFind)
                {
                    return new ComboData.AttackDescription()
                    {
                        AttackSetIndex = pair.Key,
                        AttackIndex = i
                    };
                }
            }
        }
        return null;
    }

    public virtual Attack UseAtkSetAndPerformAtk(AttackSet currentAtkSet, Flag flag, int indexAtk)
    {
        Attack atk = null;
        try
        {
            if (currentAtkSet != null && currentAtkSet.allAttacks.Length > 0)
            {
                if (!resetCombo)
                {
                    int atkId = GetNextAtkId(currentAtkSet);
                    if (atkId < currentAtkSet.allAttacks.Length && atkId >= 0)
                    {
                        atk = currentAtkSet.allAttacks[atkId];
                    }
                    else
                    {
                        atk = currentAtkSet.allAttacks[0];
                    }
                }
                else
                {
                    atk = currentAtkSet.allAttacks[0];
                    resetCombo = false;
                }

                atk.ChooseMe();

                PerformAttack(atk, indexAtk);
            }
        }
        catch (Exception e)
        {
            e.DebugLogException();
        }
        return atk;
    }

    public void PerformAttack(Attack currentAtk, int indexAtk = -1)
    {
        if (uturn)
            uturn.DoDirectFlip = true;
        if (currentAtk.allData.CurrentData.playAttackAnimation)
        {
            if (fightAnimator.runtimeAnimatorController)
            {
                fightAnimator.Play(currentAtk.allData.CurrentData.colsAnimationStateName);
            }

            animContr.SetTriggerAndReset(AnimToHashCode.performAttack, Time.deltaTime * 2);

            for (int i = 0;
                 currentAtk.allData.CurrentData.visualAnimationAnimatorParam != null &&
                 i < currentAtk.allData.CurrentData.visualAnimationAnimatorParam.Length;
                 i++)
            {
                currentAtk.allData.CurrentData.visualAnimationAnimatorParam[i].ChangeParameter(animContr);
            }

            animContr.SetFloat(AnimToHashCode.attackSpeed, 1);
            if (indexAtk >= 0)
                animContr.SetFloat(AnimToHashCode.attackSetIndex, indexAtk);
            animContr.PlayAnim(currentAtk.allData.CurrentData.visualAnimationStateName,
                currentAtk.allData.CurrentData.visualAnimationLayerIndex);
        }

        if (fightCol)
        {
            fightCol.OverrideDamageType = DamageReceiver.StatusType.None;
            fightCol.WeaponUsedFlag = LastUsedWeapon;
            TemporaryAdditionalDamage = 0;
            TemporaryDamageMultiplicator = 1;
            TemporaryStatusApplied.Clear();
            TemporaryAtkAdditionalDamage = 0;
            TemporaryAtkDamageMultiplicator = 1;

            fightCol.CurrentDamage = currentAtk.allData.CurrentData.damageHandle.GetValue(controller);

            if (currentAtk.allData.CurrentData.type == Attack.AttackData.AttackType.Projectile)
            {
                fightCol.ResetToCheckCD();
            }
        }
        if (currentAtk.allData.CurrentData.overrideOnApplyDamageGroup)
        {
            OverrideOnApplyDamageGroup = currentAtk.allData.CurrentData.overrideApplyDGroup;
        }

        AdditionnalOnApplyDamageGroup = currentAtk.allData.CurrentData.actionsToAdd;
        AdditionnalOnKillGroup = currentAtk.allData.CurrentData.actionOnKillToAdd;
        AdditionnalOnApplyDamageActions.AddRange(currentAtk.allData.CurrentData.singleActionsToAdd);

        CurrentAttackIgnoreRepulsor = false;
        for (int i = 0; i < currentAtk.allData.CurrentData.allPossibleSubBehaviorData.Length; i++)
        {
            AttackSubBehaviorData subData = currentAtk.allData.CurrentData.allPossibleSubBehaviorData[i];
            if (subData && subData.CanBeChoosed(controller.CurrentActiveFlags))
            {
                try
                {
                    GenericAttackBehavior behavior = null;
                    behavior = GetBehaviorDependingOnAttackData(subData);

                    behavior.UsedDuringAttack = behavior.CanPerform(subData);

                    if (behavior.UsedDuringAttack)
                    {
                        behavior.OnAtkStart(subData, currentAtk);
                    }
                }
                catch (Exception e)
                {
                    e.DebugLogException();
                }
            }
        }

        cornerHandler.PlayerIsAttacking = true;

        foreach (var gameAction in currentAtk.allData.CurrentData.allGameActions)
        {
            if (gameAction.assetReference != null)
            {
                if (gameAction.timeOffset == 0)
                {
                    gameAction.assetReference.Action(this);
                    completedGameActions.Add(gameAction.assetReference);
                }
            }
        }

        foreach (var updateableGameAction in currentAtk.allData.CurrentData.allUpdatableGameActions)
        {
            if (updateableGameAction.assetReference != null)
            {
                if (updateableGameAction.timeOffset == 0)
                {
                    updateableGameActionDataList.Add(updateableGameAction.assetReference.Launch(this));
                    completedGameActions.Add(updateableGameAction.assetReference);
                }
            }
        }
    }

    public override int GetNextAtkId(AttackSet set)
    {
        return UseRestWeaponAttack && currentComboElement.restWeaponAttack
            ? currentComboElement.restAttackIndex
            : currentComboElement.AttackIndex;
    }
    #region Behavior Methods
    public override void DuringAtkFixedUpdate()
    {
        for (int i = 0; i < currentAtks.Count; i++)
        {
            if (!currentAtks[i].data.done && currentAtks[i].currentAtk != null)
            {
                for (int j = 0; j < currentAtks[i].currentAtk.allData.CurrentData.allPossibleSubBehaviorData.Length; j++)
                {
                    AttackSubBehaviorData subData = currentAtks[i].currentAtk.allData.CurrentData.allPossibleSubBehaviorData[j];
                    if (subData && subData.CanBeChoosed(controller.CurrentActiveFlags))
                    {
                        try
                        {
                            GenericAttackBehavior behavior = (GenericAttackBehavior)GetBehaviorDependingOnAttackData(subData);

                            if (behavior.ShouldBeExecutedAtTime(subData, currentAtks[i].data.timeSinceInAttack))
                            {
                                behavior.OnAtkFixedUpdate(currentAtks[i].data.timeSinceInAttack,
                                    currentAtks[i].currentAtk.allData.CurrentData.Duration(controller), subData);
                            }
                            else
                            {
                                behavior.OnAtkFixedUpdateOutTiming(currentAtks[i].data.timeSinceInAttack,
                                    currentAtks[i].currentAtk.allData.CurrentData.Duration(controller), subData);
                            }
                        }
                        catch (Exception e)
                        {
                            e.DebugLogException();
                        }
                    }
                }
            }
        }
    }

    public override void DuringAtkUpdate()
    {
        if (playerMeleeData != null && playerMeleeData.CurrentData.jumpInterruptAttack)
        {
            // la on check si on a pas déja un input jump actif, pour ne pas "buffer" un deuxieme input
            if (player.inputHandler.GetInputValue(DA_InputType.Jump) && player.jump.inputBuffer.InputCount == 0)
                player.jump.RegisterJumpToInputBuffer((int)DA_InputType.Jump);

            if (player.movementHandler.GetIsGrounded() && !player.jump.IsJumping && player.jump.inputBuffer.InputCount > 0 &&
                !UseRestWeaponAttack && CanCancelAttack(
                    playerMeleeData.CurrentData.jumpCancelAttackType))
            {
                player.jump.inputBuffer.ConsumeInput();
                StopAllAttacks();
                player.jump.PerformJump();
                return;
            }
        }

        for (int i = 0; i < currentAtks.Count; i++)
        {
            if (!currentAtks[i].data.done && currentAtks[i].currentAtk != null)
            {
                for (int j = 0; j < currentAtks[i].currentAtk.allData.CurrentData.allPossibleSubBehaviorData.Length; j++)
                {
                    AttackSubBehaviorData subData =
                        currentAtks[i].currentAtk.allData.CurrentData.allPossibleSubBehaviorData[j];
                    if (subData && subData.CanBeChoosed(controller.CurrentActiveFlags))
                    {
                        try
                        {
                            var behavior =
                                (GenericAttackBehavior)GetBehaviorDependingOnAttackData(subData);

                            if (behavior.UsedDuringAttack && behavior.CanPerform(subData))
                            {
                                if (behavior.ShouldBeExecutedAtTime(subData,
                                        currentAtks[i].data.timeSinceInAttack))
                                {
                                    behavior.OnAtkUpdate(currentAtks[i].data.timeSinceInAttack,
                                        currentAtks[i].currentAtk.allData.CurrentData.Duration(controller), subData);
                                }
                                else
                                {
                                    behavior.OnAtkUpdateOutTiming(currentAtks[i].data.timeSinceInAttack,
                                        currentAtks[i].currentAtk.allData.CurrentData.Duration(controller), subData);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            e.DebugLogException();
                        }
                    }
                }

                foreach (var gameAction in currentAtks[i].currentAtk.allData.CurrentData.allGameActions)
                {
                    if (gameAction.assetReference != null)
                    {
                        if (completedGameActions.IndexOf(gameAction.assetReference) < 0)
                        {
                            if (currentAtks[i].data.timeSinceInAttack >= gameAction.timeOffset)
                            {
                                gameAction.assetReference.Action(this);
                                completedGameActions.Add(gameAction.assetReference);
                            }
                        }
                    }
                }

                foreach (var updateableGameAction in currentAtks[i].currentAtk.allData.CurrentData.allUpdatableGameActions)
                {
                    if (updateableGameAction.assetReference != null)
                    {
                        if (completedGameActions.IndexOf(updateableGameAction.assetReference) < 0)
                        {
                            if (currentAtks[i].data.timeSinceInAttack >= updateableGameAction.timeOffset)
                            {
                                updateableGameActionDataList.Add(updateableGameAction.assetReference.Launch(this));
                                completedGameActions.Add(updateableGameAction.assetReference);
                            }
                        }
                    }
                }

                if (currentAtks[i].currentAtk.allData.CurrentData.scaleAnimDuration)
                {
                    if (animContr.Animator &&
                        animContr.Animator
                            .GetCurrentAnimatorStateInfo(
                                currentAtks[i].currentAtk.allData.CurrentData.visualAnimationLayerIndex)
                            .IsName(currentAtks[i].currentAtk.allData.CurrentData.visualAnimationStateName) &&
                        currentAtks[i].currentAtk.allData.CurrentData.GetOverrideDuration(controller) > 0)
                    {
                        float currentSpeed = animContr.Animator
                                                 .GetCurrentAnimatorClipInfo(currentAtks[i].currentAtk.allData
                                                     .CurrentData.visualAnimationLayerIndex)[0].clip.length /
                                             currentAtks[i].currentAtk.allData.CurrentData.GetOverrideDuration(controller);
                        animContr.SetFloat(AnimToHashCode.attackSpeed, currentSpeed);
                    }
                    else
                    {
                        animContr.SetFloat(AnimToHashCode.attackSpeed, 1);
                    }
                }
                if (currentAtks[i].data.timeSinceInAttack >
                    currentAtks[i].currentAtk.allData.CurrentData.Duration(controller) +
                    currentAtks[i].data.atkDurationOffset)
                {
                    OnAtkExit(currentAtks[i]);
                }

                currentAtks[i].data.timeSinceInAttack += Time.deltaTime;
            }
        }
    }

    public override void OnAtkExit()
    {

    }

    public void OnAtkExit(AtkAndFlag atkAndFlag)
    {
        for (int j = 0; j < atkAndFlag.currentAtk.allData.CurrentData.allPossibleSubBehaviorData.Length; j++)
        {
            AttackSubBehaviorData subData =
                atkAndFlag.currentAtk.allData.CurrentData.allPossibleSubBehaviorData[j];
            if (subData && subData.CanBeChoosed(controller.CurrentActiveFlags))
            {
                try
                {
                    var behavior = (GenericAttackBehavior)GetBehaviorDependingOnAttackData(subData);
                    behavior.OnAtkExit(subData, atkAndFlag.weapon);
                }
                catch (Exception e)
                {
                    e.DebugLogException();
                }
            }
        }

        foreach (var action in updateableGameActionDataList)
        {
            DelayableManager.EndThis(action.id);
        }
        updateableGameActionDataList.Clear();

        completedGameActions.Clear();

        if (uturn)
            uturn.DoDirectFlip = false;

        OverrideOnApplyDamageGroup = null;
        AdditionnalOnApplyDamageGroup = null;
        AdditionnalOnKillGroup = null;

        AdditionnalOnApplyDamageActions.Clear();

        if (UseRestWeaponAttack)
        {
            UseRestWeaponAttack = false;
            dashhandler.DisableDash = false;
            player.jump.ResetAvailableJumps();
            restingWeapon.CanListenToHit = true;
        }

        atkAndFlag.data.done = true;
        cornerHandler.PlayerIsAttacking = false;
        timeSinceLastAttack = 0.25f;
    }

    public void OnUpdate()
    {
        if (FreezeAttack) return;

        if (IsInAtk)
        {
            DuringAtkUpdate();
        }
        else
        {
            timeSinceLastAttack -= Time.deltaTime;
            if (timeSinceLastAttack < 0)
            {
                currentComboElement = null;
            }
        }

        for (int i = 0; i < currentAtks.Count; i++)
        {
            if (currentAtks[i].data.done)
            {
                currentAtks[i].data.cooldown -= Time.deltaTime;
                if (currentAtks[i].data.cooldown <= 0)
                {
                    atkAndFlagPool.PutBackAvailable(currentAtks[i]);
                    atkInstancePool.PutBackAvailable(currentAtks[i].data);
                    currentAtks.RemoveAt(i);
                    i--;
                }
            }
        }

        for (int i = 0; i < temporaryDisabledAttack.Count; i++)
        {
            if (temporaryDisabledAttack[i].Update(Time.deltaTime))
            {
                temporaryDisabledAttack.RemoveAt(i);
                i--;
            }
        }

        var isAlreadyInRestAtk = UseRestWeaponAttack && IsInAtk;

        if (!DialogManagerUI.singleton.IsDialogActive() && !CinematicManager.isInCinematic && player.inputHandler.GetInputValue(DA_InputType.RestEngagedHold) &&
            !restInputPressed && !isAlreadyInRestAtk && restingWeapon.IsRestAtkReady)
        {
            restInputPressed = true;
            restingWeapon.EngageRestAttack();
        }
        else if (!DialogManagerUI.singleton.IsDialogActive() && !CinematicManager.isInCinematic && restInputPressed &&
            (!player.inputHandler.GetInputValue(DA_InputType.RestEngagedHold) | isAlreadyInRestAtk))
        {
            restInputPressed = false;
            restingWeapon.DisengageRestAttack();
        }
    }

    public override Vector3 GetCenterOfController()
    {
        return move.GetControllerCenter();
    }

    public override Vector3 GetControllerTop()
    {
        return move.GetControllerTop(true);
    }
    #endregion

    public void SwapWeapon()
    {
        var swap = currentAdditionalWeapon2;
        currentAdditionalWeapon2 = currentAdditionalWeapon1;
        currentAdditionalWeapon1 = swap;

        ChangeWeapon(currentAdditionalWeapon1, false, 1, false, true);
        ChangeWeapon(currentAdditionalWeapon2, false, 2, false, true);
    }

    #region TrashWeapon
    public void TrashWeapon(WeaponInfo weaponToTrash, bool fromSave = false)
    {
        currentTrashWeapon = weaponToTrash;

        if (!fromSave)
        {
            onTrashWeapon?.Invoke();
            playerMeleeData.CurrentData.onTrashWeaponActions?.Execute(this);
        }
    }
    #endregion

    #region RecyclingWeapon
    public bool RecycleWeapon(WeaponInfo toRecycle)
    {
        bool success = false;
        int index = 0;

        if (toRecycle == CurrentAdditionalWeapon1)
        {
            LastRecycledWeapon = CurrentAdditionalWeapon1;
            RemoveUpgrades(CurrentAdditionalWeapon1);
            currentAdditionalWeapon1 = null;
            success = true;
            index = 1;
        }
        else if (toRecycle == CurrentAdditionalWeapon2)
        {
            LastRecycledWeapon = CurrentAdditionalWeapon2;
            RemoveUpgrades(CurrentAdditionalWeapon2);
            currentAdditionalWeapon2 = null;
            success = true;
            index = 2;
        }
        else if (toRecycle == CurrentTrashWeapon)
        {
            LastRecycledWeapon = CurrentTrashWeapon;
            currentTrashWeapon = null;
            success = true;
            index = 3;
        }

        if (!success) return false;

        UpdateWeaponComboSet();
        onChangeWeapon?.Invoke(true, index);
        playerMeleeData.CurrentData.onRecycleWeaponActions?.Execute(this);

        return success;
    }
    #endregion

    public override float GetCurrentDamage(Attack atk)
    {
        if (atk != null)

            return (atk.allData.CurrentData.damageHandle.GetValue(controller) + TemporaryAdditionalDamage) * TemporaryDamageMultiplicator;
        else if (currentAtks.Count > 0)
            return (currentAtks[currentAtks.Count - 1].currentAtk.allData.CurrentData.damageHandle.GetValue(controller) + TemporaryAdditionalDamage) *
                   TemporaryDamageMultiplicator;

        return 0.1f;
    }

    public override void OnAttackJustBeforeHit(DamageReceiver dmgReceiver, FightCollider atkCol)
    {
        TemporaryStatusApplied.Clear();
        base.OnAttackJustBeforeHit(dmgReceiver, atkCol);
        AttackSetGroup atg = fightCol.CurrentFightComponent.GetAttackSetGroup(LastUsedWeapon);
        for (int i = 0; atg != null && i < atg.additionnalData.Length; i++)
        {
            if (atg.additionnalData[i].CanUse(controller))
                atg.additionnalData[i]?.OnBeforeHit(controller, dmgReceiver);
        }
    }

    public override void OnAttackHit(DamageReceiver dmgReceiver, FightCollider atkCol)
    {
        base.OnAttackHit(dmgReceiver, atkCol);

        if (UseRestWeaponAttack)
            return;

        try
        {
            if (fightCol && fightCol.CurrentFightComponent)
            {
                AttackSetGroup atg = fightCol.CurrentFightComponent.GetAttackSetGroup(LastUsedWeapon);
                if (atg)
                {
                    for (int i = 0; i < atg.additionnalData.Length; i++)
                    {
                            atg.additionnalData[i]?.OnHit(controller, dmgReceiver, atkCol);
                    }
                }
            }
        }
        catch (Exception e)
        {
            e.DebugLogException();
        }
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();

        if (player == null)
            player = controller.GetComponentInChildren<PlayerDeathApprenticeControllableController>();
        if (inputBuffer == null)
            inputBuffer = controller.GetComponentInChildren<DeathApprenticeInputBuffer>();
        if (manaManager == null)
            manaManager = controller.GetComponentInChildren<ManaManager>();
        if (restingWeapon == null)
            restingWeapon = controller.GetComponentInChildren<RestingWeaponBehavior>();
        if (dashhandler == null)
            dashhandler = controller.GetComponentInChildren<ClassicDashHandler>();
        if (cornerHandler == null)
            cornerHandler = controller.GetComponentInChildren<CornerTriggerHandler>();
        if (weaponAccessibility == null)
            weaponAccessibility = controller.GetComponentInChildren<DAWeaponAccessibilityBehaviour>();
    }

    #region Life Flow
    public void OnAwake()
    {
        controller.AddFlag(playerMeleeData.CurrentData.defaultNormalFlag);
        controller.AddFlag(playerMeleeData.CurrentData.defaultAnimaFlag);
    }

    public void OnEnableBehavior()
    {
        GroundCheck g = player.groundCheck;
        g.OnTouchGround += OnTouchGround;

        WeaponDisplayScythe = UIModuleManager.singleton.GetModule("WeaponDisplayScythe") as WeaponDisplayHUD;
        WeaponDisplayAdditional1 = UIModuleManager.singleton.GetModule("WeaponDisplayAdditional1") as WeaponDisplayHUD;
        WeaponDisplayAdditional2 = UIModuleManager.singleton.GetModule("WeaponDisplayAdditional2") as WeaponDisplayHUD;
        TrashWeaponDisplay = UIModuleManager.singleton.GetModule("TrashWeaponDisplay") as WeaponDisplayHUD;

        PlayerUIBehavior puib = null;
        if (controller.TryGetSpecificBehavior(ref puib) && !puib.forceHideAllUI.GetValue(controller))
        {
            WeaponDisplayScythe.RegisterHUD(this, CurrentNormalWeapon, 0, false);
            WeaponDisplayAdditional1?.RegisterHUD(this, CurrentAdditionalWeapon1, 1, true);
            WeaponDisplayAdditional2?.RegisterHUD(this, CurrentAdditionalWeapon2, 2, true);
        }
    }

    public void OnDisableBehavior()
    {
        GroundCheck g = player.groundCheck;
        g.OnTouchGround -= OnTouchGround;

        StopAllAttacks();
    }
    #endregion

    public void AddTemporaryDisabledAttack(CoolDownOnAttack coolDownOnAttack, bool forceHasAerial = false)
    {
        coolDownOnAttack.isAerialAtk = forceHasAerial || currentAttackIsAerial;
        temporaryDisabledAttack.Add(coolDownOnAttack);
    }

    public void AddTemporaryDisabledAttack(Attack atk, DACooldownHoldAttackData dataCooldown, Flag weapon)
    {
        CoolDownOnAttack toAdd = null;
        bool atkAlreadyExist = false;

        for (int i = 0; i < temporaryDisabledAttack.Count; i++)
        {
            if (temporaryDisabledAttack[i].attack == atk)
            {
                atkAlreadyExist = true;
                toAdd = temporaryDisabledAttack[i];
                break;
            }
        }

        
        if(atkAlreadyExist)
        {
            if (toAdd.isChargeCD)
            {
                toAdd.charges.Add(new CoolDownOnAttack.ChargeData());
                toAdd.nbCurrentCharge++;
            }
            toAdd.cooldown = dataCooldown.cooldownHandle.GetValue(controller);
            toAdd.maxTimeCooldown = toAdd.cooldown;
        }
        else
        {
            toAdd = new CoolDownOnAttack();
            toAdd.attack = atk;
            toAdd.weaponFlag = weapon;
            toAdd.cooldown = dataCooldown.cooldownHandle.GetValue(controller);
            toAdd.maxTimeCooldown = toAdd.cooldown;
            GetAtkDesc(ref toAdd.AttackSetIndex, ref toAdd.AttackIndex, atk);
            toAdd.isAerialAtk = dataCooldown.considerThisCooldownAsAerial;
            if (dataCooldown.isChargeCD)
            {
                toAdd.isChargeCD = true;
                toAdd.nbMaxCharge = dataCooldown.maxCharge.GetValue(controller);
                toAdd.nbCurrentCharge = 1;
                toAdd.maxTimeByCharge = dataCooldown.cooldownByCharge.GetValue(controller);
                toAdd.charges.Clear();
                toAdd.charges.Add(new CoolDownOnAttack.ChargeData());
            }
            temporaryDisabledAttack.Add(toAdd);
        }

        onAddTemporaryDisableAtk?.Invoke(toAdd.attack, toAdd.weaponFlag);
    }

    public event Action<Attack, Flag> onAddTemporaryDisableAtk;

    private void GetAtkDesc(ref int attackSetIndex, ref int atttackIndex, Attack attack)
    {
        var desc = FindAttackInAttackSetGroup(CurrentNormalWeaponFlag? allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(CurrentNormalWeaponFlag) : allAttackSetGroups.allData.DefaultData, attack);

        if (desc == null && CurrentAdditionalWeapon1 != null)
        {
            desc = FindAttackInAttackSetGroup(allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(CurrentAdditional1WeaponFlag), attack);
        }

        if (desc == null && CurrentAdditionalWeapon2 != null)
        {
            desc = FindAttackInAttackSetGroup(allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(CurrentAdditional2WeaponFlag), attack);
        }


        if (desc != null)
        {
            attackSetIndex = desc.AttackSetIndex;
            atttackIndex = desc.AttackIndex;
        }
        else
        {
            ("Couldn't find atkDesc for : " + attack).DebugLogError();
        }
    }

    private void OnTouchGround()
    {
        for (int i = 0; i < temporaryDisabledAttack.Count; i++)
        {
            if (temporaryDisabledAttack[i].isAerialAtk)
            {
                temporaryDisabledAttack[i].cooldown = 0;
                temporaryDisabledAttack.RemoveAt(i);
                i--;
            }
        }
    }

    private bool UpdateWeaponIndexAndData(Flag flag, int forcedIndex, ref WeaponInfo weaponInfo, ref int weaponCategoryIndex)
    {
        if (forcedIndex > 0)
        {
            switch (forcedIndex)
            {
                case 1:
                    if (currentAdditionalWeapon1 == null)
                    {
                        currentAdditionalWeapon1 = new WeaponInfo();
                    }
                    weaponInfo = currentAdditionalWeapon1;
                    weaponCategoryIndex = 1;
                    return true;
                case 2:
                    if (currentAdditionalWeapon2 == null)
                    {
                        currentAdditionalWeapon2 = new WeaponInfo();
                    }
                    weaponInfo = currentAdditionalWeapon2;
                    weaponCategoryIndex = 2;
                    return true;
            }
        }

        if (flag.GetCategory == normalAttackCategory)
        {
            if (currentNormalWeapon == null)
            {
                currentNormalWeapon = new WeaponInfo();
            }
            weaponInfo = currentNormalWeapon;
            weaponCategoryIndex = 0;
        }
        else if (flag.GetCategory == specialAttackCategory || flag.GetCategory == manaAttackCategory)
        {
            if (currentAdditionalWeapon1 == null)
            {
                currentAdditionalWeapon1 = new WeaponInfo();
                weaponInfo = currentAdditionalWeapon1;
                weaponCategoryIndex = 1;
            }
            else if (currentAdditionalWeapon2 == null)
            {
                currentAdditionalWeapon2 = new WeaponInfo();
                weaponInfo = currentAdditionalWeapon2;
                weaponCategoryIndex = 2;
            }
            else
            {
                if (!canSwitchWeapon.GetValue(controller)) return false;

                weaponInfo = currentAdditionalWeapon2;
                weaponCategoryIndex = 2;
            }
        }
        else if (flag.GetCategory == animaAttackSetCategory)
        {
            if (currentAnimaWeapon == null)
            {
                currentAnimaWeapon = new WeaponInfo();
            }
            weaponInfo = currentAnimaWeapon;
        }

        return true;
    }

    public void ChangeWeapon(WeaponInfo info, bool applyUpgrade = true, int forcedIndexWeapon = -1, bool comeFromSaveOrInit = false, bool isSwapping = false)
    {
        if (info == null || info.weaponFlag == null)
            return;

        ChangeWeapon(info.weaponFlag, info.level, info.spentCurrency, applyUpgrade, forcedIndexWeapon, comeFromSaveOrInit, isSwapping);
    }

    private void RemoveUpgrades(WeaponInfo weaponInfo)
    {
        if (weaponInfo == null)
            return;

        WeaponUpgradesList.WeaponInfo upgradesInfo =
            ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(weaponInfo.weaponFlag);

        if (ForgeSettings.Instance && weaponInfo.weaponFlag != null && upgradesInfo != null)
        {
            upgradesInfo.RemoveUpgrades(weaponInfo.level);
        }
    }

    public bool ChangeWeapon(Flag flag, int flagLevel = 0, int flagSpentCurrency = 0, bool applyUpgrade = true,
        int forcedIndexWeapon = -1, bool comeFromSaveOrInit = false, bool isSwapping = false)
    {
        WeaponInfo weaponInfo = null;
        int weaponCategoryIndex = -1;


        if (!UpdateWeaponIndexAndData(flag, forcedIndexWeapon, ref weaponInfo, ref weaponCategoryIndex)) return false;

        if (applyUpgrade)
        {
            RemoveUpgrades(weaponInfo);
        }


        weaponInfo.weaponFlag = flag;
        weaponInfo.level = flagLevel;
        weaponInfo.spentCurrency = flagSpentCurrency;


        if (applyUpgrade)
        {
            WeaponUpgradesList.WeaponInfo upgradesInfo =
                ForgeSettings.Instance.currentUpgradeList.GetWeaponInfo(flag);

            if (ForgeSettings.Instance && upgradesInfo != null)
            {
                upgradesInfo.ApplyUpgrades(flagLevel);
            }
        }

        if (IsInAtk)
        {
            StopAllAttacks();
        }

        foreach (AttackSetGroupAdditionalData data in fightCol.CurrentFightComponent.GetAttackSetGroup(flag)
                     .additionnalData)
        {
            if (data.CanUse(controller))
                data.OnChoose(controller, weaponCategoryIndex,
                    comeFromSaveOrInit ? null : () => OnNewWeaponAnimOverrideDone(isSwapping));
        }

        if (weaponCategoryIndex != -1 && weaponAccessibility != null)
        {
            weaponAccessibility.OnChangeWeapon(flag, weaponCategoryIndex);
        }

        onChangeWeapon?.Invoke(false, weaponCategoryIndex);

        UpdateWeaponComboSet();

        ResourceLoader.singleton.LoadMany(FlagToPooledList.Instance.GetData(flag), true);


        return true;
    }

    public void RemoveWeapon(int index)
    {
        switch (index)
        {
            case 1:
                if (CurrentAdditional1WeaponFlag != null)
                    controller.RemoveFlag(CurrentAdditional1WeaponFlag);

                RemoveUpgrades(currentAdditionalWeapon1);

                currentAdditionalWeapon1 = null;
                additionalAtk1ComboSet = null;
                break;
            case 2:
                if (CurrentAdditional2WeaponFlag != null)
                    controller.RemoveFlag(CurrentAdditional2WeaponFlag);

                RemoveUpgrades(currentAdditionalWeapon2);

                currentAdditionalWeapon2 = null;
                additionalAtk2ComboSet = null;
                break;
        }
        onChangeWeapon?.Invoke(false, index);
    }

    public override void SetThisFlags(List<Flag> flags)
    {
        base.SetThisFlags(flags);

        allNormalComboData.RefreshCurrentDataFromFlags(flags);
        allSpecialComboData.RefreshCurrentDataFromFlags(flags);
        allManaComboData.RefreshCurrentDataFromFlags(flags);

        UpdateWeaponFlag();
        UpdateWeaponComboSet();
    }

    private void UpdateWeaponComboSet()
    {
        if (currentAdditionalWeapon1 != null)
        {
            additionalAtk1ComboSet =
                allAdditionalAtk.GetDataDependingOnUniqueFlag(currentAdditionalWeapon1.weaponFlag);
        }
        else
        {
            additionalAtk1ComboSet = null;
        }

        if (currentAdditionalWeapon2 != null)
        {
            additionalAtk2ComboSet =
                allAdditionalAtk.GetDataDependingOnUniqueFlag(currentAdditionalWeapon2.weaponFlag);
        }
        else
        {
            additionalAtk2ComboSet = null;
        }
    }

    private void UpdateWeaponFlag()
    {
        for (int flagIndex = 0; flagIndex < controller.CurrentActiveFlags.Count; flagIndex++)
        {
            if (controller.CurrentActiveFlags[flagIndex].GetCategory == normalAttackCategory &&
                currentNormalWeapon == null)
            {
                currentNormalWeapon = new WeaponInfo();
                currentNormalWeapon.weaponFlag = controller.CurrentActiveFlags[flagIndex];
            }
            else if (controller.CurrentActiveFlags[flagIndex].GetCategory == animaAttackSetCategory &&
                     currentAnimaWeapon == null)
            {
                currentAnimaWeapon = new WeaponInfo();
                currentAnimaWeapon.weaponFlag = controller.CurrentActiveFlags[flagIndex];
            }
        }
    }

    private void OnNewWeaponAnimOverrideDone(bool swapping)
    {
        OnWeaponAnimOverrideDone?.Invoke(swapping);
    }

    public event Action<bool> OnWeaponAnimOverrideDone;
    #region Deep Referencer stuff

    public List<MagicAsset> GetMagicAssetsDependencies()
    {
        return new List<MagicAsset>() { };
    }

    public List<PooledObject> GetPooledObjectDependencies()
    {
        return new List<PooledObject>() { };
    }

    protected ClassPool<AtkAndFlag> atkAndFlagPool =
        new ClassPool<AtkAndFlag>(prepoolCount: 3, loadOnInstantiatePreDatas: false);

    protected ClassPool<AtkInstanceData> atkInstancePool =
        new ClassPool<AtkInstanceData>(prepoolCount: 3, loadOnInstantiatePreDatas: false);

    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
        bool findNormal = true;

        for (int flagIndex = 0; flagIndex < controller.CurrentActiveFlags.Count; flagIndex++)
        {
            if (controller.CurrentActiveFlags[flagIndex].GetCategory == normalAttackCategory)
            {
                findNormal = false;

                break;
            }
        }

        if (findNormal)
        {
            ChangeWeapon(playerMeleeData.CurrentData.defaultNormalFlag, 0, 0, true, -1, true, false);
            controller.AddFlag(playerMeleeData.CurrentData.defaultNormalFlag);
        }

        UpdateWeaponFlag();
        onChangeWeapon?.Invoke(true, 0);
    }

    public void OnRelease()
    {
        currentNormalWeapon = null;
        currentAdditionalWeapon1 = null;
        currentAdditionalWeapon2 = null;
        currentAnimaWeapon = null;
        currentTrashWeapon = null;
    }

    #endregion
}
