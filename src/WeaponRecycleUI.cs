/*
 * A weapon slot in the recycle menu that shows the weapon's recycle price and currency and passes
 * selection and clicks to its RecycleMenu. ClassicDisplay fills the slot for a weapon and turns
 * its button on. EmptyDisplay turns the button off and, by behaviorOnEmpty, hides the slot through
 * the base class, shows a tinted trash placeholder or leaves it blank. Most handlers read
 * RecycleMenu, so it must be assigned before the slot is used.
 */
using I2.Loc;
using Magic.Helpers;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class WeaponRecycleUI : WeaponSmallUI
{
    public TextMeshProUGUI priceText;
    public Image priceCurrencyImage;

    [System.Serializable]
    public enum EBehaviorOnEmpty { HIDE, TRASH, EMPTY }
    public EBehaviorOnEmpty behaviorOnEmpty;

    public Button button;

    public GameObject priceParent;
    public GameObject inputParent;

    public RecycleMenuUI RecycleMenu { get; set; }
    public Sprite trashSprite;
    [I2Term]
    public string trashSlotAvaibleTerm;

    public PlayerMeleeFightComponent.WeaponInfo WeaponInfo { get; set; }

    public Color trashColor = Color.grey;

    public void LaunchRecycledAnim()
    {
        LaunchAnim("Recycled");
    }

    public void OnSelect()
    {
        // Selection takes effect only on a filled slot with an enabled button while the menu
        // accepts input.
        if (WeaponInfo != null && RecycleMenu.InputEnabled && button.enabled)
        {
            animator.SetBool("Selected", true);

            RecycleMenu.ChangeSelectedUI(this);
            inputParent.SetActive(true);
        }
    }

    public void OnDeselect()
    {
        animator.SetBool("Selected", false);
        inputParent.SetActive(false);

        // The menu's selection is cleared only while input is enabled and a weapon is shown.
        if (RecycleMenu.InputEnabled && WeaponInfo != null)
        {
            RecycleMenu.ChangeSelectedUI(null);
        }
    }

    public void OnClick()
    {
        if (RecycleMenu.InputEnabled)
        {
            // The menu carries out the recycle; this slot passes no weapon to it.
            RecycleMenu.RecycleWeapon();
        }
    }

    protected override void ClassicDisplay(PlayerMeleeFightComponent fightComp, PlayerMeleeFightComponent.WeaponInfo weaponInfo)
    {
        base.ClassicDisplay(fightComp, weaponInfo);

        WeaponInfo = weaponInfo;

        if (weaponInfo != null && weaponInfo.weaponFlag != null)
        {
            button.enabled = true;
            button.interactable = true;
            var currentWpInfo = SingletonScriptableObject<ForgeSettings>.Instance.currentUpgradeList.GetWeaponInfo(weaponInfo.weaponFlag);
            int rarity = (int)currentWpInfo.rarity;

            (int currencyType, int price) = SingletonScriptableObject<ForgeSettings>.Instance.weaponRecyclePrices.GetCurrencyTypeAndPriceForWeapon(
                weaponInfo.weaponFlag, weaponInfo.level, rarity);
            priceParent.SetActive(true);
            priceCurrencyImage.sprite = SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites[currencyType];
            priceText.SetText(price.ToString());

            weaponImage.gameObject.SetActive(true);
            weaponName.gameObject.SetActive(true); 
            // Input hints show only when this slot is already the EventSystem's selected object,
            // so a redisplay keeps them on the focused slot.
            inputParent.SetActive(RecycleMenu.InputEnabled && EventSystem.current.currentSelectedGameObject == gameObject);
        }
    }

    protected override void EmptyDisplay()
    {
        WeaponInfo = null;
        button.enabled = false;
        button.interactable = false;
        // Colors go back to white first, so a trash tint from an earlier empty display doesn't
        // carry over to the other modes.
        weaponImage.color = Color.white;
        weaponNameText.color = Color.white;

        if (behaviorOnEmpty == EBehaviorOnEmpty.HIDE)
        {
            base.EmptyDisplay();
            return;
        }


        // Everything from here runs only for the TRASH and EMPTY modes, which keep the slot
        // visible without a price.
        priceParent.gameObject.SetActive(false);
        if (behaviorOnEmpty == EBehaviorOnEmpty.TRASH)
        {
            weaponImage.gameObject.SetActive(true);
            weaponName.gameObject.SetActive(true);
            weaponImage.sprite = trashSprite;
            weaponName.Term = trashSlotAvaibleTerm;
            weaponImage.color = trashColor;
            weaponNameText.color = trashColor;
        }
        else
        {
            weaponName.gameObject.SetActive(false);
            weaponImage.gameObject.SetActive(false);
        }
        DisplayLevels(0, !RecycleMenu.displayWeaponLevels);
        DisplayRarity(-1);
        inputParent.SetActive(false);
    }
}
