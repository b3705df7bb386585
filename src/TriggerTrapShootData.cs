/*
 * Seconds between shots and from animation trigger to attack.
 */
using UnityEngine;

public class TriggerTrapShootData : GameData {
    public float cooldown;
    public float delayBeforeShoot;
}
