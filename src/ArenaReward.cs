/*
 * Hooks the controller's DeathManager so the reward plays its Open state when that death fires.
 */
using UnityEngine;

/// <summary>
/// The reward left by a cleared arena; it opens when broken.
/// </summary>
public class ArenaReward : MagicBehavior, IOnEnable, IOnDisable
{
    public GameObject cameraInfluence;

    public Animator animator;

    public float cameraDisableDelay = 1f;

    protected WaitForSeconds delayCameraDisable;

    private DeathManager deathManager;

    public int ArenaIndex { get; set; }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        // The wait is built once from cameraDisableDelay, so changing the delay later does not
        // affect this cached wait.
        delayCameraDisable = new WaitForSeconds(cameraDisableDelay);
        if (animator == null)
            animator = GetComponentInChildren<Animator>();
        // Without a controller or a DeathManager, deathManager stays null and the enable and
        // disable hooks do nothing.
        if (controller)
            controller.TryGetSpecificBehavior(out deathManager);
    }

    public virtual void OnEnableBehavior()
    {
        if (deathManager)
            deathManager.OnDeath += OnRewardOpen;
    }

    public virtual void OnDisableBehavior()
    {
        if (deathManager)
            deathManager.OnDeath -= OnRewardOpen;
    }

    protected virtual void OnRewardOpen(DeathManager death)
    {
        if (animator)
            animator.Play("Open");
    }
}
