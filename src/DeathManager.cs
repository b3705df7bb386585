using System;
using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Runs a controller's death, once per life: OnDeath is raised, the death is told to the
/// listeners of the EventManager (a player's death, or the kill of an enemy, boss or mini boss,
/// by the controller's type and tags), then ReactToDeath does the controller's own part.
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
        SendDeathEvent();
        ReactToDeath();
    }

    private void SendDeathEvent()
    {
        if (controller == null)
            return;
        if (controller.controllerType == "Player")
            EventManager.SendMessage(EventManager.Event.PlayerDied, controller);
        else if (controller.controllerTags.Contains("MiniBoss"))
            EventManager.SendMessage(EventManager.Event.MiniBossKilled, controller);
        else if (controller.controllerTags.Contains("Boss"))
            EventManager.SendMessage(EventManager.Event.BossKilled, controller);
        else if (controller.controllerType == "Enemy")
            EventManager.SendMessage(EventManager.Event.EnemyKilled, controller);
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
