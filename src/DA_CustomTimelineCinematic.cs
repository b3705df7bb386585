/*
 * Hides or shows the per-player UI around a timeline cinematic by calling each spawned player's
 * PlayerUIBehavior; players without that behavior are skipped.
 */
using System;
using I2.Loc;
using Magic;
using Magic.Helpers;
using Magic.Logic.Boss;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class DA_CustomTimelineCinematic : CustomTimelineCinematic
{
    protected override void HideUI() {
        // The count check only guards the loop, since an empty list already makes it do nothing;
        // DisplayUI follows the same pattern.
        if (PlayerSpawner.SpawnedPlayers.Count > 0) {
            for (int i = 0; i < PlayerSpawner.SpawnedPlayers.Count; i++) {
                PlayerUIBehavior playerUIBehavior = null;
                if (PlayerSpawner.SpawnedPlayers[i].controller.TryGetSpecificBehavior(ref playerUIBehavior))
                    playerUIBehavior.HideUI();
            }
        }
    }

    protected override void DisplayUI() {
        if (PlayerSpawner.SpawnedPlayers.Count > 0) {
            for (int i = 0; i < PlayerSpawner.SpawnedPlayers.Count; i++) {
                PlayerUIBehavior playerUIBehavior = null;
                if (PlayerSpawner.SpawnedPlayers[i].controller.TryGetSpecificBehavior(ref playerUIBehavior))
                    playerUIBehavior.DisplayUI();
            }
        }
    }
}
