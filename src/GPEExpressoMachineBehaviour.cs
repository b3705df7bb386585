/*
 * Runs a press-to-use machine driven by an InputListener: pressing fires the take trigger and runs
 * two action lists from data, while the player coming near or leaving shows or hides an info
 * panel. The subscriptions made in OnEnable are removed in OnDisable. LinkAllDependencies fills
 * any reference left unset from the root's children.
 */
using Magic;
using Magic.UI;
using UnityEngine;

public class GPEExpressoMachineBehaviour : MagicBehavior
{
    //Required Components
    public InputListener inputListener;
    public Animator anim;
    public UIModule infoModule;

    public GPEExpressoMachineData data;

    void OnEnable()
    {
        inputListener.toRunOnPress += ToRunOnPress;
        inputListener.toRunOnPlayerNear += Near;
        inputListener.toRunOnPlayerLeave += Far;
    }
    public void OnDisable()
    {
        inputListener.toRunOnPress -= ToRunOnPress;
        inputListener.toRunOnPlayerNear -= Near;
        inputListener.toRunOnPlayerLeave -= Far;
    }

    /// <summary>
    /// Fires the animator trigger named by data.animTake. It then runs the take actions with this
    /// machine as context and the player actions with the pressing user.
    /// </summary>
    public void ToRunOnPress( UserControllableSimple user)
    {
        anim.SetTrigger(data.animTake);
        data.toDoOnTake.Execute(this);
        data.toDoOnTakeOnPlayer.Execute(user);
    }

    public void Near( UserControllableSimple user)
    {
        if (!infoModule.IsDisplay)
            infoModule.DisplayUI();
    }

    public void Far( UserControllableSimple user)
    {
        if (infoModule.IsDisplay)
            infoModule.HideUI();
    }

    protected override void LinkAllDependencies()
    {
        if (inputListener == null)
        {
            inputListener = controller.transform.root.GetComponentInChildren<InputListener>();
        }

        if (anim == null)
        {
            anim = controller.transform.root.GetComponentInChildren<Animator>();
        }

        if (infoModule == null)
        {
            infoModule = controller.transform.root.GetComponentInChildren<UIModule>();
        }
    }
}
