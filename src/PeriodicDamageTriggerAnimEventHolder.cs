/*
 * Relays the EndOfAttack animation event to the linked PeriodicDamageTrigger, which hides its
 * collider and starts its next cooldown.
 */
using Magic;
using Magic.Data;
using Magic.ScriptableObjectAction;
using MDS;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Alchimistry.AnimUtils;

public class PeriodicDamageTriggerAnimEventHolder : AnimationEventHandler
{
    public PeriodicDamageTrigger periodicDamage;

    #region Custom Animation Event

    public void EndOfAttack()
    {
        periodicDamage.EndOfAttack();
    }

    #endregion
}
