/*
 * Lets the saved in-game "display damages" option decide whether floating texts appear, and uses
 * the base rule when no save manager or compatible save data exists.
 */
using UnityEngine;
using Magic;
using MDS.MagicVariable;

public class DA_GlobalStatusManager : GlobalStatusManager
{
    public override bool CanDisplayFloatingText()
    {
        if(SingletonNoEdit<SaveManager>.singleton != null)
        {
            DA_AllSavedData data = SingletonNoEdit<SaveManager>.singleton.AllSavedData as DA_AllSavedData;

            if(data != null)
            {
                return data.InGameOptions.displayDamages;
            }
        }

        return base.CanDisplayFloatingText();
    }
}
