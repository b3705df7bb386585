using UnityEngine;

namespace Host
{
    /// <summary>
    /// The cheat manager of the first scene, with the player asset it spawns from, the weapon
    /// pickup it spawns a weapon in and the food of the rest room's fridge. Its commands run
    /// through the console's Run, a typed line each.
    /// </summary>
    public static class CheatConsole
    {
        public static CheatManager Build(Transform parent)
        {
            GameObject go = new GameObject("CheatManager");
            go.transform.SetParent(parent, false);
            CheatManager cheats = go.AddComponent<CheatManager>();
            cheats.playerReference = PlayerPrefab.Asset();
            cheats.instantiateCheatConsoleAtStart = false;
            cheats.weaponCollectiblePrefab = EconomyMore.WeaponPickup();
            cheats.allItemFridgeRL = EconomyRoom.Food();
            return cheats;
        }
    }
}
