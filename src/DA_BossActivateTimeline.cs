/*
 * Passes the event on to the base timeline only when a first player exists and is alive.
 */
using Magic.GPE.Link;
using UnityEngine;

public class DA_BossActivateTimeline : ActivateTimeline {
    public override void ReceiveEvent(MagicEvent magicEvent) {
        if(PlayerSpawner.GetFirstPlayer() == null || PlayerSpawner.GetFirstPlayer().healthManager.IsDead) return;
        
        base.ReceiveEvent(magicEvent);
    }
}
