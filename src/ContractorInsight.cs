/*
 * Shows short contractor notifications for contracts that became teased, got unlocked, or crossed
 * a discount threshold. ContractorInsightManager listens to contract state changes and queues an
 * info for each change. DisplayInsight first refreshes the per-contract progress records, which
 * queues an in-progress info when a quest value passes a threshold, and then empties the queue in
 * batches no larger than the number of UI slots. Update reveals each batch one slot at a time,
 * spaced by betweenInsightDelay, and only while the game runs unpaused with a living player.
 * ContractorInsightElement renders one info, and ApplySavedData restores both lists from saved
 * data.
 */
using Magic;
using Magic.Helpers;
using Magic.UI;
using System;
using UnityEngine;
using UnityEngine.UI; 
using System.Collections.Generic;
using System.Linq;
using Sirenix.Serialization;

public class ContractorInsightElement : InsightElement
{
    public Image contractorImage;
    public GameObject progressionBarFolder;
    public Image progressionBar;

    [I2Term]
    public string newStateTerm;
    [I2Term]
    public string doneStateTerm;

    /// <summary>
    /// NEW and DONE show a localized title and hide the progress bar; INPROGRESS hides the title
    /// and fills the bar with the stored ratio. In every case the description and image come from
    /// the contract reward's title term and sprite.
    /// </summary>
    public void SetUpUI(ContractorInsightManager.ContractorInsightInfo info)
    {
        switch(info.state)
        {
            case ContractorInsightManager.EInsightState.NEW:
                titleText.Term = newStateTerm;
                titleText.gameObject.SetActive(true);
                progressionBarFolder.SetActive(false);                    
                break;
            case ContractorInsightManager.EInsightState.INPROGRESS:
                titleText.gameObject.SetActive(false);
                progressionBarFolder.SetActive(true);
                progressionBar.fillAmount = info.progressionRatio;
                break;
            case ContractorInsightManager.EInsightState.DONE:
                titleText.Term = doneStateTerm;
                titleText.gameObject.SetActive(true);
                progressionBarFolder.SetActive(false);
                break;    
        }

        descriptionText.Term = info.contractData.ContractReward.TitleTerm;
        contractorImage.sprite = info.contractData.ContractReward.Sprite;
    }
}

public class ContractorInsightManager : SingletonNoEdit<ContractorInsightManager>
{
    [Serializable]
    public class ContractorInsightInfo : ISaveCallbackReceiver
    {
        public string contractGUID;

        [NonSerialized]
        public ContractData contractData;

        public EInsightState state;
        public float progressionRatio;

        public void OnAfterLoad()
        {
            contractData = (ContractData)SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetScriptableReferenceFromSavableID(typeof(ContractData), contractGUID);
        }

        public void OnBeforeSave()
        {
            contractGUID = SingletonSerializedScriptableObject<ScriptableSaveDatabase>.Instance.GetSavableIDFromScriptable(typeof(ContractData), contractData);
        }
    }

    [Serializable]
    public class ContractAdvanceInfo
    {
        public string GUID;

        public float lastRatio = -1;
        public int lastValue = -1;

        public void SetRatioAndValue(float ratio, int value)
        {
            lastRatio = ratio;
            lastValue = value;
        }
    }

    /// <summary>
    /// Queue of insights waiting to be shown; the head is removed as each insight is displayed.
    /// </summary>
    private List<ContractorInsightInfo> contractorInsightInfos = new List<ContractorInsightInfo>();

    [SerializeField]
    public ContractorInsightElement[] contractorsUI; //Max 4

    public float betweenInsightDelay = 0.1f;

    /// <summary>
    /// Batch state used by Update: currentBathCount is the size of the current batch and
    /// currentBatchIndex is the next slot to fill, so the batch is finished when the two are equal.
    /// </summary>
    bool batchDisplayInProgress = false;
    int currentBathCount = 0;
    int currentBatchIndex = 0;
    float nextInsightTimer = 0;

    public IReadOnlyCollection<ContractorInsightInfo> ContractorInfos => contractorInsightInfos;
    public IReadOnlyCollection<ContractAdvanceInfo> ContractAdvances => contractAdvancesInfos;

    List<ContractAdvanceInfo> contractAdvancesInfos;

    PauseMenu pauseMenu = null;

