/*
 * Filter settings for the swap status: which check applies, the weapon flag used by OnlyFlag and
 * the category used by OnlyCategory. Its instances are SwapHitStatuBehavior.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using Magic.RoomEditor;

public class SwapHitStatuData : ModifyDamageStatuData
{
    public SwapHitStatuBehavior.SwapFilterWeapon filterWeapon;

    public Flag weaponToUse;

    [UniqueFlagCategory] 
    public string category;
   

    public override GenericStatusBehavior CreateInstance(MagicCustomController caller, StatusBehavior manager, float specificStartTime)
    {
        return new SwapHitStatuBehavior(this, caller, manager, specificStartTime);
    }
}
