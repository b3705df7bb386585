/*
 * Tuning values, in seconds, for the fight collider's delay, active time and cooldown.
 */
using Magic.Helpers;
using UnityEngine;

public class ActivatableFightColliderData : GameData
{
    public float timeStaysActive;
    public float cooldownTime;
    public float startDelay;
}
