/*
 * A pickable weapon lying in the world. SetWeaponToGiveInfo loads the weapon's pooled assets,
 * updates its sprite, and registers it with the first player's DAWeaponAccessibilityBehaviour as
 * dropped but not taken. On pick-up the weapon is either equipped directly or, when both
 * additional slots are full and it is not a normal attack, offered through the swap menu, which
 * reports back via OnSwapWeapon. WeaponTook then either releases the object or turns it into the
 * weapon the player gave up and ejects it again.
 */
using Magic.Animations;
using Magic.Gameplay;
using Magic.Helpers;
using Magic.Packages.DialogueSystem.Talks;
using Magic.Packages.DialogueSystem.Talks.Visual;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using System;
using UnityEngine;

public class WeaponCollectibleBehavior : PickableObjectBehavior
{
    public WeaponCollectibleData data;
    public WeaponVisualBehavior weaponVisual;
    public WeaponComparisonUI weaponComparisonUI;

    private PlayerMeleeFightComponent fight;
    private SwapWeaponMenuUI swapWeaponMenu;

    /// <summary>
    /// Set only when the object is released after a take. OnDisable uses it to unregister weapons
    /// left untaken, and OnEnable clears it so the object can be reused.
    /// </summary>
    private bool wasTook = false;

    #region Privates accesors
    public PlayerMeleeFightComponent.WeaponInfo WeaponToGiveInfo { get; private set; }
    public PlayerMeleeFightComponent.WeaponInfo PreviousWeapon { get; private set; }
    #endregion

    #region Overrides

    protected override UIModule UIModule => weaponComparisonUI;

    /// <inheritdoc/>
    public override PickableObjectData Data => data;

    /// <inheritdoc/>
    protected override bool ReleaseOnPickUp => false;
    #endregion Overrides

    protected override void OnEnable()
    {
        base.OnEnable();
        wasTook = false;
        TryLoadWeaponData();
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (!wasTook)
        {
            DAWeaponAccessibilityBehaviour daWeaponAccessibilityBehaviour = null;
            PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<DAWeaponAccessibilityBehaviour>(ref daWeaponAccessibilityBehaviour);
            daWeaponAccessibilityBehaviour?.RemoveWeaponDropButNotTooked(WeaponToGiveInfo.weaponFlag);
        }
    }

    private void TryLoadWeaponData()
    {
        // Asset loading failures are logged and swallowed, so enabling or reassigning the pickup
        // carries on.
        try
        {
            if (WeaponToGiveInfo != null)
            {

                var assets = SingletonSerializedScriptableObject<FlagToPooledList>.Instance.GetData(WeaponToGiveInfo.weaponFlag);
                if (assets != null && assets.Count > 0)
                {
                    SingletonNoEdit<ResourceLoader>.singleton.LoadMany(assets);
                }
            }
        }
        catch (Exception e)
        {
            MagicDebug.DebugLogError("Cannot load WeaponCollectibleBehavior : " + e.Message, null);
        }
    }

    /// <summary>
    /// Passing null skips the tracker registration, and the sprite keeps its current look because
    /// RefreshWeaponSprite also skips null.
    /// </summary>
    public void SetWeaponToGiveInfo(PlayerMeleeFightComponent.WeaponInfo weapon)
    {
        WeaponToGiveInfo = weapon;
        TryLoadWeaponData();
        RefreshWeaponSprite();
        if (weapon != null)
        {
            DAWeaponAccessibilityBehaviour daWeaponAccessibilityBehaviour = null;
            PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<DAWeaponAccessibilityBehaviour>(ref daWeaponAccessibilityBehaviour);
            daWeaponAccessibilityBehaviour?.AddWeaponDropButNotTooked(WeaponToGiveInfo.weaponFlag);
        }
    }

    public void EjectOnTake()
    {
        EjectPickableObject(data.ejectionOnTakeData);
    }

