using UnityEngine;

/// <summary>
/// A player's character with its fight, health and animation behaviours. It reads the input of
/// the Rewired player PlayerIdInputs, and counts as spawned (PlayerSpawner) while enabled.
/// </summary>
public class UserControllableSimple : UserControllable, IOnEnable, IOnDisable
{
    public int PlayerIdInputs;
    public ClassicFightComponent fight;
    public ControllerAnimation anim;
    public ClassicHealthManager healthManager;
    public UturnHandler uturnHandler;
    public DamageReceiver damageReceiver;

    /// <summary>While true, enemies do not detect this player.</summary>
    public bool InvisibleFromEnemies { get; set; }

    public Rewired.Player PlayerInput => Rewired.ReInput.players.GetPlayer(PlayerIdInputs);

    public virtual void OnEnableBehavior()
    {
        PlayerSpawner.RegisterPlayer(this);
    }

    public virtual void OnDisableBehavior()
    {
        PlayerSpawner.UnregisterPlayer(this);
    }

    protected override void LinkAllDependencies()
    {
        base.LinkAllDependencies();
        if (fight == null)
        {
            fight = controller.GetComponentInChildren<ClassicFightComponent>();
        }
        if (anim == null)
        {
            anim = controller.GetComponentInChildren<ControllerAnimation>();
        }
        if (healthManager == null)
        {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }
        if (uturnHandler == null)
        {
            uturnHandler = controller.GetComponentInChildren<UturnHandler>();
        }
        if (damageReceiver == null)
        {
            damageReceiver = controller.GetComponentInChildren<DamageReceiver>();
        }
    }
}
