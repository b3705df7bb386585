/*
 * Returns the icon texture of the first player's last recycled weapon, found through that player's
 * fight component and the attack set data matching the weapon's flag.
 */
using UnityEngine;
using System;
using Magic.Gameplay;
using Magic;

public class GetTextureOfLastRecycledWeapon : GetValueFromComponent
{
    public override Type GetTypeValue()
    {
        return typeof(Texture);
    }

    public override Texture GetTexture(ControllerMovement move)
    {
        PlayerMeleeFightComponent fightComponent = null;
        PlayerSpawner.GetFirstPlayer()?.controller.TryGetSpecificBehavior(ref fightComponent);
        return fightComponent.allAttackSetGroups.allData.GetDataDependingOnUniqueFlag(fightComponent.LastRecycledWeapon.weaponFlag).inGameDescription.inGameIcon.texture;
    }
}
