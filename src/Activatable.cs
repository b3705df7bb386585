/*
 * Holds an on/off state; each Activate call runs the OnActivated or OnDeactivated hook for
 * subclasses to override.
 */
using UnityEngine;

public class Activatable : MagicBehavior {
    bool activated;

    /// <summary>
    /// Hooks run even when the state is unchanged.
    /// </summary>
    public void Activate(bool activate) {
        activated = activate;

        if (activated) {
            OnActivated();
        }
        else {
            OnDeactivated();
        }
    }

    public bool IsActivated() {
        return activated;
    }

    public virtual void OnActivated() { }
    public virtual void OnDeactivated() { }

    /// <summary>
    /// To override only in the implemented class
    /// </summary>
    protected override void LinkAllDependencies() {
        
    }
}
