/*
 * Builds world objects for anima and weapons. The fountain and the chest are made fresh on each
 * call, inactive during wiring and then activated. The weapon giver and weapon pickup are shared
 * templates, made once when their key loads nothing, kept across scene loads and returned as
 * MagicAsset references. The chest and the giver both refer to the pickup template, so asking for
 * either registers it first. Their settings live in ScriptableObject instances created at runtime.
 */
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Host
{
    /// <summary>
    /// Room objects of anima and loot: the anima fountain that sells a charge, the
    /// weapon lying in the world, the weapon chest and the reward that drops a weapon.
    /// </summary>
    public static class EconomyMore
    {
        /// <summary>
        /// Address keys of the two shared templates.
        /// </summary>
        public const string WeaponPickupKey = "WeaponPickup";
        public const string WeaponGiverKey = "WeaponGiver";

        /// <summary>A fountain whose use, paid in the main currency, gives charges of anima.</summary>
        public static GPEAnimaFountainBehaviour Fountain(Vector3 position, int startingPrice, int priceIncrease, int anima)
        {
            // The interactable's listener sits under the fountain's root, which is kept inactive
            // while it is wired.
            InputListener listener = WorldElements.Interactable("AnimaFountain", position);
            GameObject root = listener.transform.parent.gameObject;
            root.SetActive(false);
            // Each buy runs this action, giving `anima` charges with chanceToLoot set to 100; both
            // spawn callbacks are empty.
            AddAnimaAction gain = ScriptableObject.CreateInstance<AddAnimaAction>();
            gain.animaAmount = anima;
            gain.chanceToLoot = 100f;
            gain.onAnimaSpawn = new GameAction[0];
            gain.onRareAnimaSpawn = new GameAction[0];
            GPEAnimaFountainBehaviour fountain = root.AddComponent<GPEAnimaFountainBehaviour>();
            fountain.inputListener = listener;
            fountain.data = ScriptableObject.CreateInstance<GPEAnimaFountainData>();
            // The starting price and its increase come from the caller.
            fountain.data.startingPrice = startingPrice;
            fountain.data.priceIncrease = priceIncrease;
            fountain.data.toDoOnBuy = new GameAction[] { gain };
            fountain.data.toDoOnBuyAfterTimer = new GameAction[0];
            fountain.data.toDoOnCannotBuy = new GameAction[0];
            // The fountain shows its price on one text and again on the info panel's own text.
            fountain.priceText = FirstScene.UI("Price", root.transform).AddComponent<TextMeshProUGUI>();
            fountain.infoUI = FirstScene.Module<AnimaFountainInfoUI>("FountainInfo", root.transform);
            fountain.infoUI.anim = fountain.infoUI.gameObject.AddComponent<Animator>();
            fountain.infoUI.price = FirstScene.UI("InfoPrice", fountain.infoUI.transform).AddComponent<TextMeshProUGUI>();
            root.SetActive(true);
            return fountain;
        }

        /// <summary>
        /// A weapon chest, hit and walked through: broken, it opens on the weapon, which Interact
        /// near it then equips; a weapon it replaces is left on the floor as a pickup.
        /// </summary>
        public static UnlockComboTrigger WeaponChest(Vector3 position, Flag weapon, float life)
        {
            GameObject root = new GameObject("WeaponChest");
            root.SetActive(false);
            root.transform.position = position;
            // The chest has a "GPE" controller and its own health data, taken from `life`, plus a
            // DeathManager.
            root.AddComponent<MagicCustomController>().controllerType = "GPE";
            GenericHealthManagerData lifeData = ScriptableObject.CreateInstance<GenericHealthManagerData>();
            lifeData.maxLifeHandle.defaultValue = life;
            ClassicHealthManager health = root.AddComponent<ClassicHealthManager>();
            health.allData.SetDefaultData(lifeData);
            root.AddComponent<DeathManager>();
            GameObject body = new GameObject("Body");
            body.transform.SetParent(root.transform, false);
            // A 1 by 1 trigger offset up by 0.5, so it spans local y 0 to 1 and rests on the
            // root's position; DamageReceiver takes the hits on it.
            BoxCollider2D box = body.AddComponent<BoxCollider2D>();
            box.size = new Vector2(1f, 1f);
            box.offset = new Vector2(0f, 0.5f);
            box.isTrigger = true;
            body.AddComponent<DamageReceiver>();
            // A separate ItemTrigger child holds the Interact listener and its input icon.
            GameObject open = new GameObject("ItemTrigger");
            open.transform.SetParent(root.transform, false);
            InputListener listener = open.AddComponent<InputListener>();
            listener.inputType = DA_InputType.Interact;
            listener.inputIcon = new GameObject("InputIcon");
            listener.inputIcon.transform.SetParent(open.transform, false);

            UnlockComboTrigger chest = root.AddComponent<UnlockComboTrigger>();
            // Manual selection with the single flag passed in, so the chest always holds that
            // weapon.
            chest.flagSelectionType = UnlockFlagTrigger.FlagSelectionType.Manual;
            chest.flags.Add(weapon);
            chest.health = health;
            chest.damageReceiver = body;
            chest.itemTrigger = open;
            chest.listerner = listener;
            chest.animatorToActivate = new[] { EconomyExtras.Animation(root).animator };
            // The ground pickup template is fetched (and registered if needed) and spawned under
            // the chest's root.
            chest.groundGPE = WeaponPickup();
            chest.groundGPESpawnParent = root.transform;
            chest.data = ScriptableObject.CreateInstance<UnlockComboTriggerData>();
            chest.data.toDoOnBreak = new GameAction[0];
            chest.data.toDoOnSwitch = new GameAction[0];
            chest.data.toDoOnClose = new GameAction[0];
            // Only a weapon change sends the equip run event; breaking, switching and closing run
            // nothing.
            chest.data.toDoOnChange = new GameAction[] { RunAchievements.Send<EquipWeaponGameRunEventCreator>() };
            root.SetActive(true);
            return chest;
        }

        /// <summary>
        /// The pooled reward that drops the weapon pickup, registered under WeaponGiverKey: its
        /// weapon is drawn from the spells by the arena's index.
        /// </summary>
        public static MagicAsset WeaponGiver()
        {
            // Built only once per key: a later call finds the registered asset and returns just a
            // reference.
            if (ResourceLoader.Load(new MagicAsset(WeaponGiverKey)) == null)
            {
                GameObject root = new GameObject(WeaponGiverKey);
                root.SetActive(false);
                root.AddComponent<MagicCustomController>();
                RandomFlagBehaviour flags = root.AddComponent<RandomFlagBehaviour>();
                RandomList spells = ScriptableObject.CreateInstance<RandomList>();
                // WeaponFlags is called before Spells is read, and its return value is not used.
                ProgressionData.WeaponFlags();
                // Each spell with its weapon tag, so the weapon odds weigh it.
                foreach (Flag spell in ProgressionData.Spells)
                {
                    // Each flag is tagged with its own name.
                    spells.allAssets.allAssets.Add(new FlagAndWeight { flag = spell, randomListTags = { spell.name } });
                }
                flags.lootData.SetDefaultData(spells);
                // The giver drops the shared pickup template.
                root.AddComponent<GPESimpleWeaponGiver>().weaponCollectiblePrefab = WeaponPickup();
                Object.DontDestroyOnLoad(root);
                // Registration comes after DontDestroyOnLoad, so the template is kept before it
                // can be loaded by key.
                Addressables.Register(WeaponGiverKey, root);
            }
            return new MagicAsset(WeaponGiverKey);
        }

        /// <summary>
        /// The pooled weapon pickup, registered under WeaponPickupKey: taken by pressing interact
        /// near it; whoever spawns it gives it its weapon.
        /// </summary>
        public static MagicAsset WeaponPickup()
        {
            // As with the giver, the template is made only when nothing loads under its key.
            if (ResourceLoader.Load(new MagicAsset(WeaponPickupKey)) == null)
            {
                GameObject root = new GameObject(WeaponPickupKey);
                root.SetActive(false);
                // A 0.6 by 0.6 collider with a "Pickable" controller; gravity, ground movement,
                // ground check and ejection let it fall and be thrown.
                root.AddComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
                root.AddComponent<MagicCustomController>().controllerType = "Pickable";
                EconomyExtras.Animation(root);
                GenericGravityHandler gravity = root.AddComponent<GenericGravityHandler>();
                GroundControllerMovement movement = root.AddComponent<GroundControllerMovement>();
                movement.allData.SetDefaultData(ScriptableObject.CreateInstance<ControllerMovementData>());
                GroundCheck ground = root.AddComponent<GroundCheck>();
                EjectionManager ejection = root.AddComponent<EjectionManager>();
                GameObject zone = new GameObject("InputListener");
                zone.transform.SetParent(root.transform, false);
                InputListener listener = zone.AddComponent<InputListener>();
                listener.inputType = DA_InputType.Interact;
                listener.inputIcon = new GameObject("InputIcon");
                listener.inputIcon.transform.SetParent(zone.transform, false);
                // The input icon starts hidden under an Interact listener on its own child.
                listener.inputIcon.SetActive(false);

                WeaponCollectibleBehavior weapon = root.AddComponent<WeaponCollectibleBehavior>();
                weapon.data = ScriptableObject.CreateInstance<WeaponCollectibleData>();
                weapon.data.name = WeaponPickupKey;
                // INTERACTABLE pickup type, with an empty EjectionData; the same equip event is
                // added to its closing actions.
                weapon.data.pickUpType = PickableObjectData.EPickUpType.INTERACTABLE;
                weapon.data.ejectionOnTakeData = new EjectionData();
                weapon.data.toDoOnClose.Add(RunAchievements.Send<EquipWeaponGameRunEventCreator>());
                weapon.listenerTrigger = listener;
                weapon.ejectionManager = ejection;
                weapon.groundCheck = ground;
                weapon.gravityHandler = gravity;
                weapon.movement = movement;
                // Two pickups lying on each other push apart.
                OverlapTriggerBehavior overlap = root.AddComponent<OverlapTriggerBehavior>();
                overlap.movement = movement;
                // The overlap behaviour uses the pickup's ground movement with a fresh, default
                // data instance.
                overlap.data = ScriptableObject.CreateInstance<OverlapTriggerData>();
                Object.DontDestroyOnLoad(root);
                Addressables.Register(WeaponPickupKey, root);
            }
            return new MagicAsset(WeaponPickupKey);
        }
    }
}
