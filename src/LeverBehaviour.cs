/*
 * Lever that, when its trigger's input is pressed, runs its activation actions with itself as the
 * caller and then stops its visual effect. The subscription is added on enable and removed on
 * disable, so every press while enabled activates it again.
 */
using System;
using Magic.Gameplay.GameRunEvents;
using UnityEngine;
using UnityEngine.VFX;

public class LeverBehaviour : MagicBehavior
{
    // ------------------------------------------
    
    public InputListenerTrigger input;

    public VisualEffect effect;
    
    public GameAction[] toDoOnActivate;
    
    
    // ------------------------------------------

    private void OnEnable()
    {
        // The handler is attached to the input listener held by the trigger component.
        input.inputListerner.toRunOnPress += Activate;
    }

    private void OnDisable()
    {
        input.inputListerner.toRunOnPress -= Activate;
    }
    

    public void Activate(UserControllableSimple ctrl)
    {
        foreach (var _T in toDoOnActivate)
        {
            _T.Action(this);
        }

        // The effect is optional, so it is stopped only if one is linked.
        if(effect != null)
            effect.Stop();
    }


    protected override void LinkAllDependencies()
    {
        if(input == null)
            input = controller.GetComponentInChildren<InputListenerTrigger>();

        if (effect == null)
        {
            effect = controller.GetComponentInChildren<VisualEffect>();
        }
    }
}
