/*
 * Drives the showroom's weapon preview: a sprite of the weapon icon plus one visual effect whose
 * Type and Rarity inputs follow the displayed weapon. The preview remembers the last weapon shown.
 * It redraws the sprite when the first player spawns, because the icon comes from the player's
 * fight component.
 */
using System;
using UnityEngine;

public class WeaponVisualBehavior : MonoBehaviour
{
    [Serializable]
    public class VFXHolder
    {
        public GameObject holder;
        public UnityEngine.VFX.VisualEffect visualEffect;
    }

    public SpriteRenderer weaponImage;

    public string onTakeItemEventName = "OnTakeItem";

    public VFXHolder finalVFXHolder;

    Flag currentWeapon = null;

    #region BASE METHODS
    public void OnEnable()
    {
        // Subscribed only while enabled, so a disabled preview ignores player spawns.
        PlayerSpawner.ToDoOnFirstPlayerSpawn += OnPlayerSpawn;
    }

    public void OnDisable()
    {
        PlayerSpawner.ToDoOnFirstPlayerSpawn -= OnPlayerSpawn;

        if (finalVFXHolder != null && finalVFXHolder.holder)
            finalVFXHolder.holder.SetActive(false);
    }
    #endregion

    #region METHODS
    /// <summary>
    /// currentWeapon is set before ChooseCorrectVFX because that method looks up rarity from it.
    /// Passing locked = true there skips the sprite, which is drawn below only when a player
    /// exists.
    /// </summary>
    public void DisplayForWeapon(Flag weapon)
    {
        if(weapon == null)
        {
            return;
        }

        currentWeapon = weapon;

        ChooseCorrectVFX(weapon.GetCategory, true);

        if (finalVFXHolder != null && finalVFXHolder.holder != null)
            finalVFXHolder.holder.SetActive(true);

        if (finalVFXHolder != null && finalVFXHolder.visualEffect != null)
            finalVFXHolder.visualEffect.SendEvent("OnPlay");

        if (PlayerSpawner.GetFirstPlayer())
        {
            SetUpWeaponImage();
        }
    }

    /// <summary>
    /// Shows the effect with the Type and Rarity values left from the last weapon displayed, and
    /// hides the sprite.
    /// </summary>
    public void DisplayLockedWeapon(string category)
    {
        if (finalVFXHolder != null && finalVFXHolder.holder != null)
            finalVFXHolder.holder.SetActive(true);

        if (finalVFXHolder != null && finalVFXHolder.visualEffect != null)
            finalVFXHolder.visualEffect.SendEvent("OnPlay");

        weaponImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// SpecialAttack sends Type 2, ManaAttack sends 1 and any other category sends 3. Rarity is
    /// sent as the enum value plus one, so the first rarity value sends 1.
    /// </summary>
    public void ChooseCorrectVFX(string category, bool locked)
    {
        if (finalVFXHolder != null && finalVFXHolder.visualEffect != null)
        {
            switch (category)
            {
                case "SpecialAttack":
                    finalVFXHolder.visualEffect.SetInt("Type", 2);
                    break;
                case "ManaAttack":
                    finalVFXHolder.visualEffect.SetInt("Type", 1);
                    break;
                default:
                    finalVFXHolder.visualEffect.SetInt("Type", 3);
                    break;
            }

            var currentWeaponInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(currentWeapon);

            finalVFXHolder.visualEffect.SetInt("Rarity", (int)currentWeaponInfo.rarity+1);
        }

        if (!locked)
        {
            SetUpWeaponImage();
        }
    }

    public void Reset()
    {
        if (finalVFXHolder != null && finalVFXHolder.holder != null)
            finalVFXHolder.holder.SetActive(false);

        weaponImage.gameObject.SetActive(false);
    }

    #endregion

    #region CALLBACKS

    void OnPlayerSpawn(UserControllableSimple obj)
    {
        SetUpWeaponImage();
    }

    /// <summary>
    /// The icon is read from the player's own attack set group for the weapon. When the player
    /// lacks a PlayerMeleeFightComponent, the sprite stays as it was.
    /// </summary>
    void SetUpWeaponImage()
    {
        if(currentWeapon == null)
        {
            return;
        }

        PlayerMeleeFightComponent playerController = null;
        if(PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior(ref playerController))
        {
            weaponImage.gameObject.SetActive(true);
            weaponImage.sprite = playerController.GetAttackSetGroup(currentWeapon).inGameDescription.inGameIcon;
        }
    }

    /// <summary>
    /// The showroom calls this with (false, true): the sprite stays visible, the take-item event is
    /// sent and the effect is restarted with Play.
    /// </summary>
    internal void OnTakeItem(bool disableWeaponImage = true, bool keepPlayingVFX = false)
    {
        if (disableWeaponImage)
        {
            weaponImage.gameObject.SetActive(false);
        }

        if (finalVFXHolder != null && finalVFXHolder.visualEffect != null)
        {
            finalVFXHolder.visualEffect.SendEvent(onTakeItemEventName);

            if (keepPlayingVFX)
            {
                finalVFXHolder.visualEffect.Play();
            }
        }
    }
    #endregion
}
