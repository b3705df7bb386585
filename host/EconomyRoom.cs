using System.Collections.Generic;
using System.Reflection;
using Magic.Gameplay.GameRunEvents;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// The run's shop room, left to right: an enemy spawner whose enemies drop rewards and anima,
    /// an anima vial between the two pickables of a choice, the anima cooler and roulette, the
    /// curse giver, a spell lying on the floor, the anima fountain, the player's arrival elevator,
    /// the shop's four slots (a life pod, a curse, a spell, a random spell), a soul container, the
    /// shop's upgrade stand and the forge; the soul counter on the wall.
    /// </summary>
    public static class EconomyRoom
    {
        public const string Room = "Room_W1_Shop";
        public const float ElevatorX = -16.5f;
        public const int LifePodPrice = 30;
        public const int CursePrice = 20;
        public const int SpellPrice = 40;
        public const float ManaGain = 30f;
        public const int EnemyCategory = 1;
        public const int AvatarUpgradePrice = 30;
        public const float AvatarUpgradeLife = 10f;
        public const float ExpressoHeal = 10f;
        public const string CurseOfferKey = "CurseOffer";
        public const float CurseOfferX = 2.5f;

        public static void Build()
        {
            Transform room = RunFlow.BuildRoom(Room);
            RunFlowElevator.Build(room, new Vector3(ElevatorX, 0f, 0f));
            EconomyExtras.RewardSpawner(new Vector3(-18f, 0f, 0f), EnemyCategory, false).transform.SetParent(room, true);
            AnimationCurve chance = new AnimationCurve(new Keyframe(0f, 0.5f), new Keyframe(2f, 1f));
            EconomyExtras.Cooler(new Vector3(-11f, 0f, 0f), chance).transform.SetParent(room, true);
            EconomyExtras.Roulette(new Vector3(-8f, 0f, 0f), EconomyExtras.Reward(1, Gold(25)), EconomyExtras.Reward(1, Gold(5))).transform.SetParent(room, true);
            CurseGiver(new Vector3(-5f, 0f, 0f)).transform.SetParent(room, true);
            LyingWeapon(new Vector3(-2.5f, 0.5f, 0f), ProgressionData.Spells[2]);
            // A curse offered beside the arrival: taken, it opens the curse cards.
            PoolManager.InstantiateAtPos(PickChoice.Pickable(CurseOfferKey, ScriptableObject.CreateInstance<CurseGiverGameAction>()), new Vector3(CurseOfferX, 0f, 0f)).Item1.SetActive(true);
            EconomyMore.Fountain(new Vector3(0f, 0f, 0f), 30, 20, 1).transform.SetParent(room, true);
            Transform vial = EconomyExtras.Vial(new Vector3(-14f, 0f, 0f)).transform.parent;
            vial.SetParent(room, true);
            // Broken, it gives a charge of anima.
            vial.GetComponent<SimpleDeathManager>().onDeathActions.Add(Anima());
            PickChoice.Chooser(room, new Vector3(-14.6f, 0f, 0f));
            Forge(new Vector3(19.5f, 0f, 0f)).transform.SetParent(room, true);
            SoulContainer(new Vector3(16f, 0f, 0f)).transform.SetParent(room, true);
            SoulCounter(room, new Vector3(2f, 6f, 0f));

            MagicAsset pickup = EconomyMore.WeaponPickup();
            DAWeaponBuyableItem spell = Item<DAWeaponBuyableItem>("Spell", "Spell", "A spell for a spell slot.", SpellPrice);
            spell.weaponFlag = (UniqueFlag)ProgressionData.Spells[0];
            spell.weaponCollectiblePrefab = pickup;
            DARandomWeaponBuyableItem random = Item<DARandomWeaponBuyableItem>("RandomSpell", "Random spell", "A spell drawn at random.", SpellPrice);
            random.randomListWeapon = ScriptableObject.CreateInstance<RandomList>();
            DAWeaponBuyableItem other = Item<DAWeaponBuyableItem>("OtherSpell", "Spell", "A spell for a spell slot.", SpellPrice);
            other.weaponFlag = (UniqueFlag)ProgressionData.Spells[1];
            random.randomListWeapon.allAssets.allAssets.Add(new BuyableItemAndWeight { item = other });
            random.weaponCollectiblePrefab = pickup;
            // Four slots shown; the fifth, a second life pod, is shown once the shop is upgraded.
            DAInGameShop shop = EconomyShop.Shop(1, new Vector3(5f, 0f, 0f), 4,
                new BuyableItem[] { EconomyShop.Item("LifePod", "Life pod", "Heals 25 life and gives mana.", LifePodPrice, EconomyShop.Heal(25f), Mana()) },
                new BuyableItem[] { Item<DACurseBuyableItem>("Curse", "Curse", "Choose a curse.", CursePrice) },
                new BuyableItem[] { spell },
                new BuyableItem[] { random },
                new BuyableItem[] { EconomyShop.Item("LifePod", "Life pod", "Heals 25 life and gives mana.", LifePodPrice, EconomyShop.Heal(25f), Mana()) });
            shop.transform.SetParent(room, true);
            EconomyShop.Upgrade(shop, new Vector3(17f, 0f, 0f), 50).transform.SetParent(room, true);
        }

        /// <summary>
        /// The run's loot data: the money manager's money for the world, dropped by the enemies of
        /// EnemyCategory's spawners, and their reward: a bag of money, then a charge of anima; the
        /// luck that runs bring and the bonus money it buys.
        /// </summary>
        public static void Loot(GameObject managers)
        {
            LootManager loot = managers.GetComponent<LootManager>();
            loot.data.authorizedSpawnerCategories.Add(EnemyCategory);
            RewardManagerData.RewardPossibility bag = EconomyExtras.RewardPossibility(0, EnemyCategory, 1f, AnimationCurve.Constant(0f, 1f, 0f), new MagicAsset(EconomyScene.SoulBagKey));
            bag.toExecuteOnDrop.Add(Anima());
            managers.GetComponent<RewardManager>().data.rewardPossibilities.Add(bag);
            // A reward is set down beside its enemy at once: a longer drop would give gravity back
            // while it already flies to the player, which then never reaches it.
            RewardManagerData rewardData = managers.GetComponent<RewardManager>().data;
            rewardData.xEjectionCurve = rewardData.yEjectionCurve = AnimationCurve.Constant(0f, 0f, 1f);

            // Each dialog read between runs (the luck quests live from a run's end to the next
            // run's start) brings luck, which buys the next world a bonus of money.
            EventBasedQuestContractData read = ScriptableObject.CreateInstance<EventBasedQuestContractData>();
            ContractsData.Set(read, "limitNumber", 1);
            read.EventsToListen.Add(new GameRunEventToListen { eventName = nameof(DialogReadGameRunEvent) });
            managers.GetComponent<LuckManager>().data.luckIncreaseEventDatas.Add(new LuckManagerData.LuckIncreaseEventData { questData = read, luckIncreaseValue = 10 });
            MoneyManagerData money = managers.GetComponent<MoneyManager>().data;
            money.chanceToHaveBonusMoney = AnimationCurve.Linear(0f, 0f, 10f, 1f);
            money.bonusMoneyPossibilities.Add(new MoneyManagerData.BonusMoney { luckPrice = 10, moneyBonusValue = 20 });

            // The soul counter starts under its max; each run started adds to it (SoulCounterEvents).
            managers.GetComponent<SoulCounterManager>().data.baseValue = 540;
        }

        /// <summary>An inactive shop of one slot, of the id, that the player walks to.</summary>
        private static T OneSlotShop<T>(string name, int id, Transform room, Vector3 position) where T : DAInGameShop
        {
            GameObject root = new GameObject(name);
            root.SetActive(false);
            root.transform.SetParent(room, false);
            root.transform.position = position;
            root.AddComponent<MagicCustomController>();
            T shop = root.AddComponent<T>();
            shop.ID = id;
            shop.type = DAInGameShop.EShopType.PlayerMove;
            shop.shopSlotsObjects = new List<InGameShopItemTrigger>();
            shop.ChildObject = new GameObject[0];
            shop.weaponBackupSlot = new Transform[0];
            shop.shopData = ScriptableObject.CreateInstance<DAInGameShopData>();
            shop.shopData.avaibleSlotsOnStart = 1;
            shop.shopData.toDoOnBuyItemUpgradeShop = new GameAction[0];
            return shop;
        }

        /// <summary>
        /// The rest room's fridge: interacting opens it on a food of its list, interacting again
        /// takes the food; emptied, it is refilled for money.
        /// </summary>
        public static RestroomFridgeBehaviour Fridge(Transform room, Vector3 position)
        {
            RestroomFridgeBehaviour fridge = OneSlotShop<RestroomFridgeBehaviour>("Fridge", 2, room, position);
            GameObject root = fridge.gameObject;
            DAInGameShopData.ShopSlot slot = new DAInGameShopData.ShopSlot();
            slot.itemsDependingOnShopLevel.Add(Food());
            fridge.shopData.shopSlots.Add(slot);
            fridge.itemTrigger = EconomyShop.Slot(null, position, root.transform);
            fridge.itemTextBox = fridge.itemTrigger.uiInfo;
            GameObject door = new GameObject("Door");
            door.transform.SetParent(root.transform, false);
            fridge.itemTriggerOpenFridge = door.AddComponent<InputListener>();
            fridge.itemTriggerOpenFridge.inputType = DA_InputType.Interact;
            fridge.localizeText = door.AddComponent<I2.Loc.Localize>();
            fridge.NPCTextBox = FirstScene.Module<Magic.UI.UIModule>("TextBox", root.transform);
            fridge.fridgeAnimator = EconomyExtras.Animation(root);
            fridge.textCost = FirstScene.Text("RefillCost", root.transform);
            fridge.UIRefillListener = FirstScene.UI("Refill", root.transform);
            fridge.UIRefillAnimator = fridge.UIRefillListener.AddComponent<Animator>();
            fridge.onTakeItem = new GameAction[0];
            fridge.onRefill = new GameAction[0];
            fridge.onCantRefill = new GameAction[0];
            root.SetActive(true);
            return fridge;
        }

        /// <summary>
        /// The rest room's avatar upgrade: a shop of one slot, its cover gone once it opens on its
        /// item, more life for the main currency.
        /// </summary>
        public static AvatarUpgradeCountainer AvatarUpgrade(Transform room, Vector3 position)
        {
            AvatarUpgradeCountainer shop = OneSlotShop<AvatarUpgradeCountainer>("AvatarUpgrade", 3, room, position);
            GameObject root = shop.gameObject;
            GlobalDataModifier life = ScriptableObject.CreateInstance<GlobalDataModifier>();
            GlobalDataModifier.VariableModifier maxLife = new GlobalDataModifier.VariableModifier { touchedVariable = "GenericHealthManagerData/Max Life" };
            maxLife.floatVariable.value = AvatarUpgradeLife;
            life.modifiers.Add(maxLife);
            AddGlobalDataModifierAction add = ScriptableObject.CreateInstance<AddGlobalDataModifierAction>();
            add.modifier = life;
            RandomList items = ScriptableObject.CreateInstance<RandomList>();
            items.allAssets.allAssets.Add(new BuyableItemAndWeight { item = EconomyShop.Item("AvatarUpgrade", "More life", "Raises the maximum life.", AvatarUpgradePrice, add) });
            DAInGameShopData.ShopSlot slot = new DAInGameShopData.ShopSlot();
            slot.itemsDependingOnShopLevel.Add(items);
            shop.shopData.shopSlots.Add(slot);
            shop.itemSlot = EconomyShop.Slot(null, position, root.transform).gameObject;
            shop.VisualToDesactivate = new[] { FirstScene.UI("Cover", root.transform) };
            root.SetActive(true);
            return shop;
        }

        /// <summary>The rest room's coffee machine: interacting takes a coffee, which heals the player.</summary>
        public static GPEExpressoMachineBehaviour ExpressoMachine(Transform room, Vector3 position)
        {
            InputListener listener = WorldElements.Interactable("ExpressoMachine", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            root.transform.SetParent(room, true);
            GPEExpressoMachineBehaviour machine = root.AddComponent<GPEExpressoMachineBehaviour>();
            machine.inputListener = listener;
            machine.anim = EconomyExtras.Animation(root).animator;
            machine.infoModule = FirstScene.Module<Magic.UI.UIModule>("ExpressoInfo", root.transform);
            machine.data = ScriptableObject.CreateInstance<GPEExpressoMachineData>();
            machine.data.toDoOnTake = new GameAction[0];
            machine.data.toDoOnTakeOnPlayer = new[] { EconomyShop.Heal(ExpressoHeal) };
            root.SetActive(true);
            return machine;
        }

        /// <summary>
        /// The food of the rest room's fridge: a coffee that heals and fills the rest attack's
        /// gauge, a snack that gives a charge of anima and sets the gauge filling by itself.
        /// </summary>
        public static RandomList Food()
        {
            RandomList food = ScriptableObject.CreateInstance<RandomList>();
            food.allAssets.allAssets.Add(new BuyableItemAndWeight { item = EconomyShop.Item("Coffee", "Coffee", "Heals 25 life and fills the rest attack's gauge.", 10, EconomyShop.Heal(25f), Frenzy()) });
            food.allAssets.allAssets.Add(new BuyableItemAndWeight { item = EconomyShop.Item("Snack", "Snack", "A charge of anima; the rest attack's gauge fills by itself.", 10, Anima(), ScriptableObject.CreateInstance<SetAutofillRestAction>()) });
            return food;
        }

        private static T Item<T>(string name, string title, string description, int price) where T : DABuyableItem
        {
            T item = ScriptableObject.CreateInstance<T>();
            item.name = name;
            item.itemNameTerm = ContractsData.Term("Shop/" + name, title);
            item.itemDescriptionTerm = ContractsData.Term("Shop/" + name + "_Desc", description);
            BuyableItem.ItemPrice cost = new BuyableItem.ItemPrice { currencyType = CollectibleType.GOLD };
            cost.costHandle.defaultValue = price;
            item.price.Add(cost);
            return item;
        }

        /// <summary>ManaGain of mana for the buyer.</summary>
        private static AddManaGameAction Mana()
        {
            AddManaGameAction mana = ScriptableObject.CreateInstance<AddManaGameAction>();
            mana.target = AddManaGameAction.ETarget.FIRST_PLAYER;
            mana.manaToAdd = ManaGain;
            return mana;
        }

        /// <summary>The rest attack's gauge filled.</summary>
        private static AddRestAtkGameAction Frenzy()
        {
            AddRestAtkGameAction frenzy = ScriptableObject.CreateInstance<AddRestAtkGameAction>();
            frenzy.increaseRestValue = 100f;
            return frenzy;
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
            CurseGiverInputBehaviour giver = Npc<CurseGiverInputBehaviour, CurseGiverData>("CurseGiver", position);
            giver.animator = giver.gameObject.AddComponent<Animator>();
            giver.onGPEAppear = new GameAction[0];
            giver.onTriggerActions = new GameAction[0];
            giver.onCloseMenu = new GameAction[0];
            giver.onTakeCurse = new GameAction[0];
            giver.onTakeCurseWithMalus = new GameAction[0];
            giver.gameObject.SetActive(true);
            return giver;
        }

        /// <summary>The forge: interacting opens the pause menu's forge on its upgrade panel.</summary>
        public static ForgeInputBehaviour Forge(Vector3 position)
        {
            ForgeInputBehaviour forge = Npc<ForgeInputBehaviour, ForgeInputData>("Forge", position);
            forge.ChildObjectOnClosed = new GameObject[0];
            forge.gameObject.SetActive(true);
            return forge;
        }

        /// <summary>An interactable whose menu is the pause menu's, asleep for its parts to be set.</summary>
        private static T Npc<T, TData>(string name, Vector3 position) where T : GameplayNPC<TData> where TData : GameplayNPCData
        {
            InputListener listener = WorldElements.Interactable(name, position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            T npc = root.AddComponent<T>();
            TData data = ScriptableObject.CreateInstance<TData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "PauseMenu";
            typeof(GameplayNPC<TData>).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(npc, data);
            npc.inputListener = listener;
            return npc;
        }

        /// <summary>A container of souls that breaks at the first hit and drops two good souls.</summary>
        private static SoulContainerManager SoulContainer(Vector3 position)
        {
            GameObject root = new GameObject("SoulContainer", typeof(BoxCollider2D));
            root.SetActive(false);
            root.transform.position = position;
            root.GetComponent<BoxCollider2D>().size = new Vector2(1f, 1.5f);
            root.GetComponent<BoxCollider2D>().offset = new Vector2(0f, 0.75f);
            // Hit, but walked through.
            root.GetComponent<BoxCollider2D>().isTrigger = true;
            root.AddComponent<MagicCustomController>().controllerType = "GPE";
            GenericHealthManagerData life = ScriptableObject.CreateInstance<GenericHealthManagerData>();
            life.maxLifeHandle.defaultValue = 1f;
            root.AddComponent<ClassicHealthManager>().allData.SetDefaultData(life);
            root.AddComponent<SimpleDeathManager>();
            root.AddComponent<DamageReceiver>();
            SoulContainerManager container = root.AddComponent<SoulContainerManager>();
            container.allVisual = new[] { FirstScene.UI("Souls", root.transform) };
            container.hitFX = new[] { FirstScene.UI("HitFX", root.transform) };
            SpawnFxAction text = ScriptableObject.CreateInstance<SpawnFxAction>();
            text.fxToSpawn = FeedbackText();
            text.offset = new Vector3(0f, 1.5f, 0f);
            container.onHitAction = new GameAction[] { text };
            container.lootOnDeath = ScriptableObject.CreateInstance<SpawnSoulsAction>();
            container.lootOnDeath.soulType = (int)ElementID.PRISM;
            container.lootOnDeath.useSpecificPrefab = true;
            container.lootOnDeath.specificPrefab = new MagicAsset(EconomyScene.GoodSoulKey);
            SpawnSoulsAction.ChanceToLootBadSoul drop = new SpawnSoulsAction.ChanceToLootBadSoul { chance = 1f };
            drop.valueToDropHandle.defaultValue = 2;
            container.lootOnDeath.chancesOfLoot.Add(drop);
            // Its shell breaks in two parts at the hit, and its colliders go.
            Magic.Visual.DestroyableVisual shell = root.AddComponent<Magic.Visual.DestroyableVisual>();
            shell.parts.Add(FirstScene.UI("ShellLeft", root.transform));
            shell.parts.Add(FirstScene.UI("ShellRight", root.transform));
            GoodSoulsVisualBehavior visual = root.AddComponent<GoodSoulsVisualBehavior>();
            visual.numberOfPartPerHit = new[] { 2 };
            visual.allColliders = FirstScene.UI("Colliders", root.transform);
            root.SetActive(true);
            return container;
        }

        /// <summary>The pooled text that pops up from what was hit and drifts away, registered under its name.</summary>
        private static MagicAsset FeedbackText()
        {
            const string key = "FeedbackText";
            if (ResourceLoader.Load(new MagicAsset(key)) == null)
            {
                GameObject root = new GameObject(key);
                root.SetActive(false);
                DAFeedbackTextBehaviour feedback = root.AddComponent<DAFeedbackTextBehaviour>();
                feedback.artTransform = FirstScene.Text("Text", root.transform).transform;
                feedback.artTransform.gameObject.AddComponent<I2.Loc.Localize>().Term = ContractsData.Term("Feedback/Hit", "Crack!");
                feedback.data = ScriptableObject.CreateInstance<DAFeedbackTextData>();
                feedback.data.moveCurse = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                Object.DontDestroyOnLoad(root);
                Addressables.Register(key, root);
            }
            return new MagicAsset(key);
        }

        /// <summary>The soul counter's display on the room's wall: a digit for each of its nine places.</summary>
        private static void SoulCounter(Transform room, Vector3 position)
        {
            GameObject root = FirstScene.UI("SoulCounter", room);
            root.SetActive(false);
            root.transform.position = position;
            SoulCounterUI counter = root.AddComponent<SoulCounterUI>();
            counter.onMaxCounter = new GameAction[0];
            for (int i = 0; i < 9; i++)
            {
                SoulCounterNumberUI digit = FirstScene.UI("Digit" + i, root.transform).AddComponent<SoulCounterNumberUI>();
                digit.counterNumber = FirstScene.Text("Number", digit.transform);
                // As the counter's last digits start.
                digit.counterNumber.text = "0";
                counter.counterNumbers.Add(digit);
            }
            root.SetActive(true);
        }

        /// <summary>
        /// The soul counter data's event: each run started sets the counter's pace by the count of
        /// runs (faster from the third) and adds a thousand souls.
        /// </summary>
        public static void SoulCounterEvents(SoulCounterManagerData data)
        {
            SoulCounterSetPeriodDependingOnAmountOfRunsGameAction pace = ScriptableObject.CreateInstance<SoulCounterSetPeriodDependingOnAmountOfRunsGameAction>();
            pace.runAmountBeforeBoost = 3;
            pace.base_MinPeriod = 2;
            pace.base_MaxPeriod = 10;
            pace.boost_MinPeriod = 1;
            pace.boost_MaxPeriod = 5;
            UpdateSoulCounterManagerAction add = ScriptableObject.CreateInstance<UpdateSoulCounterManagerAction>();
            add.value = 1000;
            add.setNumber = true;
            add.setNumberBehavior = UpdateSoulCounterManagerAction.EBehavior.INCREASE;
            data.events.Add(new SoulCounterManagerData.Event
            {
                gameRunEvent = new GameRunEventToListen { eventName = nameof(DA_StartRunGameRunEvent) },
                actionsOnEvent = new List<GameAction> { pace, add },
            });
        }

        /// <summary>A weapon pickup lying on the floor, giving the weapon when taken; a root of the room's scene, as a pickable finds its parts from its root.</summary>
        private static void LyingWeapon(Vector3 position, Flag weapon)
        {
            GameObject pickup = PoolManager.InstantiateAtPos(EconomyMore.WeaponPickup(), position).Item1;
            pickup.GetComponent<WeaponCollectibleBehavior>().SetWeaponToGiveInfo(new PlayerMeleeFightComponent.WeaponInfo { weaponFlag = weapon });
            pickup.SetActive(true);
        }
    }
}
