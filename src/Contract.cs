/*
 * A purchasable contract whose state climbs through EContractState, where each state can be gated
 * by a quest built from its ContractData. OnEnable creates the quest for the current state if
 * there is none and hooks OnCurrentQuestDone. When that quest finishes, a contract below UNLOCKED
 * steps to the next state and builds the next quest. An unlocked one is either bought for free
 * (HIDDEN type) or simply stops listening (VISIBLE type). Progress on the unlocked quest lowers
 * the price through the ContractReward discounts. Saving stores the ContractData as an ID, so
 * OnAfterLoad must run before Data is used.
 */
using System.Runtime.CompilerServices;
using Magic.Helpers;
using UnityEngine;
using Sirenix.Serialization;
using System;

[Serializable]
public class Contract : ISaveCallbackReceiver
{
    public enum EContractState
    {
        // This contract will not be available for buy
        HIDDEN = 0,
        // This contract could be available for buy in the future
        LOCKED,
        // The contract have been unlocked by completing a quest
        // The player can see the description, name and can teased with it
        TEASED,
        // Full information about the contract
        UNLOCKED,
        // No quest to do
        BUYED,
        ALREADY_OWNED
    }
    /// <summary>
    /// Not serialized; OnAfterLoad restores it from save_data.
    /// </summary>
    [NonSerialized] private ContractData data = null;
    public ContractData Data { get => data; }

    /// <summary>
    /// ChangeState sets this when the contract enters any state other than BUYED, and
    /// HighlightedOnUI clears it.
    /// </summary>
    [SerializeField] bool isNew = false;
    public bool IsNew { get => isNew; }

    public bool IsBuyed { get => ContractState == EContractState.BUYED; }
    public bool IsUnlocked { get => ContractState == EContractState.UNLOCKED; }
    [SerializeField] private EContractState contractState = EContractState.HIDDEN;
    public EContractState ContractState { get => contractState; }

    [SerializeField] protected QuestContract currentQuest;
    public QuestContract CurrentQuest { get => currentQuest; }

    /// <summary>
    /// Invoked before contractState changes, with the old state and then the new one.
    /// </summary>
    [NonSerialized] public System.Action<Contract, EContractState, EContractState> onContractStateChange;
    [SerializeField] private string save_data;

    public Contract (ContractData data)
    {
        this.data = data;
    }

    public void OnEnable ()
    {
        if(IsBuyed)
            return;

        if(currentQuest == null)
            CreateQuestForCurrentState();
        
        // Listening is skipped when the contract is UNLOCKED and its quest is missing or already
        // fulfilled. OnDisable uses the same test, so the two calls stay paired.
        if (!IsUnlocked || (currentQuest != null && !currentQuest.IsFullfilled))
        {
            currentQuest?.OnEnable();
            currentQuest?.RegisterOnFinishedListener(OnCurrentQuestDone, true);
        }
    }
    public void OnDisable()
    {
        if(IsBuyed)
            return;

        if (!IsUnlocked ||(currentQuest != null && !currentQuest.IsFullfilled))
        {
            currentQuest?.OnDisable();
            currentQuest?.RegisterOnFinishedListener(OnCurrentQuestDone, false);
        }
    }

    public int GetCurrentDiscountPrice()
    {
        if(IsBuyed || !IsUnlocked)
            return -1;

        // -1 marks a contract that is bought or not yet unlocked. Without a quest, the maximum
        // discount applies.
        if(currentQuest == null)
            return data.ContractReward.GetMaxDiscountPrice();
   
        // The price follows the quest's progress measured against its LimitNumber.
        return Data.ContractReward.GetDiscountPrice(CurrentQuest.CurrentQuestValue, CurrentQuest.Data.LimitNumber);
    }
    public float GetDiscountPercentage()
    {
        float percent = 0;
        foreach(var discount in Data.ContractReward.Discounts)
        {
            if(CurrentQuest.CurrentQuestValue >= discount.GetThreshold(CurrentQuest.Data.LimitNumber))
                percent = (1 - discount.PriceMultiplicator) * 100;
        }
        return percent;
    }

    public bool HasMaxDiscount()
    {
        return (float)currentQuest.CurrentQuestValue >= (float)CurrentQuest.Data.LimitNumber;
    }

