/*
 * Displays one candidate weapon in the scythe choice, using the animator for the select,
 * detail-switch and choose states. Each frame it glides toward its target transform. Unscaled time
 * keeps that movement going when the time scale is 0.
 */
using I2.Loc;
using UnityEngine;
using Magic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
///     Manage a weapon displayed in a scythe selection UI <see cref="ScytheSelectionModuleUI"/>
/// </summary>
public class ScytheSelWeaponDetailUI : WeaponDetailUI
{
    public Animator animator;
    public Localize additionalAtkDescriptionName;
    public Transform target;
    public Button button;

    public float closeDistance = 0.01f;
    public float moveSpeed = 10f;

    public Flag AssociatedFlag { get; private set; }
    public bool IsSelected { get; private set; }
    public bool InMove { get; set; }

    public override void DisplayWeapon(PlayerMeleeFightComponent fight, Flag weaponFlag, WeaponUpgradesList.WeaponInfo upgradesInfo, int weaponLevel, bool isInForge, bool showNextLevel, bool isEquiped, WeaponUpgradesList.UpgradeInfo additionalUpgrade = null)
    {
        base.DisplayWeapon(fight, weaponFlag, upgradesInfo, weaponLevel, isInForge, showNextLevel, isEquiped, additionalUpgrade);

        // The name and extra description come from the attack set group's in-game description and
        // replace whatever the base display set.
        FlagInGameDescription inGameDescription = fight.GetAttackSetGroup(weaponFlag).inGameDescription;
        weaponName.Term = inGameDescription.inGameName;
        additionalAtkDescriptionName.Term = inGameDescription.inGameDescription;

        // Kept so the selection module can later equip this weapon, or list it among the rejected
        // ones.
        AssociatedFlag = weaponFlag;
    }

    public void Select(bool select)
    {
        animator.SetBool("Select", select);
        IsSelected = select;

        if (IsSelected)
        {
            // Focus is moved only when this button doesn't already have it; clearing first makes
            // the set a fresh selection.
            if (EventSystem.current.currentSelectedGameObject != button.gameObject)
            {
                EventSystem.current.SetSelectedGameObject(null);
                EventSystem.current.SetSelectedGameObject(button.gameObject);
            }
        }
    }

    public void SwitchDetail()
    {
        animator.SetTrigger("Switch");
    }

    public void Choose()
    {
        animator.Play("Choose");
        InMove = true;
    }

    public void Update()
    {
        // Squared lengths avoid a square root: with closeDistance 0.01, movement stops within 0.01
        // units. At 60 fps with moveSpeed 10, each frame covers about a sixth of the remaining
        // gap.
        if (!((transform.position - target.position).sqrMagnitude <= closeDistance * closeDistance))
        {
            transform.position = Vector3.Lerp(transform.position, target.position, Time.unscaledDeltaTime * moveSpeed);
        }
    }


    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
        // The target is shown and hidden together with the entry.
        target.gameObject.SetActive(active);
    }
}
