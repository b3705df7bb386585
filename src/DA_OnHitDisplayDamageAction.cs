using UnityEngine;

//cette classe a pour but de remplacer l'action de base de damage activé lorsqu'une action de takeDamage est activé
public class DA_OnHitDisplayDamageAction : OnHitDisplayDamageAction
{
    /// <summary>
    /// Damage numbers appear only when the in-game option is on; the save data must be
    /// DA_AllSavedData or this dereferences null.
    /// </summary>
    protected override bool CanDisplayDamage()
    {
        return (SaveManager.singleton.AllSavedData as DA_AllSavedData).InGameOptions.displayDamages;
    }
}
