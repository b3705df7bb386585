/*
 * Game action that deals permanent damage through a ClassicHealthManager. The receiver and giver
 * overload takes the amount from the giver's AddPermanentDamageBehaviour and applies it to the
 * receiver. Both damage-receiver overloads ignore their arguments and apply the permanentDamage
 * field to the first spawned player, and the direction overload does nothing.
 */
using Magic.Helpers;
using UnityEngine;

public class PermanentDamageGameAction : OnApplyDamageAction
{
    /// <summary>
    /// Read only by the damage-receiver overloads; the giver overload uses the behaviour's
    /// PermanentDamageFromAtk instead.
    /// </summary>
    public int permanentDamage;
    public override void Action(MonoBehaviour receiver, MonoBehaviour giver)
    {
        if(giver is MagicBehavior)
        {
            MagicBehavior gi = giver as MagicBehavior;
            AddPermanentDamageBehaviour addPermaDamageBehaviour = null;
            // The out value stays null if the giver has no such behaviour, and then no permanent
            // damage is dealt.
            gi.controller.TryGetSpecificBehavior<AddPermanentDamageBehaviour>(out addPermaDamageBehaviour);
            // A zero amount skips the receiver lookup.
            if (addPermaDamageBehaviour != null && addPermaDamageBehaviour.PermanentDamageFromAtk != 0)
            {
                if (receiver is MagicBehavior)
                {
                    MagicBehavior re = receiver as MagicBehavior;
                    ClassicHealthManager healthManager = null;
                    if (re.controller.TryGetSpecificBehavior<ClassicHealthManager>(out healthManager))
                    {
                        healthManager.ApplyPermanentDamage(addPermaDamageBehaviour.PermanentDamageFromAtk);
                    }
                }
            }
        }
    }

    public override void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D)
    {
        // With no spawned player, nothing happens.
        if(PlayerSpawner.SpawnedPlayers.Count > 0)
        {
            ClassicHealthManager healthManager = null;
            if(PlayerSpawner.GetFirstPlayer().controller.TryGetSpecificBehavior<ClassicHealthManager>(out healthManager))
            {
                healthManager.ApplyPermanentDamage(this.permanentDamage);
            }
        }
    }
    public override void Action(DamageReceiver receiver, FightComponent atkCpt, MagicCustomController originalAttacker, ContactPoint2D collision2D, Vector2 contactPoint)
    {
        // Drops the contact point and forwards to the overload above.
        this.Action(receiver, atkCpt, originalAttacker, collision2D);
    }
    public override void Action(Vector2 direction)
    {
       
    }
}
