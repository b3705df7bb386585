/*
 * Shows a price and plays purchase feedback for a fountain panel through one Animator, with
 * display and hide added on top of the base UIModule behavior.
 */
using Magic.UI;
using TMPro;

using UnityEngine;
using UnityEngine.UI;

public class AnimaFountainInfoUI : UIModule
{
    public TextMeshProUGUI price;
    public Animator anim;

    public override void DisplayUI(bool instant = true)
    {
        base.DisplayUI(instant);

        // Triggers left from an earlier show are cleared so that a pending Hide or purchase
        // reaction cannot fire right after Display starts.
        anim.ResetTrigger("Hide");
        anim.ResetTrigger("CannotBuy");
        anim.ResetTrigger("Buy");
        anim.Play("Display");
    }

    public override void HideUI(bool instant = true)
    {
        base.HideUI(instant);

        anim.SetTrigger("Hide");
    }

    public void UpdatePrice(int newPrice, Color color)
    {
        price.SetText(newPrice.ToString());
        price.color = color;
    }

    public void CannotBuy()
    {
        anim.SetTrigger("CannotBuy");
    }

    public void Buy()
    {
        anim.SetTrigger("Buy");
    }
}
