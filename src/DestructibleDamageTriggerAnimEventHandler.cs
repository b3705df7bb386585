/*
 * Forwards the EndOfAttack animation event to the linked DestructibleDamageTrigger.
 */
using MagicGenerator.Editor;

public class DestructibleDamageTriggerAnimEventHandler : AnimationEventHandler
{
    // ------------------------------------------

    public DestructibleDamageTrigger destructibleDamage;

    public void EndOfAttack()
    {
        destructibleDamage.EndOfAttack();
    }
}