    public bool CanBuyContract()
    {
        if(IsBuyed || !IsUnlocked)
            return false;

        int contractPrice = GetCurrentDiscountPrice();
        if (!DeathApPlayerData.Instance.HasEnoughCollectible(0, Data.ContractReward.CurrencyType, contractPrice))
            return false;

        return true;
    }
    public void BuyContract(bool free = false)
    {
        if(free || CanBuyContract())
        {
            // A free buy charges nothing. Otherwise the price is read again because CanBuyContract
            // already checked funds, and the state changes whatever the second check returns.
            int contractPrice = GetCurrentDiscountPrice();         
            if (!free && DeathApPlayerData.Instance.HasEnoughCollectible(0, Data.ContractReward.CurrencyType, contractPrice))
                DeathApPlayerData.Instance.SpendCollectible(0, Data.ContractReward.CurrencyType, contractPrice);
            ChangeState(EContractState.BUYED);
            Data.ContractReward.AttributeReward();
            Data.DoBuyingActions();
        }
    }
    public void HighlightedOnUI()
    {
        isNew = false;
    }
    /// <summary>
    /// BUYED sorts after every other state; otherwise higher states come first, so UNLOCKED comes
    /// before LOCKED.
    /// </summary>
    public static int CompareContractByState(Contract contract1, Contract contract2)
    {
        if(contract1.ContractState != contract2.ContractState)
        {
            if (contract1.ContractState == EContractState.BUYED) return 1;
            if (contract2.ContractState == EContractState.BUYED) return -1;
        }
        return contract2.ContractState - contract1.ContractState;
    }

    public static int CompareContractByFinalPrice(Contract contract1, Contract contract2)
    {
        // Contracts priced at -1 (bought or not yet unlocked) sort before priced ones.
        return contract1.GetCurrentDiscountPrice() - contract2.GetCurrentDiscountPrice();
    }
    private void OnCurrentQuestDone(QuestContract questContract)
    {
        if(questContract != currentQuest)
        {
            MagicDebug.DebugLogError("Something went wrong.");
            return;
        }

        // Below UNLOCKED, the finished quest is detached and dropped first, so
        // CreateQuestForCurrentState builds a new one for the next state. That may also pass over
        // later states that have no quest.
        if (!IsUnlocked)
        {
            ActivateCurrentQuest(false, true);
            ChangeState(ContractState + 1);
            CreateQuestForCurrentState();
            ActivateCurrentQuest(true, false);
            return;
        }

        // A HIDDEN contract is bought for free once its unlocked quest ends.
        if(Data.Type == ContractData.EType.HIDDEN)
        {
            ActivateCurrentQuest(false, true);
            BuyContract(true);
        }
        else if(Data.Type == ContractData.EType.VISIBLE)
        {
            // A VISIBLE contract keeps its finished quest, so GetCurrentDiscountPrice still reads
            // its progress.
            ActivateCurrentQuest(false, false);
        }
    }

    /// <summary>
    /// When activating, the quest is enabled before the listener is added; when deactivating, the
    /// listener is removed before the quest is disabled.
    /// </summary>
    private void ActivateCurrentQuest(bool activate, bool setToNull)
    {
        if (activate)
        {
            currentQuest?.OnEnable();
        }
        currentQuest?.RegisterOnFinishedListener(OnCurrentQuestDone, activate);
        if (!activate)
        {
            currentQuest?.OnDisable();
        }
        if(!activate & setToNull)
        {
            currentQuest = null;
        }
    }

    /// <summary>
    /// Loops until a quest exists, and ChangeState passes over each state whose data has no quest.
    /// Reaching BUYED ends the loop with no quest. forced drops the current quest first.
    /// </summary>
    public virtual void CreateQuestForCurrentState(bool forced = false)
    {
        if(IsBuyed)
        {
            return;
        }

        if (forced)
            currentQuest = null;
        while (currentQuest == null && ContractState != EContractState.BUYED)
        {
            QuestContractData questData = Data.GetQuestData(ContractState);
            if (questData != null)
                currentQuest = questData.CreateInstance();
            else
                ChangeState(ContractState + 1);
        }

    }

    protected void ChangeState(EContractState newState)
    {
        // States past BUYED are refused, so ContractState + 1 from BUYED has no effect.
        if(newState >  EContractState.BUYED)
        {
            return;
        }
        if(newState != contractState)
        {
            onContractStateChange?.Invoke(this, contractState, newState);
            contractState = newState;
            if (contractState != EContractState.BUYED)
                isNew = true;
        }
    }

    public void OnBeforeSave()
    {
        // The ContractData reference is saved as a database ID, because the field itself is not
        // serialized.
        save_data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(ContractData), data);
        currentQuest?.OnBeforeSave();
    }

    public void OnAfterLoad()
    {
        data = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(ContractData), save_data) as ContractData;
        currentQuest?.OnAfterLoad();
    }
}
