using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The first scene's part for money, loot and the HUD: the money pickups the money manager
    /// drops (one soul, and a bag worth several), the reward manager, and the in-game HUD.
    /// </summary>
    public static class EconomyScene
    {
        public const string SoulKey = "Soul";
        public const string SoulBagKey = "SoulBag";
        public const int SoulBagValue = 5;
        /// <summary>A good soul: the forge's currency of transformations.</summary>
        public const string GoodSoulKey = "GoodSoul";

        public static void Build(GameObject managers, Transform canvas)
        {
            MoneyManager money = managers.GetComponent<MoneyManager>();
            money.data.uniqueMoneyPrefab = Pickable(SoulKey, 1);
            // A bag taken shows the currency count.
            money.data.differentMoneyGPEs.Add(new MoneyManagerData.MoneyGPE { prefabToLoad = Pickable(SoulBagKey, SoulBagValue, CollectibleType.GOLD, ScriptableObject.CreateInstance<DisplayCurrencyUIAction>(), RunAchievements.Send<CollectPickableGameRunEventCreator>()), moneyValue = SoulBagValue });
            // A good soul picked up is told on the HUD.
            DisplayNotificationAction found = ScriptableObject.CreateInstance<DisplayNotificationAction>();
            found.messageFormat = ContractsData.Term("UI/Notification/Found", "Found {0}");
            found.formatArgument = new[] { ContractsData.Term("UI/Collectible/GoodSoul", "a good soul") };
            Pickable(GoodSoulKey, 1, (int)ElementID.PRISM, found);
            // The world's money goes to the floors whose every room has an enemy spawner to give it:
            // not the start, the fights' floor (its arenas and traps have none) or the boss. Of the
            // five floors, the three excluded leave two that may get money. The manager gives a room's
            // money to one of its spawners, and each floor is one room: one enemy a floor.
            MoneyManagerData.MoneyPerWorld world = new MoneyManagerData.MoneyPerWorld { levelIndex = 1, maxSubLevelChoosed = 5, nbEnemiesPerSubLevel = Vector2.one };
            foreach (DALevelManagerData.DASubLevelInfo floor in managers.GetComponent<DALevelManager>().data.levelList[0].subLevels)
            {
                foreach (DALevelChunkManager.LevelChunkAndWeight chunk in floor.chunkList.allAssets.allAssets)
                {
                    if (System.Array.IndexOf(new[] { "Start", "Arena", "Traps", "Boss" }, chunk.chunkData.category) >= 0)
                    {
                        world.excludesChunks.Add(chunk.chunkData);
                    }
                }
            }
            money.data.moneyPerWorlds.Add(world);
            if (!managers.GetComponent<RewardManager>())
            {
                managers.AddComponent<RewardManager>().data = ScriptableObject.CreateInstance<RewardManagerData>();
            }
            EconomyRoom.Loot(managers);
            EconomyHud.Build(canvas);
        }

        /// <summary>
        /// A pickup worth value of the collectible (the main currency unless told) that flies to
        /// the player once it stands still, registered under its address; taken, it also runs
        /// onPick.
        /// </summary>
        public static MagicAsset Pickable(string key, int value, int collectibleType = CollectibleType.GOLD, params GameAction[] onPick)
        {
            GameObject root = new GameObject(key);
            root.SetActive(false);
            root.AddComponent<BoxCollider2D>().size = new Vector2(0.4f, 0.4f);
            root.AddComponent<MagicCustomController>().controllerType = "Pickable";
            root.AddComponent<GenericGravityHandler>();
            root.AddComponent<GroundControllerMovement>().allData.SetDefaultData(ScriptableObject.CreateInstance<ControllerMovementData>());
            root.AddComponent<GroundCheck>();
            root.AddComponent<EjectionManager>();
            EconomyExtras.Animation(root);

            ChangeCollectibleAction gain = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
            gain.collectibleType = collectibleType;
            gain.value = value;
            BasicPickableData data = ScriptableObject.CreateInstance<BasicPickableData>();
            data.name = key;
            data.pickUpType = PickableObjectData.EPickUpType.ATTRACTED;
            data.hasUI = false;
            data.onPickActions.Add(gain);
            data.onPickActions.AddRange(onPick);
            root.AddComponent<BasicPickableBehavior>().basicData = data;

            Object.DontDestroyOnLoad(root);
            Addressables.Register(key, root);
            return new MagicAsset(key);
        }
    }
}
