/*
 * Destroyable door that the player can break by dashing into it. Each fixed step, while the door
 * is closed and something touches its colliding enumerator, it asks the player's dash state
 * whether it can break doors. If it can, it deals 100 damage through the damage receiver, as
 * though the player's fight collider had touched the door.
 */
using Magic.Visual;
using UnityEngine;

public class DashableDestroyableDoorBehavior : DestroyableDoorBehavior, IOnFixedUpdate
{  
    // ------------------------------------------
    
    public DestroyableVisual destroyableVisual;
    public CollidingEnumerator colEnumerator; 


    // ------------------------------------------
    
    protected override void LinkAllDependencies() 
    {
        base.LinkAllDependencies();

        if (destroyableVisual == null)
        {
            destroyableVisual = controller.GetComponentInChildren<DestroyableVisual>();
        }

        if (colEnumerator == null)
        {
            colEnumerator = controller.GetComponentInChildren<CollidingEnumerator>();
        }
    }
    
    public void OnFixedUpdate()
    {
        // All three checks must pass: the door is closed, at least one object is touching it, and
        // a player exists.
        if (!IsDoorOpen && colEnumerator.ObjectsColliding.Count > 0 && PlayerSpawner.GetFirstPlayer() != null)
        {
            if((PlayerSpawner.GetFirstPlayer().Statemachine.GetState("Dash") as State_PlayerDash).CanBreakDoor())
            {
                // The hit passes an empty contact point and the player's current fight data.
                damageReceiver.OnTouch(
                    PlayerSpawner.GetFirstPlayer().fight.fightCol, 
                    100, 
                    new ContactPoint2D(),
                    PlayerSpawner.GetFirstPlayer().fight,
                    PlayerSpawner.GetFirstPlayer().fight.fightCol.allData.CurrentData
                    );                
            }
        }
    }
}
