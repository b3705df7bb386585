using System;
using UnityEngine;

/// <summary>
/// Runs a controller's death, once per life: OnDeath is raised, then ReactToDeath does the
/// controller's own part.
/// </summary>
public class DeathManager : MagicBehavior
{
    public Action<DeathManager> OnDeath;

    public bool IsDead { get; private set; }

    /// <summary>
    /// Called by the health manager when the life reaches zero.
    /// </summary>
    public void Die()
    {
        if (IsDead)
            return;
        IsDead = true;
        OnDeath?.Invoke(this);
        ReactToDeath();
    }

    public virtual void ReactToDeath()
    {
    }

    /// <summary>
    /// Makes the controller able to die again, as when it is taken from its pool.
    /// </summary>
    public virtual void OnInstantiate()
    {
        IsDead = false;
    }

    public virtual void OnRelease()
    {
    }
}
