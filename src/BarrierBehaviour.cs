/*
 * Barrier that listens for named game run events and, when one passes its filter, runs its
 * deactivation actions, hides a target object and stops its visual effect. It subscribes on enable
 * and unsubscribes on disable, so only enabled barriers react.
 */
using System.Collections.Generic;
using Magic.Gameplay.GameRunEvents;
using UnityEngine;
using UnityEngine.VFX;

public class BarrierBehaviour : MagicBehavior
{
    // ------------------------------------------

    [GameRunEvent]
    public List<string> eventToListen;
    public GameRunEventFilterData filter;

    public GameAction[] toDoOnDeactivate;

    public Collider2D col;
    public GameObject toDeactivate;

    public VisualEffect effect;
    

    // ------------------------------------------

    private void OnEnable() {
        GameRunManager.singleton.RegisterOnGameRunEvents(eventToListen, ReceiveEvent);
    }

    private void OnDisable() {
        // The false argument removes the same handler that OnEnable added.
        GameRunManager.singleton.RegisterOnGameRunEvents(eventToListen, ReceiveEvent, false);
    }

    public void ReceiveEvent(GameRunEvent evt)
    {
        if (filter.IsEventValid(evt))
        {
            RemoveBarrier();
        }
    }

    public void RemoveBarrier()
    {
        foreach (var _T in toDoOnDeactivate)
        {
            _T.Action(this);
        }

        // Assumed assigned in the scene, because LinkAllDependencies fills only the collider and
        // the effect.
        toDeactivate.SetActive(false);

        // The effect is optional, so it is checked before stopping.
        if (effect != null)
        {
            effect.Stop();
        }
    }
    
    protected override void LinkAllDependencies()
    {
        if (col == null)
        {
            col = controller.GetComponentInChildren<Collider2D>();
        }

        if (effect == null)
        {
            effect = controller.GetComponentInChildren<VisualEffect>();
        }
    }
}