    /// <summary>
    /// Finishes a pick-up, called either from the direct path in PickUpObject or from the swap
    /// menu's OnSwapWeapon event.
    /// </summary>
    private void WeaponTook(bool isWeaponTaken, bool isWeaponTrashed, PlayerMeleeFightComponent.WeaponInfo previousWeapon)
    {
        if (isWeaponTaken)
        {
            fight.controller.AddFlag(WeaponToGiveInfo.weaponFlag);
        }

        PreviousWeapon = previousWeapon;
        PlayerMeleeFightComponent.WeaponInfo takenWeapon = WeaponToGiveInfo;
        DAWeaponAccessibilityBehaviour daWeaponAccessibilityBehaviour = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<DAWeaponAccessibilityBehaviour>(ref daWeaponAccessibilityBehaviour);
        // The non-short-circuit OR on bools gives the same result as ||: both a take and a trash
        // remove the drop from the tracker.
        if (isWeaponTaken | isWeaponTrashed)
        {
            weaponVisual?.OnTakeItem(true);

            daWeaponAccessibilityBehaviour?.RemoveWeaponDropButNotTooked(WeaponToGiveInfo.weaponFlag);
        }

        // Unsubscribed here so that one menu choice triggers this handler only once.
        if (swapWeaponMenu != null)
            swapWeaponMenu.OnSwapWeapon -= WeaponTook;

        // If no weapon was given back, the object is spent and released. Otherwise the pickup
        // becomes the returned weapon, which SetWeaponToGiveInfo registers with the tracker again,
        // and is ejected.
        if (previousWeapon == null || previousWeapon.weaponFlag == null)
        {
            data.toDoOnClose?.Execute(this);
            ReleaseObject();
            wasTook = true;
        }
        else
        {
            CheckIfCanDisplayUI(false);

            data.toDoOnSwitch?.Execute(this);
            SetWeaponToGiveInfo(previousWeapon);

            EjectOnTake();
        }

        // After a swap WeaponToGiveInfo is already the returned weapon, so the flag saved here is
        // the one captured before the swap, the one taken.
        if (isWeaponTaken)
        {
            DeathApPlayerData.Instance.AddEquippedWeapon(takenWeapon.weaponFlag, 0);
        }

        // Cleared so that the next pick-up looks up the fight component and the menu afresh.
        swapWeaponMenu = null;
        fight = null;
    }

    private void RefreshWeaponSprite()
    {
        if (WeaponToGiveInfo != null)
        {
            weaponVisual?.DisplayForWeapon(WeaponToGiveInfo.weaponFlag);
        }
    }
    #region UI

    /// <inheritdoc/>
    protected override void DisplayUI(bool display)
    {
        base.DisplayUI(display);
        if (display)
        {
            // A local lookup, separate from the fight field that PickUpObject sets.
            PlayerMeleeFightComponent fight = null;

            if (PlayerSpawner.AtLeastOneSpawnedPlayer())
            {
                if (PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(ref fight))
                {
                    weaponComparisonUI.DisplayWeaponComparisonFor(WeaponToGiveInfo.weaponFlag, WeaponToGiveInfo.level, WeaponToGiveInfo.spentCurrency, fight);
                }
            }
        }
    }

    #endregion UI

    /// <inheritdoc/>
    protected override void PickUpObject(UserControllableSimple user)
    {
        if (user)
        {
            if (!user.controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(ref fight))
                return;

            // The swap menu is needed only when both additional slots hold a weapon and the new
            // one is not of the normal-attack category.
            if (fight.CurrentAdditional1WeaponFlag != null
                && fight.CurrentAdditional2WeaponFlag != null
                && WeaponToGiveInfo.weaponFlag.GetCategory != fight.normalAttackCategory)
            {
                swapWeaponMenu = SingletonNoEdit<UIModuleManager>.singleton.GetModule("SwapWeaponMenu") as SwapWeaponMenuUI;

                // While the game is paused, the pick-up is ignored and no handler is subscribed.
                if (swapWeaponMenu.MyPauseMenu.IsPaused)
                    return;

                swapWeaponMenu.Setup(fight, WeaponToGiveInfo);
                swapWeaponMenu.DisplayUI(true);
                // Subscribed after Setup and DisplayUI; WeaponTook removes the handler again.
                swapWeaponMenu.OnSwapWeapon += WeaponTook;
            }
            else
            {
                bool executed = fight.ChangeWeapon(WeaponToGiveInfo.weaponFlag, WeaponToGiveInfo.level, WeaponToGiveInfo.spentCurrency, true);
                // Trace: if ChangeWeapon fails, WeaponTook gets executed false and the same weapon
                // as previous, so no flag is added and the pickup stays in the world with that
                // weapon. A normal-attack weapon also gets the same weapon as previous after a
                // successful change. Otherwise previous is null and the pickup is released.
                if (!executed || WeaponToGiveInfo.weaponFlag.GetCategory == fight.normalAttackCategory)
                    WeaponTook(executed, false, WeaponToGiveInfo);
                else
                    WeaponTook(executed, false, null);
            }
        }
    }

    /// <inheritdoc/>
    public override void ReleaseObject()
    {
        // The base pick-up and release always use the first spawned player, whoever triggered the
        // release.
        base.PickUpObject(PlayerSpawner.GetFirstPlayer());
        base.ReleaseObject();
    }



}
