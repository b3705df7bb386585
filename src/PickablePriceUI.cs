/*
 * Shows a price as a collectible icon plus an amount, and plays a shake animation when the player
 * can't afford it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PickablePriceUI : BasicPickableUI
{
    public Image priceImage;
    public TextMeshProUGUI priceValueText;
    public Animator animator;

    public void InitPrice(int collectibleType, int value)
    {
        // A value of 0 hides both the icon and the number; collectibleType indexes the sprite
        // list.
        if (value != 0)
        {
            priceImage.sprite = SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites[collectibleType];
            priceValueText.text = value.ToString();
        }

        priceImage.gameObject.SetActive(value != 0);
        priceValueText.gameObject.SetActive(value != 0);
    }

    public void PlayShakeAnim()
    {
        this.animator.SetTrigger("CantBuy");
    }
}
