using System.Collections.Generic;
using System.Reflection;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The run's shop room, left to right: an enemy spawner whose enemies drop rewards and anima,
    /// the anima cooler and roulette, the curse giver, a spell lying on the floor, the anima
    /// fountain, the player's arrival elevator, the shop's four slots (a life pod, a curse, a
    /// spell, a random spell), its upgrade stand and an anima vial.
    /// </summary>
    public static class EconomyRoom
    {
        public const string Room = "Room_W1_Shop";
        public const int LifePodPrice = 30;
        public const int CursePrice = 20;
        public const int SpellPrice = 40;
        public const int EnemyCategory = 1;

        public static void Build()
        {
            Transform room = RunFlow.BuildRoom(Room);
            EconomyExtras.RewardSpawner(new Vector3(-18f, 0f, 0f), EnemyCategory, false).transform.SetParent(room, true);
            AnimationCurve chance = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(2f, 1f));
            EconomyExtras.Cooler(new Vector3(-11f, 0f, 0f), chance).transform.SetParent(room, true);
            EconomyExtras.Roulette(new Vector3(-8f, 0f, 0f), EconomyExtras.Reward(1, Gold(25)), EconomyExtras.Reward(1, Gold(5))).transform.SetParent(room, true);
            CurseGiver(new Vector3(-5f, 0f, 0f)).transform.SetParent(room, true);
            LyingWeapon(room, new Vector3(-2.5f, 0.5f, 0f), ProgressionData.Spells[2]);
            EconomyMore.Fountain(new Vector3(0f, 0f, 0f), 30, 20, 1).transform.SetParent(room, true);
            EconomyExtras.Vial(new Vector3(19.5f, 0f, 0f)).transform.parent.SetParent(room, true);

            MagicAsset pickup = EconomyMore.WeaponPickup();
            DAWeaponBuyableItem spell = Item<DAWeaponBuyableItem>("Spell", SpellPrice);
            spell.weaponFlag = (UniqueFlag)ProgressionData.Spells[0];
            spell.weaponCollectiblePrefab = pickup;
            DARandomWeaponBuyableItem random = Item<DARandomWeaponBuyableItem>("RandomSpell", SpellPrice);
            random.randomListWeapon = ScriptableObject.CreateInstance<RandomList>();
            DAWeaponBuyableItem other = Item<DAWeaponBuyableItem>("OtherSpell", SpellPrice);
            other.weaponFlag = (UniqueFlag)ProgressionData.Spells[1];
            random.randomListWeapon.allAssets.allAssets.Add(new BuyableItemAndWeight { item = other });
            random.weaponCollectiblePrefab = pickup;
            DAInGameShop shop = EconomyShop.Shop(1, new Vector3(5f, 0f, 0f), 4,
                new BuyableItem[] { EconomyShop.Item("LifePod", LifePodPrice, EconomyShop.Heal(25f)) },
                new BuyableItem[] { Item<DACurseBuyableItem>("Curse", CursePrice) },
                new BuyableItem[] { spell },
                new BuyableItem[] { random });
            shop.transform.SetParent(room, true);
            EconomyShop.Upgrade(shop, new Vector3(17f, 0f, 0f), 50).transform.SetParent(room, true);
        }

        /// <summary>
        /// The run's loot data: the money manager's money for the world, dropped by the enemies of
        /// EnemyCategory's spawners, and their reward: a bag of money, then a charge of anima.
        /// </summary>
        public static void Loot(GameObject managers)
        {
            LootManager loot = managers.GetComponent<LootManager>();
            loot.data.authorizedSpawnerCategories.Add(EnemyCategory);
            RewardManagerData.RewardPossibility bag = EconomyExtras.RewardPossibility(0, EnemyCategory, 1f, AnimationCurve.Constant(0f, 1f, 0f), new MagicAsset(EconomyScene.SoulBagKey));
            bag.toExecuteOnDrop.Add(Anima());
            managers.GetComponent<RewardManager>().data.rewardPossibilities.Add(bag);
        }

        /// <summary>The food of the rest room's fridge: a coffee that heals, a snack that gives a charge of anima.</summary>
        public static RandomList Food()
        {
            RandomList food = ScriptableObject.CreateInstance<RandomList>();
            food.allAssets.allAssets.Add(new BuyableItemAndWeight { item = EconomyShop.Item("Coffee", 10, EconomyShop.Heal(25f)) });
            food.allAssets.allAssets.Add(new BuyableItemAndWeight { item = EconomyShop.Item("Snack", 10, Anima()) });
            return food;
        }

        private static T Item<T>(string name, int price) where T : DABuyableItem
        {
            T item = ScriptableObject.CreateInstance<T>();
            item.name = name;
            item.itemNameTerm = name;
            BuyableItem.ItemPrice cost = new BuyableItem.ItemPrice { currencyType = CollectibleType.GOLD };
            cost.costHandle.defaultValue = price;
            item.price.Add(cost);
            return item;
        }

        private static GameAction Anima()
        {
            AddAnimaAction anima = ScriptableObject.CreateInstance<AddAnimaAction>();
            anima.animaAmount = 1;
            anima.chanceToLoot = 100f;
            anima.onAnimaSpawn = new GameAction[0];
            anima.onRareAnimaSpawn = new GameAction[0];
            return anima;
        }

        private static GameAction Gold(int value)
        {
            ChangeCollectibleAction gain = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
            gain.collectibleType = CollectibleType.GOLD;
            gain.value = value;
            return gain;
        }

        /// <summary>The curse giver: interacting opens the curse tab on a draw of the room.</summary>
        private static CurseGiverInputBehaviour CurseGiver(Vector3 position)
        {
            InputListener listener = WorldElements.Interactable("CurseGiver", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            CurseGiverInputBehaviour giver = root.AddComponent<CurseGiverInputBehaviour>();
            CurseGiverData data = ScriptableObject.CreateInstance<CurseGiverData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "PauseMenu";
            typeof(GameplayNPC<CurseGiverData>).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(giver, data);
            giver.inputListener = listener;
            giver.animator = root.AddComponent<Animator>();
            giver.onGPEAppear = new GameAction[0];
            giver.onTriggerActions = new GameAction[0];
            giver.onCloseMenu = new GameAction[0];
            giver.onTakeCurse = new GameAction[0];
            giver.onTakeCurseWithMalus = new GameAction[0];
            root.SetActive(true);
            return giver;
        }

        /// <summary>A weapon pickup lying on the floor, giving the weapon when taken.</summary>
        private static void LyingWeapon(Transform room, Vector3 position, Flag weapon)
        {
            GameObject pickup = PoolManager.InstantiateAtPos(EconomyMore.WeaponPickup(), position).Item1;
            pickup.GetComponent<WeaponCollectibleBehavior>().SetWeaponToGiveInfo(new PlayerMeleeFightComponent.WeaponInfo { weaponFlag = weapon });
            pickup.transform.SetParent(room, true);
            pickup.SetActive(true);
        }
    }
}
