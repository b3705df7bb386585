using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class IncreaseDamageBasedOnMaxHpStatusGameAction : ModifyDamageStatusGameAction
{
    /// <summary>
    /// The bigger the number the higher the number of addition damage which will be added
    /// </summary>
    [HandlePreviousName("ratio")]
    public HandleFloat ratioHandle = new HandleFloat(1.0f, "ratioHandle", typeof(IncreaseDamageBasedOnMaxHpStatusGameAction));

    /// <summary>
    /// Uses the owner's CurrentLife. For example, a ratio of 0.1 at 50 life gives 5 extra damage.
    /// </summary>
    public override void UpdateDamageAndRatio(StatusBehavior statusManager, ref float increaseDamage, ref float increaseRatio)
    {
        //Retrieve number of current hp being carried
        ClassicHealthManager healthManager = null;
        if(statusManager.controller.TryGetSpecificBehavior(out healthManager))
        {
            //Assign the new amount of damage to inflict
            increaseDamage = ratioHandle.GetValue(statusManager.controller) * healthManager.CurrentLife;
        }
    }
}