    public enum EInsightState
    {
        NEW,
        INPROGRESS,
        DONE        
    }

    /// <summary>
    /// Looks up the pause menu once and caches it; while the lookup returns null, it is retried on
    /// each access.
    /// </summary>
    private PauseMenu MyPauseMenu
    {
        get
        {
            if(pauseMenu == null)
            {
                pauseMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("PauseMenu") as PauseMenu;
            }
            return pauseMenu;
        }
    }


    /// <summary>
    /// Subscribes to contract state changes; OnDestroy removes the same handler so the destroyed
    /// manager is not called afterwards.
    /// </summary>
    protected void Start()
    {
        if (SingletonNoEdit<ContractorManager>.singleton!=null)
        {
            SingletonNoEdit<ContractorManager>.singleton.OnContractStateChanged += OnContractStateChange;
        }
    }
    protected void OnDestroy()
    {
        if (SingletonNoEdit<ContractorManager>.singleton!=null)
        {
            SingletonNoEdit<ContractorManager>.singleton.OnContractStateChanged -= OnContractStateChange;
        }
    }

    void Update()
    {
        try
        {
            // Nothing advances while the pause menu is missing, cannot update or is paused, or
            // while there is no living first player, so the delay timer is frozen in those cases.
            if (MyPauseMenu == null || !MyPauseMenu.CanUpdate() || MyPauseMenu.IsPaused || PlayerSpawner.GetFirstPlayer() == null || (PlayerSpawner.GetFirstPlayer() && PlayerSpawner.GetFirstPlayer().healthManager.IsDead))
            {
                return;
            }

            if (batchDisplayInProgress)
            {
                // Once every slot of the batch is filled, the next batch waits until all slots
                // have hidden themselves; an empty queue ends batch display.
                if (currentBatchIndex == currentBathCount)                
                {
                    if (contractorInsightInfos.Count == 0)
                    {
                        batchDisplayInProgress = false;
                    }
                    else
                    {
                        if (!IsInsightsActive())
                        {
                            DisplayNextBatch();
                        }
                    }
                }
                else
                {
                    // Between slots the delay counts down by frame time, and the next insight is
                    // shown once it reaches zero.
                    nextInsightTimer -= Time.deltaTime;
                    if (nextInsightTimer <= 0)
                    {
                        DisplayNextInsight();                    
                    }
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    /// <summary>
    /// Display insight
    /// By default 1 batch (4 insight)
    /// </summary>
    public void DisplayInsight()
    {
        // Progress is refreshed first, so that thresholds crossed since the last call are queued
        // before the batch is built.
        UpdateContractsAdvance();
        DisplayNextBatch();
    }

    public bool IsInsightsActive()
    {
        try
        {
            // Null slots are ignored; any slot that is still displayed counts as active.
            for (int i = 0; i < contractorsUI.Length; i++)
            {
                if (contractorsUI[i] && contractorsUI[i].IsDisplay)
                {
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return false;
    }

    #region DisplayInsightLogic

    /// <summary>
    /// Display 4 Insights or any possible amount
    /// </summary>
    void DisplayNextBatch()
    {
        try
        {
            //Try to display 4 insights but there may be less insight active, in which case only display the DEFINED insight remaining
            currentBathCount = Mathf.Min(contractorsUI.Length, contractorInsightInfos.Count);
            if (currentBathCount == 0) //If there is 0 insight to display, do nothing
            {
                batchDisplayInProgress = false;
                return;
            }

            // The first insight is shown immediately and Update shows the rest after each delay.
            // With 4 slots and 6 queued infos, this batch shows 4, and the next batch shows the
            // remaining 2 once all 4 slots are hidden.
            batchDisplayInProgress = true;
            currentBatchIndex = 0;
            DisplayNextInsight();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    void DisplayNextInsight()
    {
        try
        {
            // Always shows the head of the queue in the slot at the current index.
            contractorsUI[currentBatchIndex].SetUpUI(contractorInsightInfos[0]);
            contractorsUI[currentBatchIndex].DisplayUI();

            contractorInsightInfos.RemoveAt(0);
            nextInsightTimer = betweenInsightDelay;
            currentBatchIndex++;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            // On failure the head is still dropped and the index still advances, so one bad entry
            // cannot stall the batch.
            if (contractorInsightInfos.Count > 0) contractorInsightInfos.RemoveAt(0);
            nextInsightTimer = betweenInsightDelay;
            currentBatchIndex++;
        }
    }
    #endregion

    #region Insight Logic
    public void OnContractStateChange(Contract contract, Contract.EContractState oldState, Contract.EContractState newState)
    {
        try
        {
            // An unlocked contract reuses any queued insight it already has and marks it DONE, so
            // an earlier NEW or INPROGRESS entry becomes a single completion notice.
            if (contract.IsUnlocked)
            {
                ContractorInsightInfo insightInfo = TryGetInsightInfo(contract);
                if (insightInfo == null)
                {
                    insightInfo = CreateInsightInfoFromContract(contract);
                    contractorInsightInfos.Add(insightInfo);
                }

                insightInfo.state = EInsightState.DONE;
            }
            else if (contract.ContractState == Contract.EContractState.TEASED)
            {
                // A teased contract always gets a fresh NEW entry, without a check for an existing
                // one. Other states queue nothing.
                var insightInfo = CreateInsightInfoFromContract(contract);
                insightInfo.state = EInsightState.NEW;
                contractorInsightInfos.Add(insightInfo);
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    ContractorInsightInfo CreateInsightInfoFromContract(Contract contract)
    {
        // The state is left at its default, NEW; callers set it as needed.
        return new ContractorInsightInfo()
        {
            contractGUID = contract.Data.GetGuid(), // Do not remove the GetGuid here
            contractData = contract.Data
        };
    }

    ContractorInsightInfo TryGetInsightInfo(Contract contract)
    {
        // Linear search by contract GUID; the first match is returned.
        for (int i = 0; i < contractorInsightInfos.Count; i++)
        {
            if (contractorInsightInfos[i].contractGUID == contract.Data.GetGuid())
            {
                return contractorInsightInfos[i];
            }
        }
        return null;
    }

    public void ClearCurrentInsights()
    {
        try
        {
            // A missing slot array is replaced by an empty one so that this loop and later length
            // checks have something to iterate.
            if (contractorsUI == null)
            {
                contractorsUI = new ContractorInsightElement[0];
            }
            for (int i = 0; i < contractorsUI.Length; i++)
            {
                //Prevent null ref
                contractorsUI[i]?.HideUI(true);

            }
            // Both the pending insights and the progress records are dropped. The next refresh
            // then records only fresh values, so no threshold can be detected until a second
            // refresh.
            contractorInsightInfos?.Clear();
            contractAdvancesInfos?.Clear();
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogException(e);
        }
    }

    void UpdateContractsAdvance(bool forceCreate = false)
    {
        // With forceCreate, a new record is appended for every contract even if one exists;
        // otherwise the existing record is reused and a missing one is created.
        var contractorsManager = SingletonNoEdit<ContractorManager>.singleton;
        foreach (Contract contract in contractorsManager.Contracts)
        {
            // Get or create new info to update
            ContractAdvanceInfo info = null;
            if (forceCreate || !TryGetAdvanceInfo(contract.Data.GetGuid(), out info))
            {
                info = new ContractAdvanceInfo();
                info.GUID = contract.Data.GetGuid();
                if (contractAdvancesInfos == null)
                {
                    contractAdvancesInfos = new List<ContractAdvanceInfo>();
                }
                contractAdvancesInfos?.Add(info);
            }

            try
            {
                //Update info
                if (contract.ContractState == Contract.EContractState.UNLOCKED && contract.CurrentQuest != null)
                {
                    // The threshold check must run before the new value is stored, because it
                    // compares the current quest value with the value recorded last time. For
                    // example, 3 out of a limit of 10 is then stored as ratio 0.3 and value 3.
                    CheckIfThresholdWasPassed(contract, info);
                    info.SetRatioAndValue(contract.CurrentQuest.CurrentQuestValue / (float)contract.CurrentQuest.Data.LimitNumber, contract.CurrentQuest.CurrentQuestValue);
                }
                else
                {
                    // Contracts that are not unlocked, or that have no current quest, are reset to
                    // -1, so once unlocked their first refresh has no previous value to compare
                    // against.
                    info.SetRatioAndValue(-1, -1);
                }
            }
            catch (Exception e)
            {
                MagicDebug.DebugLogException(e, this);
                info.SetRatioAndValue(-1, -1);
            }

        }
    }

    void CheckIfThresholdWasPassed(Contract contract, ContractAdvanceInfo advance)
    {
        // Needs a previous value and at least two discounts. Starting at index Count - 2 means the
        // last discount in the list is never tested; the loop walks toward index 0 and stops at
        // the first threshold the progress has just crossed. With thresholds 2, 5 and 8 for a
        // limit of 10, a last value of 4 and a current value of 6, index 1 (threshold 5) is
        // crossed, so an INPROGRESS insight with ratio 0.6 is queued.
        if (advance.lastValue != -1 && contract.Data.ContractReward.Discounts.Count > 1)
        {
            //-2 because we want to always ignore the first threshold, if any, this allow something in contract and one contractor arrest. Little bonus for this hard mechanic 
            for (int i = contract.Data.ContractReward.Discounts.Count - 2; i >= 0; i--)
            {
                int discountThreshold = contract.Data.ContractReward.Discounts[i].GetThreshold(contract.CurrentQuest.Data.LimitNumber);
                if (contract.CurrentQuest.CurrentQuestValue >= discountThreshold && advance.lastValue < discountThreshold)
                {
                    var insightInfo = TryGetInsightInfo(contract);
                    if (insightInfo == null)
                    {
                        insightInfo = CreateInsightInfoFromContract(contract);
                        contractorInsightInfos.Add(insightInfo);
                    }
                    else
                    {
                        //Prevent 2 insight for the same contract, for example if the progression bar is newly display, we want to prevent the 2nd insight (new contract)
                        if (insightInfo.state != EInsightState.INPROGRESS) break;
                    }

                    insightInfo.state = EInsightState.INPROGRESS;
                    insightInfo.progressionRatio = contract.CurrentQuest.CurrentQuestValue / (float)contract.CurrentQuest.Data.LimitNumber;

                    break;
                }
            }
        }
    }

    bool TryGetAdvanceInfo(string GUID, out ContractAdvanceInfo advance)
    {
        // A null list means no records exist yet, and it is reported like a missing GUID.
        if (contractAdvancesInfos == null)
        {
            advance = null;
            return false;
        }
        for (int i = 0; i < contractAdvancesInfos.Count; i++)
        {
            if (GUID == contractAdvancesInfos[i].GUID)
            {
                advance = contractAdvancesInfos[i];
                return true;
            }
        }
        advance = null;
        return false;
    }


    #endregion


    #region SavingData
    public void ApplySavedData()
    {
        contractAdvancesInfos?.Clear();

        // Saved progress, when present, replaces the current records. Without a save, records are
        // rebuilt from the current contracts, so their present values become the baseline for
        // later threshold checks.
        var advancesSaved = PersistentGameData.instance.GetContractorInsightAdvanceSave();
        if (advancesSaved == null)
        {
            contractAdvancesInfos = new List<ContractAdvanceInfo>();
            //Nothing saved, create new save based on the current contracts
            UpdateContractsAdvance(true);
        }
        else if (advancesSaved != null)
        {
            MagicLinq.CopyToCustomEnumerable(advancesSaved, ref contractAdvancesInfos);
        }

        // Pending insights are likewise replaced by the saved queue, or emptied when none was
        // saved.
        contractorInsightInfos?.Clear();
        var insigthInfosSaved = PersistentGameData.instance.GetContractorInsightInfoSave();
        if (insigthInfosSaved == null)
        {
            contractorInsightInfos = new List<ContractorInsightInfo>();
        }
        else if (insigthInfosSaved != null)
        {
            MagicLinq.CopyToCustomEnumerable(insigthInfosSaved, ref contractorInsightInfos);
        }

    }
    #endregion

    #region DebugStuff
    void DebugForceDisplayInsight()
    {
        // Shows a batch without refreshing progress, so only insights already queued appear.
        DisplayNextBatch();
    }

    void DebugAddTestInsight(EInsightState type, ContractData contract, float ratio)
    {
        // The info gets no GUID, so TryGetInsightInfo never matches it, and later events for the
        // same contract add separate entries.
        var info = new ContractorInsightInfo();
        info.state = type;
        info.contractData = contract;
        info.progressionRatio = ratio;

        contractorInsightInfos.Add(info);
    }

    #endregion
}
