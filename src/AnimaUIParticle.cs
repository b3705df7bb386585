/*
 * Switches a particle between three child visuals: a disabled look when it is empty, otherwise the
 * normal or the rare visual with its scale reset to one. Hide deactivates the whole object.
 */
using UnityEngine;

public class AnimaUIParticle : MonoBehaviour
{
    public GameObject animaVisual;
    public GameObject rareAnimaVisual;
    public GameObject disableVisual;

    public void Display(bool empty, bool isRare)
    {
        // The object is activated before its children are set, so Display also works on a particle
        // that is currently hidden.
        gameObject.SetActive(true);

        if (empty)
        {
            SetDisableVisual();
        }
        else
        {
            SetVisual(isRare);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    internal void SetVisual(bool isRare)
    {
        disableVisual.SetActive(false);
        animaVisual.SetActive(!isRare);
        animaVisual.transform.localScale = Vector3.one;
        rareAnimaVisual.SetActive(isRare);
        rareAnimaVisual.transform.localScale = Vector3.one;
    }

    internal void SetDisableVisual()
    {
        disableVisual.SetActive(true);
        animaVisual.SetActive(false);
        rareAnimaVisual.SetActive(false);
    }
}
