/*
 * Supplies the first spawned player's controller centre as a Vector3, or Vector3.zero when no
 * player is spawned; the controller argument is not used.
 */
using Magic.Gameplay;
using UnityEngine;
using System;
using Magic;
using Magic.Helpers;

public class GetPlayerPositionFromComponent : GetValueFromComponent
{
    public override Type GetTypeValue()
    {
        return typeof(Vector3);
    }

    public override Vector3 GetVector3(ControllerMovement Ctrlmove)
    {
        if (!PlayerSpawner.AtLeastOneSpawnedPlayer())
            return Vector3.zero;
        return PlayerSpawner.GetFirstPlayer().movementHandler.GetControllerCenter();
    }
}
