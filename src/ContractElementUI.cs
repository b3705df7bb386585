/*
 * Displays one contract card. InitUI releases the old threshold markers, stores the contract and
 * shows the folder for its state, then refreshes the "new" badge and removes the highlight. In the
 * unlocked state it shows prices and discount and fills the progress gauge, spawning one pooled
 * marker for each discount. Highlight switches the frames, highlights the highest reached
 * threshold marker and, on unhighlight, reports a new contract as seen. The marker list is shared
 * by InstantiateThresholdUI, Highlight and EmptyThresholdsList, and it is emptied on InitUI and
 * OnDisable.
 */
using I2.Loc;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ContractElementUI : MonoBehaviour
{
    #region Fields

    public Image               rewardImage;
    public Image               rewardFrameOn;
    public Image               rewardFrameOff;

    public GameObject          newFeedbackPart;
    public GameObject          lockAndTeaseFolder;
    public TextMeshProUGUI     lockRewardTitleText;


    public GameObject          unlockedFolder;
    public TextMeshProUGUI     rewardDescText;
    public RectTransform       thresholdFolder;
    public Image               rewardGauge;
    public bool                displayRewardGauge = true;

    public Image               rewardCurrencyImage;
    public Localize            titleRewardLoc;
    public TextMeshProUGUI     basePriceText;
    public TextMeshProUGUI     currentPriceText;
    public TextMeshProUGUI     currentDiscountText;

    public GameObject          buyedFolder;


    public Animator            animator;
    public string              buyTrigger                          = "Buy";
    public string              cantbuyTrigger                      = "CantBuy";

    public Sprite              lockedSprite;
    [I2Term]
    public string              lockedLocKey;
    public MagicAsset          thresholdPrefab;
    /// <summary>
    /// Markers are added in discount order, and Highlight reads them by discount index.
    /// </summary>
    protected List<ContractorContractThresholdUI> instantiatedThresholds = new List<ContractorContractThresholdUI>();

    public Contract            AssociatedContract { get; private set; }

    #endregion

    #region Public Functions

    public void LaunchBuyAnim()
    {
        animator.SetTrigger(buyTrigger);
    }

    public void LaunchCantbuyAnim()
    {
        animator.SetTrigger(cantbuyTrigger);
    }

    protected virtual void OnDisable()
    {
        EmptyThresholdsList();
    }

    public virtual void InitUI(Contract contract)
    {
        // Releases the previous markers first so that a refresh does not pile new markers on top
        // of old ones.
        EmptyThresholdsList();

        AssociatedContract = contract;

        switch (contract.ContractState)
        {
            case Contract.EContractState.LOCKED:
                DisplayLockedContract();
                break;
            case Contract.EContractState.TEASED:
                DisplayTeasedContract();
                break;
            case Contract.EContractState.UNLOCKED:
                DisplayUnlockedContract();
                break;
            case Contract.EContractState.BUYED:
                DisplayDoneContract();
                break;
            // A hidden contract leaves every folder as it was.
            case Contract.EContractState.HIDDEN:
                break;
            default:
                break;
        }

        RefreshNewState();

        // Passing false for refreshState keeps initialization from clearing the contract's "new"
        // state.
        Highlight(false, false);
    }

    public void RefreshUI()
    {
        // Rebuilds from the stored contract, so InitUI must have been called at least once.
        InitUI(AssociatedContract);
    }

    public void RefreshNewState()
    {
        newFeedbackPart.SetActive(AssociatedContract.IsNew);
    }

    public void Highlight(bool highlight, bool refreshState = true)
    {
        rewardFrameOn.gameObject.SetActive(highlight);
        rewardFrameOff.gameObject.SetActive(!highlight);

        //highlight currenthreshold
        if (AssociatedContract.ContractState == Contract.EContractState.UNLOCKED && AssociatedContract.CurrentQuest != null)
        {
            // The loop scans from the last discount downward and stops at the first threshold
            // reached. With thresholds 10, 25 and 50 and a quest value of 30, it highlights marker
            // 1.
            for (int i = AssociatedContract.Data.ContractReward.Discounts.Count - 1; i >= 0; --i)
            {
                if (AssociatedContract.CurrentQuest.CurrentQuestValue >= AssociatedContract.Data.ContractReward.Discounts[i].GetThreshold(AssociatedContract.CurrentQuest.Data.LimitNumber)
                && i < instantiatedThresholds.Count)
                {
                    instantiatedThresholds[i].Highlight(highlight);
                    break;
                }
            }
        }

        // Only an unhighlight that asks for a state refresh reports a new contract as seen, and
        // the badge is then updated.
        if (AssociatedContract.IsNew && !highlight && refreshState)
        {
            AssociatedContract.HighlightedOnUI();
            RefreshNewState();
        }
    }

    #endregion

    #region Protected Functions

    protected virtual void DisplayLockedContract()
    {
        lockAndTeaseFolder.SetActive(true);
        buyedFolder.SetActive(false);
        unlockedFolder.SetActive(false);

        rewardImage.sprite = lockedSprite;
        // The title text is optional, hence the null-conditional call.
        lockRewardTitleText?.SetText(LocalizationManager.GetTermTranslation(lockedLocKey));
        
    }

    protected virtual void DisplayTeasedContract()
    {
        lockAndTeaseFolder.SetActive(true);
        buyedFolder.SetActive(false);
        unlockedFolder.SetActive(false);

        rewardImage.sprite = lockedSprite;
        // The teased title is set only when the contract, its data and its teased quest are all
        // present.
        if (AssociatedContract != null && AssociatedContract.Data && AssociatedContract.Data.TeasedQuest)
        {
            lockRewardTitleText?.SetText(LocalizationManager.GetTermTranslation(AssociatedContract.Data.TeasedQuest.QuestLocKey));
        }
    }

    protected virtual void DisplayUnlockedContract()
    {
        lockAndTeaseFolder.SetActive(false);
        buyedFolder.SetActive(false);
        unlockedFolder.SetActive(true);


        rewardImage.sprite = AssociatedContract.Data.ContractReward.Sprite;
        titleRewardLoc.Term = AssociatedContract.Data.ContractReward.TitleTerm;

        if (AssociatedContract.CurrentQuest != null)
        {
            rewardDescText.SetText(AssociatedContract.CurrentQuest.GetCurrentDescription());
        }

        var discountedPrice = AssociatedContract.GetCurrentDiscountPrice();
        // When there is no discount, the discount label and the base price are hidden and only the
        // current price is shown.
        if(discountedPrice == AssociatedContract.Data.ContractReward.BaseRewardPrice)
        {
            currentDiscountText?.gameObject.SetActive(false);
            basePriceText?.gameObject.SetActive(false);
        }
        else
        {
            currentDiscountText?.gameObject.SetActive(true);
            basePriceText?.gameObject.SetActive(true);
            var discountValue = AssociatedContract.GetDiscountPercentage();
            // The cast truncates the value, so 12.7 is shown as "-12%".
            currentDiscountText?.SetText(string.Format("-{0}%", (int)discountValue));
            basePriceText?.SetText(AssociatedContract.Data.ContractReward.BaseRewardPrice.ToString());
        }
        currentPriceText?.SetText(discountedPrice.ToString());

        rewardCurrencyImage.sprite = CollectibleSpritesList.Instance.collectiblesSprites[AssociatedContract.Data.ContractReward.CurrencyType];

        if (displayRewardGauge && AssociatedContract.CurrentQuest != null)
        {
            var limit = AssociatedContract.CurrentQuest.Data.LimitNumber;
            for (int i = 0; i < AssociatedContract.Data.ContractReward.Discounts.Count; ++i)
            {
                var discount = AssociatedContract.Data.ContractReward.Discounts[i];

                // A threshold is reached when the quest value is at or above it.
                var thresholdReached = AssociatedContract.CurrentQuest.CurrentQuestValue >= discount.GetThreshold(limit);
                // This is the last reached threshold if it is reached and either it is the final
                // discount or the next one is not reached. With thresholds 10, 25 and 50 and a
                // value of 30, only index 1 is last reached.
                var lastReached = thresholdReached ? 
                    i < AssociatedContract.Data.ContractReward.Discounts.Count - 1 ? AssociatedContract.CurrentQuest.CurrentQuestValue < AssociatedContract.Data.ContractReward.Discounts[i + 1].GetThreshold(limit) : true
                    : false;
                // Marker position as a fraction of the quest limit; for example, 25 out of 100
                // gives 0.25.
                var threshold = (float)discount.GetThreshold(limit) / (float)limit;
                
                // The percentage is derived from the price multiplier, so 0.8 is shown as 20.
                InstantiateThresholdUI(threshold, Mathf.RoundToInt((1f - discount.PriceMultiplicator) * 100), thresholdReached, lastReached);
            }

            // For example, a quest value of 30 with a limit of 100 fills the gauge to 0.3.
            rewardGauge.fillAmount = (float)AssociatedContract.CurrentQuest.CurrentQuestValue / (float)AssociatedContract.CurrentQuest.Data.LimitNumber;
        }
    }

    protected virtual void DisplayDoneContract()
    {
        unlockedFolder.SetActive(false);
        lockAndTeaseFolder.SetActive(false);
        buyedFolder.SetActive(true);

        rewardImage.sprite = AssociatedContract.Data.ContractReward.Sprite;
    }

    protected void InstantiateThresholdUI(float threshold, int discount, bool reached, bool lastReached)
    {
        var scrit = PoolManager.Instantiate(thresholdPrefab, thresholdFolder);
        // Pooled objects are activated and their scale is reset before reuse.
        scrit.Item1.SetActive(true);
        scrit.Item1.transform.localScale = Vector3.one;
        var ui = scrit.Item1.GetComponent<ContractorContractThresholdUI>();
        if (ui)
        {
            instantiatedThresholds.Add(ui);
            ui.InitUI(thresholdFolder, threshold, discount, reached, lastReached);
        }
    }

    protected void EmptyThresholdsList()
    {
        foreach(var threshold in instantiatedThresholds)
        {
            if (threshold != null)
            {
                // The marker is detached before it goes back to the pool, so it leaves this card's
                // layout.
                threshold.transform.SetParent(null);
                PoolManager.Release(threshold.gameObject.GetComponent<PooledObject>(), false, true);
            }
        }
        instantiatedThresholds.Clear();
    }

    #endregion
}
