/*
 * Drives a forge type-switch button's animator from a closed state and a selected state. OnEnable
 * reapplies both, so the animator matches the stored values after the object is reactivated.
 */
using UnityEngine;

public class ForgeSwitchTypeButtonUI : MonoBehaviour
{
    public bool Selected { get; private set; }
    public bool Closed { get; private set; }

    public Animator animator;

    public string selectAnimParam = "Select";
    public string closedAnimParam = "Closed";

    public string selectedAnimParam = "Selected";

    public void SetAsClosed(bool closed)
    {
        animator.Play(closed ? closedAnimParam : selectAnimParam);
        Closed = closed;
    }

    public void SetAsSelected(bool selected)
    {
        animator.SetBool(selectedAnimParam, selected);
        Selected = selected;
    }

    public void OnEnable()
    {
        SetAsClosed(Closed);
        SetAsSelected(Selected);
    }
}
