/*
 * Holds tuning values for a flying movement behavior: speed overrides, horizontal and vertical
 * distance ranges from the target, a retarget interval and a stop distance.
 */
using Magic;
using Magic.Data;
using Magic.Flag;
using Magic.Flag.Collection;
using UnityEngine;

public class FlyAroundPlayerData : GameData
{
    public float overrideSpeedX = -1;
    public float overrideSpeedY = -1;
    public Vector2 distXFromTarget = new Vector2(0.5f, 3f);
    public Vector2 distYFromTarget = new Vector2(0.5f, 3f);

    public float changeTargetEvery = 2.5f;

    public float minDistToTarget = 0.25f;

}
