/*
 * Damages its controller once when an ejection throws it against a wall. The ejection event arms a
 * flag, and each update checks that the controller is still ejected and touches a wall in front or
 * behind before dealing damage as a percentage of its maximum life. The flag is cleared after a
 * crush or once the ejection ends, so one ejection crushes at most once.
 */
using UnityEngine;
using Magic.StateMachine;

public class WallCrushBehaviour : MagicBehavior, IOnEnable, IOnDisable, IOnUpdate
{
    public EjectionManager ejectionManager;
    public StateMachine stateMachine;
    public WallCheckPatternController wallCheck;
    public ClassicHealthManager healthManager;
    public DamageReceiver dmgReceiver;

    public WallCrushData data;

    private bool canCrush = false;

    /// <summary>
    /// The OnEjection subscription is the only thing that arms a crush, so without an ejection
    /// manager none happens.
    /// </summary>
    public void OnEnableBehavior()
    {
       if(ejectionManager)
        {
            ejectionManager.OnEjection += OnEject;
        }
    }

    public void OnDisableBehavior()
    {
        if (ejectionManager) 
        {
            ejectionManager.OnEjection -= OnEject;
        }
    }

    private void OnEject()
    {
        canCrush = true;
    }

    protected override void LinkAllDependencies()
    {
        if(ejectionManager == null)
        {
            ejectionManager = controller.GetComponentInChildren<EjectionManager>();
        }

        if (stateMachine == null)
        {
            stateMachine = controller.GetComponentInChildren<StateMachine>();
        }
        
        if(wallCheck == null)
        {
            wallCheck = controller.GetComponentInChildren<WallCheckPatternController>();
        }
        
        if(healthManager == null)
        {
            healthManager = controller.GetComponentInChildren<ClassicHealthManager>();
        }
        
        if(dmgReceiver == null)
        {
            dmgReceiver = controller.GetComponentInChildren<DamageReceiver>();
        }
    }

    public void OnUpdate()
    {
        // The crush check runs before the disarm below, so a crush can still land on the last
        // frame the ejection is active.
        if (CanBeCrush())
        {
            DoCrush();
        }

        // Disarms as soon as the ejection ends so touching a wall later won't crush.
        if(!ejectionManager.IsEjected)
        {
            canCrush = false;
        }
    }

    private bool CanBeCrush()
    {
        if (!canCrush) return false;

        // Either side counts, so being pushed backward into a wall crushes as well.
        if (!wallCheck.HasWallBack && !wallCheck.HasWallFront) return false;

        if (!ejectionManager.IsEjected) return false;

        return true;
    }

    private void DoCrush()
    {
        // A dead controller takes no crush damage, and the flag stays armed until the ejection
        // ends.
        if (healthManager.IsDead) return;

        // The ratio is a percentage of max life: 200 max life with a ratio of 10 gives 20 damage;
        // the default of 1 gives 2.
        float finalDamage = healthManager.CurrentMaxLife * (data.wallCrushDamageRatio.GetValue(controller) / 100f);
        FightComponent player = PlayerSpawner.GetFirstPlayer() ? PlayerSpawner.GetFirstPlayer().fight : null;
        // With no player spawned this is null; the crush still deals its damage, with no attacker.
        FightCollider colFoolRef = player?.fightCol;

        // Damage is credited to the first spawned player's fight collider and that collider's
        // current data.
        dmgReceiver.OnTouch(colFoolRef, finalDamage, new ContactPoint2D(), player, colFoolRef?.allData.CurrentData, true, false);

        // Crush actions run after the damage, on this behaviour as caller.
        data.onCrushAction.Execute(this);

        // Disarming means a second wall contact during the same ejection does no further damage.
        canCrush = false;
    }
}
