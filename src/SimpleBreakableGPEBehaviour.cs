/*
 * Breakable object that, while enabled, reactivates its listed objects and listens for its
 * health's death event, then deactivates those objects when death fires. Null entries in the list
 * are skipped, and the health manager falls back to one found under the controller.
 */
using Magic;
using Magic.Events;
using UnityEngine;

public class SimpleBreakableGPEBehaviour : MagicBehavior, IOnEnable, IOnDisable
{
    public ClassicHealthManager health;
    [Space(2)]
    public GameObject[] toDisableOnDeath;

    public void OnEnableBehavior()
    {
        for (int i = 0; i < toDisableOnDeath.Length; i++)
        {
            if (toDisableOnDeath[i])
            {
                toDisableOnDeath[i].SetActive(true);
            }
        }

        health.deathManager.OnDeath += OpenBreakable;
    }


    public void OnDisableBehavior()
    {
        health.deathManager.OnDeath -= OpenBreakable;
    }

    private void OpenBreakable(DeathManager deathManager)
    {
        for (int i = 0; i < toDisableOnDeath.Length; i++)
        {
            if (toDisableOnDeath[i])
            {
                toDisableOnDeath[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// OnEnableBehavior dereferences health, so it must be set either here or in the inspector.
    /// </summary>
    protected override void LinkAllDependencies()
    {
        if (health == null)
        {
            health = controller.transform.GetComponentInChildren<ClassicHealthManager>();
        }
    }
}
