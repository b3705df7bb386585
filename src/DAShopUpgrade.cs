/*
 * Trigger that sells shop upgrades, using a shop level kept in the DeathAp player data as an index
 * into shop.shopData.upgradeShopSteps. Coming near fills and shows the UI with the next step's
 * price, or with the max-level text, and leaving hides it. Activate spends every price entry of
 * the current step, raises the level and refreshes the UI and the currency display. It then
 * notifies the shop and runs the activation animation and actions.
 */
using Magic;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using System.Collections;

public class DAShopUpgrade : DABasicShopItemTrigger, IPooled
{
    #region Fields & Properties

    public DAInGameShop shop;

    public InGameBuyableItemUI uiInfo;


    private int CurrentShopLevel
    {
        get => DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel;
        set => DeathApPlayerData.Instance.GetDeathApPlayerData().shopLevel = value;
    }

    /// <summary>
    /// With 3 steps, levels 0 to 2 each index a step and level 3 is the maximum, so the level must
    /// never pass the step count.
    /// </summary>
    private bool IsShopMaxLevel => CurrentShopLevel == shop.shopData.upgradeShopSteps.Count;

    #endregion


    #region Methods Protected

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (shop == null)
        {
            // Falls back to a DAInGameShop found under the controller when none is assigned.
            shop = controller.GetComponentInChildren<DAInGameShop>();
        }
    }

    #endregion


    #region Methods Public

    public IEnumerator OnPrePool()
    {
        yield return MagicSlicer.ReturnInstant;
    }

    public void OnInstantiate()
    {
    }

    public void OnRelease()
    {
    }

    #endregion


    #region Methods Private

    protected override void Near(UserControllableSimple obj)
    {
        base.Near(obj);

        UpdateUI(0);

        if(uiInfo)
        {
            uiInfo.DisplayUI(false);
        }
    }

    protected override void Leave(UserControllableSimple obj)
    {
        base.Leave(obj);
        if (uiInfo)
        {
            uiInfo.HideUI(false);
        }
    }

    protected override void Activate(UserControllableSimple obj)
    {
        // IsShopMaxLevel is checked first, so TryToBuy and the step lookup are never reached at
        // the maximum level.
        if (IsShopMaxLevel || !uiInfo.TryToBuy(obj) || shop.UpgradeInProgress)
        {
            OnItemTook?.Invoke(false, false);
            return;
        }

        var steps = shop.shopData.upgradeShopSteps[CurrentShopLevel];

        var priceVal = steps.upgradePrice;
        for (int x = 0; x < priceVal.Count; x++)
        {
            // Each currency of the step is spent at its value for the first player's controller.
            PlayerData.instance.SpendCollectible(obj.PlayerIdInputs, priceVal[x].currencyType, priceVal[x].costHandle.GetValue(PlayerSpawner.GetFirstPlayer().controller));
        }

        // Raising the level before UpdateUI makes the UI show the following step, or the max-level
        // text.
        CurrentShopLevel++;

        LastUser = obj;
        if (this.uiInfo)
        {
            UpdateUI(obj.PlayerIdInputs);
        }

        var player = PlayerSpawner.GetFirstPlayer();
        if (player.controller.TryGetSpecificBehavior(out PlayerUIBehavior playerUI))
        {
            playerUI.CurrencyUI.UpdateCurrencyValue();
        }

        shop.OnShopUpgrade(this);
        OnItemTook?.Invoke(true, false);

        if (animator)
        {
            animator.SetTrigger(data.onActivateAnimTrigger);
        }
        for (int x = 0; x < data.actionOnActivate.Count; x++)
        {
            data.actionOnActivate[x].Action(this, obj);

        }

    }

    /// <summary>
    /// Builds the UI for the current level: the next step's price list with the buy section shown,
    /// or no prices, a hidden buy section and the max-level key.
    /// </summary>
    private void UpdateUI(int playerIndex)
    {
        if (uiInfo != null)
        {
            var data = DeathApPlayerData.Instance.GetDeathApPlayerData();

            var shopStep = IsShopMaxLevel ? null : shop.shopData.upgradeShopSteps[data.shopLevel];
            uiInfo.ShouldDisplayBuySection = !IsShopMaxLevel;
            uiInfo.InitUI(this, null, string.Empty, IsShopMaxLevel ? shop.shopData.maxLevelShopLocKey : shop.shopData.upgradeShopLocKey,
                priceList: shopStep == null ? null : shopStep.upgradePrice);
        }
    }


    #endregion
}
