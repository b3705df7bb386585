/*
 * Shop slot trigger that routes a purchase by item kind. Weapons go through the weapon item's
 * TryBuy and finish in OnWeaponTook, curses run the base purchase and report through OnCurseTook,
 * and any other item buys and reports at once. Every path ends by raising OnItemTook with whether
 * the item was taken and whether the swap menu was involved. Activate stores LastUser first so the
 * later weapon callback can complete the base purchase for the same user.
 */
using System.Collections.Generic;
using static BuyableItem;
using UnityEngine;
using Magic;
using Magic.Helpers;
using Debug = UnityEngine.Debug;

public class DAShopItemTrigger : DABasicShopItemTrigger
{
    #region Methods public

    protected override void EnableItemVisual(bool enable)
    {
        // Only a disable with delayVisualDeactivation set and a positive delay is deferred: the
        // weapon visual plays its take effect now, and the real disable runs after
        // deactivationDelay. Enabling always happens immediately.
        if (!enable && delayVisualDeactivation && deactivationDelay > 0)
        {
            WeaponVisualBehavior visual = itemVisual.GetComponent<WeaponVisualBehavior>();
            if (visual)
            {
                visual.OnTakeItem(disableWeaponImage: true, keepPlayingVFX: false);
            }

            MagicUtility.RunAfter(() =>
            {
                EffectiveEnableItemVisual(enable);
            }, deactivationDelay);
        }
        else
        {
            EffectiveEnableItemVisual(enable);
        }
    }

    protected override void Activate(UserControllableSimple obj)
    {
        LastUser = obj;
        if (CanBuy())
        {

            // With checkPrice set, a missing UI or a failed TryToBuy aborts and reports a failed
            // take.
            if (checkPrice && (!this.uiInfo || !this.uiInfo.TryToBuy(obj)))
            {
                OnItemTook?.Invoke(false, false);
                return;
            }

            BuyItem(obj);
        }
        else
        {
            OnItemTook?.Invoke(false, false);
        }
    }

    /// <summary>
    /// Shows or hides the visual object; showing also re-enables the input listener that
    /// SetItemHasBuyed turns off.
    /// </summary>
    public void EffectiveEnableItemVisual(bool enable)
    {
        base.EnableItemVisual(enable);
        itemVisual?.gameObject.SetActive(enable);
        if (enable)
        {
            inputListerner.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Clears the bought state and shows the item and its input listener again.
    /// </summary>
    public void ResetIsBought()
    {
        isBuyed = false;
        EffectiveEnableItemVisual(true);
    }

    public void UpdateDiscount()
    {
        DAInGameShopItemUI ui = uiInfo as DAInGameShopItemUI;
        if (ui)
        {
            ui.UpdateDiscountDisplay();
        }
    }

    public override void SetItemHasBuyed()
    {
        base.SetItemHasBuyed();
        inputListerner.gameObject.SetActive(false);
    }

    #region Lifetime
    #endregion
    protected override void BuyItem(UserControllableSimple obj) 
    {
        // The callback is subscribed before TryBuy because TryBuy reports synchronously when no
        // swap menu is needed.
        if (WeaponBuyableItem != null)
        {
            WeaponBuyableItem.OnWeaponTook += OnWeaponTook;
            WeaponBuyableItem.TryBuy(obj);
        }
        else if(CurseBuyableItem != null)
        {
            CurseBuyableItem.OnCurseTook += OnCurseTook;
            base.BuyItem(obj);
        }
        else
        {
            base.BuyItem(obj);
            OnItemTook?.Invoke(true, false);
        }
    }

    /// <summary>
    /// Unsubscribes itself so each purchase attempt receives one report. A taken weapon stores the
    /// trashed state and new weapon info, runs the matching action list, then completes the base
    /// purchase for LastUser. A refused weapon reports (false, true).
    /// </summary>
    private void OnWeaponTook(bool tookWeapon, bool isWeaponTrashed, PlayerMeleeFightComponent.WeaponInfo weaponInfo, bool fromSwapMenu)
    {
        WeaponBuyableItem.OnWeaponTook -= OnWeaponTook;

        if (tookWeapon)
        {
            TrashedWeapon = isWeaponTrashed;
            NewWeapon = weaponInfo;

            if (fromSwapMenu)
            {
                onBuyWithSwapMenu?.Execute(this);
            }
            else
            {
                onBuyWithoutSwapMenu?.Execute(this);
            }

            base.BuyItem(LastUser);

            OnItemTook?.Invoke(tookWeapon, fromSwapMenu);
        }
        else
        {
            OnItemTook?.Invoke(false, true);
        }

    }

    /// <summary>
    /// Unsubscribes itself, then raises OnItemTook after Time.unscaledDeltaTime instead of
    /// immediately.
    /// </summary>
    private void OnCurseTook(bool took, bool menu)
    {
        CurseBuyableItem.OnCurseTook -= OnCurseTook;

        MagicUtility.RunAfter(() =>
        {
            OnItemTook?.Invoke(took, menu);
        }, Time.unscaledDeltaTime, true);
    }
    #endregion

    #region Fields & Properties
    /// <summary>
    /// Delay EnableItemVisual waits before hiding the visual when delayVisualDeactivation is set.
    /// </summary>
    public float deactivationDelay = 0.5f;
    public List<GameAction> onBuyWithSwapMenu = new List<GameAction>();
    public List<GameAction> onBuyWithoutSwapMenu = new List<GameAction>();

    /// <summary>
    /// Read by DAInGameShopItemUI.InitUI, which copies it to the UI and to the weapon item.
    /// </summary>
    public int WeaponLevel { get; set; }

    public bool TrashedWeapon { get; private set; }

    public PlayerMeleeFightComponent.WeaponInfo NewWeapon { get; private set; }

    public DAWeaponBuyableItem WeaponBuyableItem => AssociatedBuyableItem as DAWeaponBuyableItem;
    public DACurseBuyableItem CurseBuyableItem => AssociatedBuyableItem as DACurseBuyableItem;

    public bool delayVisualDeactivation;
    #endregion

    public SpriteRenderer itemBackground;
}
