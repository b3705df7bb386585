using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Changes the health of the caller's controller (the bearer, when a status runs it) by the
/// handle's value: a negative value deals that much damage, a positive one heals.
/// </summary>
public class Status_ModifyHealth_Action : GameAction
{
    public HandleFloat healthValueHandle = new HandleFloat(-1f, "healthValue", typeof(Status_ModifyHealth_Action));

    public override void Action(MonoBehaviour actionCaller)
    {
        MagicCustomController controller = GetController(actionCaller);
        if (controller == null || !controller.TryGetSpecificBehavior(out ClassicHealthManager healthManager))
        {
            MagicDebug.DebugLogError("Can't modify health, there is no health manager on action caller !", this);
            return;
        }
        float value = healthValueHandle.GetValue(controller);
        if (value < 0)
        {
            healthManager.ApplyDamage(-value);
        }
        else if (value > 0)
        {
            healthManager.AddHealth(value, false, controller);
        }
    }
}
