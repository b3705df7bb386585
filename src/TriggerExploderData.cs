/*
 * Explosion actions, rearm cooldown and hit-to-blast delay, delays in seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerExploderData : GameData {
    public List<GameAction> onExplode;
    public float cooldownTime;
    public float timeBeforeExplodeAfterHit;
}
