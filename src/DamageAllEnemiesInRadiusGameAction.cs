/*
 * Game action that deals a fixed amount of damage to every "Enemy" controller within a radius of
 * the player found on the caller. It uses the player's own fight collider and current fight data,
 * so the hit is treated like a player attack. Enemies are skipped if they lack a DamageReceiver,
 * if their receiver rejects that collider and data, or if they are blocking. A caller without the
 * player controller only logs an error.
 */
using Magic;
using Magic.Helpers;
using UnityEngine;

public class DamageAllEnemiesInRadiusGameAction : GameAction
{
    public float damageRadius;
    public float damage;
    public bool ignoreArmor;


    public override void Action(MonoBehaviour actionCaller)
	{
        PlayerDeathApprenticeControllableController playerController = actionCaller?.GetSpecificMagicBehavior<PlayerDeathApprenticeControllableController>();

        if(playerController == null)
        {
            MagicDebug.DebugLogError("Can't execute action if there is no player on caller", actionCaller);
            return;
        }

        var enemies = SingletonMagic<RegisterControllerHandler>.singleton.GetAllControllerByTypeInRadius("Enemy", damageRadius, playerController.controller.transform.position, false);

        if (enemies != null)
        {
            for(int i = 0; i < enemies.Count; i++)
            {
                DamageReceiver receiver = null;

                if(enemies[i].TryGetSpecificBehavior<DamageReceiver>(out receiver))
                {
                    if(receiver.CanApplyDamage(playerController.fight.fightCol, playerController.fight.fightCol.allData.CurrentData) && !receiver.Blocked())
                    {
                        // Passes an empty contact point because no physical collision occurs, and
                        // passes ignoreArmor through to the receiver.
                        receiver.OnTouch(playerController.fight.fightCol, damage, new ContactPoint2D(), playerController.fight, playerController.fight.fightCol.allData.CurrentData, false, ignoreArmor);
                    }
                }
            }
        }
    }

}
