using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using UnityEngine;

/// <summary>  
/// Creator of the event when a player unlock melee combo  
/// Can be called manually by a UnlockComboTrigger object or a gameRunEvent   
/// </summary>  
public class EquipWeaponGameRunEventCreator : GameRunEventCreator
{
    public override GameRunEvent CreateGameRunEvent(int eventValue, MonoBehaviour actionCaller, MonoBehaviour giver)
    {
        PlayerMeleeFightComponent.WeaponInfo lastWeapon = null;
        PlayerMeleeFightComponent.WeaponInfo newWeapon = null;

        // Can be called manually by an UnlockComboTrigger object or by event
        if (actionCaller is UnlockComboTrigger unlockCombo)
        {
            // With no weapon info on the trigger, only a flag is filled in, so the event carries a
            // bare WeaponInfo with default level and fields.
            if (unlockCombo.WeaponToUnlockInfo == null)
            {
                newWeapon = new PlayerMeleeFightComponent.WeaponInfo();
                newWeapon.weaponFlag = unlockCombo.GetCurrentFlag();
            }
            else
            {
                newWeapon = unlockCombo.WeaponToUnlockInfo;
            }
            lastWeapon = unlockCombo.PreviousWeapon;
        }
        // Can be called by WeaponCollectibleBehavior object which calls GiveWeapon events
        else if (actionCaller is WeaponCollectibleBehavior collectibleWeapon)
        {
            newWeapon = collectibleWeapon.WeaponToGiveInfo;
            lastWeapon = collectibleWeapon.PreviousWeapon;
        }
        // Can be called by the swap weapon menu
        else if (actionCaller is SwapWeaponMenuUI swapWeaponUI)
        {
            newWeapon = swapWeaponUI.CurrentNewWeaponInfo;
            lastWeapon = swapWeaponUI.PreviousWeapon;
        }
        // Can be called by the shop
        else if (actionCaller is DAShopItemTrigger shopItem)
        {
            // A shop item with no weapon, or one whose weapon was trashed, yields no event at all.
            if (shopItem.WeaponBuyableItem == null || shopItem.TrashedWeapon)
            {
                return null;
            }
            newWeapon = shopItem.NewWeapon;
            // Buying from the shop is recorded with no previous weapon.
            lastWeapon = null;
        }
        else
        {
            // An unknown caller still falls through and produces an event with both weapons null.
            MagicDebug.DebugLogError($"{GetType()} called from wrong component (need UnlockComboTrigger or WeaponCollectibleBehavior)", actionCaller);
        }

        PlayerMeleeFightComponent player = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior<PlayerMeleeFightComponent>(out player);

        // The missing player is only logged; the event is still returned.
        if (player == null) { 
            MagicDebug.DebugLogError($"No player fight component, can't create EquipWeapon event",actionCaller);
        }
        return new EquipWeaponGameRunEvent(eventValue,newWeapon,lastWeapon);
    }
}
