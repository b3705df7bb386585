/*
 * Permanent upgrade that, when applied, spawns amount copies of an item asset from the pool at the
 * first player's position. If no player is found it logs an error and spawns nothing.
 */
using Magic.Core;
using Magic.Gameplay;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Magic.Core
{
    public class GiveItemPermaUpgrade: PermanentUpgrade
    {
        public int amount;
        public MagicAsset itemToGive;

        public override void ApplyUpgrade()
        {
            UserControllableSimple player = PlayerSpawner.GetFirstPlayer();
            if (!player)
            {
                Magic.Helpers.MagicDebug.DebugLogError("Could not find player");
                return;
            }

            if (PermanentUpgradesManager.singleton.showDebugMessages)
            {
                Debug.Log("!!!! upgrade to give " + amount + "x " + itemToGive.AssetName);
            }

            // A zero or negative amount spawns nothing. Every copy goes to the same spot with no
            // rotation.
            for (int i = 0; i < amount; ++i)
            {
                PoolManager.InstantiateAtPos(itemToGive, player.transform.position, Quaternion.identity);
            }
        }
    }
}
