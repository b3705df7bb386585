/*
 * Configures an NPC spot: the authorized dialogs chosen by priority, and a random dialog container
 * used when none of them is possible.
 */
using Magic.Packages.MagicLoading.Runtime.Loading;
using System.Collections.Generic;
using UnityEngine;

public class NPCSpotData : ObjectSpotData
{
    #region Overrides of ObjectSpotData

    public override NPCSpotSave CreateSpotSave()
    {
        return new NPCSpotSave(this);
    }

    #endregion
    
    public List<SelectableDialogData> authorizedDialogs = new List<SelectableDialogData>();

    public RandomListContainer randomDialogs = new RandomListContainer();
}
