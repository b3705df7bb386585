/*
 * Builds the lobby's run entry: the two run contracts and the gift contract, the data the
 * before-elevator manager draws them from, and the elevator scene with its kiosk and contract
 * menu. The contracts and `Gift` live in static state, so the first `Register` call creates them
 * and every later call reuses the same instances. Each later call only re-adds them to the save
 * database if they are missing and gives the manager fresh data. `Build` then lays out the
 * elevator, the kiosk and the menu through `Menu`, `Card`, `WeaponFeedback` and `Prefab`. `Menu`
 * makes one card per entry of `Contracts`, so `Register` has to fill `Contracts` before `Build`
 * runs; otherwise the menu gets no cards.
 */
using System.Collections.Generic;
using I2.Loc;
using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The lobby's way into a run as its scene holds it: the elevator to the run's first level and,
    /// before it, the kiosk where the run's contracts are picked (one at least, two at most);
    /// validating them with Pause sends the player into the elevator. The contracts are the first
    /// scene's data of the before-elevator manager.
    /// </summary>
    public static class LobbyElevator
    {
        /// <summary>The contracts offered: one of each list a pick.</summary>
        public static List<BeforeElevatorContractData> Contracts { get; } = new List<BeforeElevatorContractData>();
        /// <summary>
        /// Stays null until the first `Register` call creates it; every later call reuses that same
        /// instance.
        /// </summary>
        public static BeforeElevatorContractData Gift { get; private set; }
        /// <summary>
        /// Used as both the gold action's value and the "+25 gold" card text, so changing it
        /// changes both.
        /// </summary>
        public const int GoldEffect = 25;
        /// <summary>
        /// Used as both the max-life modifier's value and its "+20 life" texts.
        /// </summary>
        public const float LifeEffect = 20f;
        /// <summary>
        /// The key under which `Prefab` looks up and registers the flying sign asset.
        /// </summary>
        public const string MovingSignKey = "MovingWeaponSign";
        public const string WeaponVisualKey = "WeaponVisual";

        /// <summary>Gives the before-elevator manager its data: two lists of one contract each; a reroll costs 50 gold.</summary>
        public static void Register(GameObject managers)
        {
            // Only the first call creates the objects. The static list keeps them, so later calls
            // hand the same instances to the save database and the new manager data.
            if (Contracts.Count == 0)
            {
                for (int i = 0; i < 2; i++)
                {
                    BeforeElevatorContractData contract = ScriptableObject.CreateInstance<BeforeElevatorContractData>();
                    contract.name = "RunContract" + i;
                    // The guid is the asset name, so it is "RunContract0" and "RunContract1".
                    ContractsData.Set(contract, "guid", contract.name);
                    ContractsData.Set(contract, "hasQuest", false);
                    // A bare effects object; `Effects` below overwrites it for both contracts.
                    ContractsData.Set(contract, "effects", ScriptableObject.CreateInstance<BeforeElevatorContractEffectData>());
                    // For i = 1 the key is "BeforeElevator/RunContract1" and the text is "Contract
                    // 1".
                    ContractsData.Set(contract, "contractLocKey", ContractsData.Term("BeforeElevator/" + contract.name, "Contract " + i));
                    Contracts.Add(contract);
                }
                // Reads indices 0 and 1, so it relies on the loop above having made exactly two
                // contracts.
                Effects(Contracts[0], Contracts[1]);
                // The contract that takes the first offer's place while a weapon is to be gifted: it gives that weapon.
                Gift = ScriptableObject.CreateInstance<BeforeElevatorContractData>();
                Gift.name = "GiftContract";
                ContractsData.Set(Gift, "guid", Gift.name);
                ContractsData.Set(Gift, "hasQuest", false);
                ContractsData.Set(Gift, "contractLocKey", ContractsData.Term("BeforeElevator/" + Gift.name, "Gift"));
                GiveGiftWeaponInstantEffectData gift = Effect<GiveGiftWeaponInstantEffectData>("Gift", "The gifted weapon");
                // The card's description and its text use the same term.
                gift.descriptionTerm = gift.uiTextTerm;
                ContractsData.Set(Gift, "effects", OnTake(gift));
            }
            // The `Contains` checks keep repeated `Register` calls from adding the same object to
            // the saved list twice.
            if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(Gift))
            {
                ScriptableSaveDatabase.Instance.savedObjects.Add(Gift);
            }
            foreach (BeforeElevatorContractData contract in Contracts)
            {
                if (!ScriptableSaveDatabase.Instance.savedObjects.Contains(contract))
                {
                    ScriptableSaveDatabase.Instance.savedObjects.Add(contract);
                }
            }
            // A new data object on every call, all of them referencing the shared contracts.
            BeforeElevatorData data = ScriptableObject.CreateInstance<BeforeElevatorData>();
            List<RandomListContainer> lists = new List<RandomListContainer>();
            foreach (BeforeElevatorContractData contract in Contracts)
            {
                // Each contract gets its own list with itself as the only entry. The lists keep
                // the order of `Contracts`, so list 0 holds "RunContract0".
                RandomList list = ScriptableObject.CreateInstance<RandomList>();
                list.allAssets.allAssets.Add(new BE_ContractAndWeight { item = contract });
                lists.Add(new RandomListContainer { randomL = list });
            }
            ContractsData.Set(data, "possiblesQuestsByDifficulty", lists);
            ContractsData.Set(data, "giftWeaponContract", Gift);
            // `managers` must carry a `BeforeElevatorManager`; if `GetComponent` finds none, this
            // assignment throws.
            managers.GetComponent<BeforeElevatorManager>().data = data;
        }

        /// <summary>
        /// The contracts' effects when taken: the first's drawn from its list (a gain of gold);
        /// the second gives the second spell, and its quest's effect, applied on take too, more life.
        /// </summary>
        private static void Effects(BeforeElevatorContractData first, BeforeElevatorContractData second)
        {
            // A collectible change of +25 gold, run as the bonus effect's start action.
            ChangeCollectibleAction gold = ScriptableObject.CreateInstance<ChangeCollectibleAction>();
            gold.collectibleType = CollectibleType.GOLD;
            gold.value = GoldEffect;
            GameActionInstantEffectData bonus = Effect<GameActionInstantEffectData>("Gold", "+" + GoldEffect + " gold");
            bonus.onStartEffectsActions.Add(gold);
            BeforeElevatorContractEffectData drawn = ScriptableObject.CreateInstance<BeforeElevatorContractEffectData>();
            // On take, the effect comes from the random list set below, whose only entry is the
            // gold bonus.
            ContractsData.Set(drawn, "onTakeEffectType", BeforeElevatorContractEffectData.EEffectType.RANDOM_LIST);
            RandomList list = ScriptableObject.CreateInstance<RandomList>();
            list.allAssets.allAssets.Add(new BE_ContractEffectAndWeight { item = bonus });
            ContractsData.Set(drawn, "onTakeEffectsRandomList", new RandomListContainer { randomL = list });
            ContractsData.Set(first, "effects", drawn);

            ProgressionData.WeaponFlags();
            GiveWeaponInstantEffectData spell = Effect<GiveWeaponInstantEffectData>("Spell", "A spell");
            // `Spells` has to hold at least two entries; index 1 is the second one.
            spell.weaponToGive = ProgressionData.Spells[1];
            spell.descriptionTerm = spell.uiTextTerm;
            GlobalModifierInstantEffectData life = Effect<GlobalModifierInstantEffectData>("Life", "+" + LifeEffect + " life");
            life.globalModifier = ScriptableObject.CreateInstance<GlobalDataModifier>();
            life.globalModifier.description = "+" + LifeEffect + " life";
            // Targets the variable by its path string, and the modifier's float value becomes 20.
            GlobalDataModifier.VariableModifier maxLife = new GlobalDataModifier.VariableModifier { touchedVariable = "GenericHealthManagerData/Max Life" };
            maxLife.floatVariable.value = LifeEffect;
            life.globalModifier.modifiers.Add(maxLife);
            // The spell is given on take. Because `applyQuestEffectsOnTake` is set, the life
            // modifier, which is the quest effect, is also applied when the contract is taken.
            BeforeElevatorContractEffectData both = OnTake(spell);
            ContractsData.Set(both, "onQuestEffectData", life);
            ContractsData.Set(both, "applyQuestEffectsOnTake", true);
            ContractsData.Set(second, "effects", both);
        }

        /// <summary>
        /// Wraps one instant effect as the on-take effect of a new effect-data object. It serves
        /// both the spell and the gift.
        /// </summary>
        private static BeforeElevatorContractEffectData OnTake(InstantEffectData effect)
        {
            BeforeElevatorContractEffectData effects = ScriptableObject.CreateInstance<BeforeElevatorContractEffectData>();
            ContractsData.Set(effects, "onTakeEffectData", effect);
            return effects;
        }

        /// <summary>An effect shown on its card as a text.</summary>
        private static T Effect<T>(string name, string text) where T : InstantEffectData
        {
            T effect = ScriptableObject.CreateInstance<T>();
            effect.name = name;
            // The guid comes from the name ("Effect_Gold", "Effect_Spell", "Effect_Life",
            // "Effect_Gift"), so each call needs a distinct name to keep guids apart.
            ContractsData.Set(effect, "guid", "Effect_" + name);
            effect.uiType = InstantEffectData.EUIType.Text;
            // For "Gold" the key is "BeforeElevator/Effect_Gold" and the text is "+25 gold".
            effect.uiTextTerm = ContractsData.Term("BeforeElevator/Effect_" + name, text);
            return effect;
        }

        /// <summary>The elevator at x and its kiosk four steps before it.</summary>
        public static void Build(Transform room, float x)
        {
            LevelTransitionBehaviour elevator = RunFlowElevator.Build(room, new Vector3(x, 0f, 0f));
            elevator.transitionType = LevelTransitionBehaviour.TransitionType.FirstLevel;
            // The elevator is entered through its kiosk only.
            elevator.listerner.enabled = false;

            // The kiosk stands at x - 4 on the same line; for x = 10 that puts it at (6, 0, 0).
            GameObject root = WorldDialogs.TalkingNpc("BeforeElevatorGPE", new Vector3(x - 4f, 0f, 0f), NPCDialogManagerBehaviour.ActivationType.GameplayNPC).gameObject;
            BeforeElevatorGPE kiosk = root.AddComponent<BeforeElevatorGPE>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            // Both module names are empty strings.
            data.nearUiModuleName = "";
            data.menuModuleName = "";
            // The data is set by field name through `ContractsData.Set`, not through a public
            // member.
            ContractsData.Set(kiosk, "data", data);
            kiosk.inputListener = root.GetComponentInChildren<InputListener>();
            kiosk.dialogManagerBehaviour = root.GetComponent<NPCDialogManagerBehaviour>();
            kiosk.levelTransitionBehaviour = elevator;
            kiosk.influenceTarget = root.AddComponent<LockCameraActivable>();
            kiosk.animator = root.AddComponent<Animator>();
            // The menu's canvas is a child of the kiosk root.
            kiosk.beforeElevatorUI = Menu(FirstScene.UI("BeforeElevatorCanvas", root.transform, typeof(Canvas)).transform);
            // The root is activated last, after every reference on the kiosk has been assigned.
            root.SetActive(true);
        }

        private static BeforeElevatorUI Menu(Transform canvas)
        {
            GameObject go = FirstScene.UI("BeforeElevatorUI", canvas);
            go.SetActive(false);
            BeforeElevatorUI menu = go.AddComponent<BeforeElevatorUI>();
            menu.moduleName = "BeforeElevatorUI";
            menu.timerTerm = ContractsData.Term("BeforeElevator/Timer", "{0}");
            menu.nbValidatedContractsTerm = ContractsData.Term("BeforeElevator/Validated", "{0}/{1}");
            menu.cancelTerm = ContractsData.Term("BeforeElevator/Cancel", "Cancel");
            menu.goBackTerm = ContractsData.Term("BeforeElevator/GoBack", "Go back");
            menu.goBackText = FirstScene.UI("GoBack", go.transform).AddComponent<Localize>();
            menu.proposedContractsParent = FirstScene.UI("Proposed", go.transform);
            GameObject validated = FirstScene.UI("Validated", go.transform);
            // Each contract gets one proposed card and one validated card. Only the proposed
            // cards' buttons take part in navigation.
            Button[] buttons = new Button[Contracts.Count];
            for (int i = 0; i < Contracts.Count; i++)
            {
                menu.proposedContractsUI.Add(Card("Proposed" + i, menu.proposedContractsParent.transform));
                buttons[i] = menu.proposedContractsUI[i].GetComponent<Button>();
                menu.validatedContractsUI.Add(Card("Validated" + i, validated.transform));
            }
            for (int i = 0; i < buttons.Length; i++)
            {
                // Left and right wrap around. With two buttons, i = 0 gives left = (0 + 1) % 2 = 1
                // and right = 1; i = 1 gives left and right both 0.
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnLeft = buttons[(i + buttons.Length - 1) % buttons.Length];
                navigation.selectOnRight = buttons[(i + 1) % buttons.Length];
                buttons[i].navigation = navigation;
            }
            // Waits one second before closing the menu once every contract is validated.
            menu.timeBeforeCloseMenuOnContractAll = 1f;
            DeathAndBoss.Filled(menu);
            // Inactive until shown and again once hidden: its Update reads the pad unchecked.
            menu.destroyDisableAfterTime = 0.01f;
            return menu;
        }

        /// <summary>
        /// A card's weapon feedback, shown when its contract gives a weapon: a sign of the weapon's
        /// rarity appears, flies to the HUD's slot of the weapon, then the weapon shows on the player.
        /// </summary>
        private static BEWeaponStaticFeedbackUI WeaponFeedback(Transform card)
        {
            // The Animator added here is the one the appear animation drives below.
            GameObject go = FirstScene.UI("WeaponFeedback", card, typeof(Animator));
            go.SetActive(false);
            BEWeaponStaticFeedbackUI feedback = go.AddComponent<BEWeaponStaticFeedbackUI>();
            feedback.container = FirstScene.UI("Container", go.transform);
            feedback.signImage = FirstScene.UI("Sign", feedback.container.transform).AddComponent<Image>();
            feedback.data = ScriptableObject.CreateInstance<BEWeaponStaticFeedbackUIData>();
            feedback.data.isTravelling = true;
            feedback.data.rarityColor.AddRange(new[] { Color.white, Color.green, Color.blue, Color.red, Color.yellow });
            // `Prefab` builds both assets only once, even though every card's feedback calls it.
            feedback.data.movingObjectUI = Prefab(MovingSignKey, MovingSign);
            feedback.data.vfxWeapon = Prefab(WeaponVisualKey, WeaponVisual);
            UIAppearAnimation appear = go.AddComponent<UIAppearAnimation>();
            appear.animator = go.GetComponent<Animator>();
            // `nameof` keeps the event name matching the method if the method is renamed.
            appear.endEvent = nameof(BEWeaponStaticFeedbackUI.OnAppearAnimFinished);
            return feedback;
        }

        /// <summary>The sign that flies across the screen.</summary>
        private static void MovingSign(GameObject root)
        {
            MovingObjectUI moving = root.AddComponent<MovingObjectUI>();
            moving.toMove = root.GetComponent<RectTransform>();
            moving.data = ScriptableObject.CreateInstance<MovingObjectUIData>();
            // A flat speed curve of 1 over the time range 0 to 1.
            moving.data.speedOverTime = AnimationCurve.Constant(0f, 1f, 1f);
        }

        /// <summary>The weapon shown on the player, its icon and its effect's holder.</summary>
        private static void WeaponVisual(GameObject root)
        {
            WeaponVisualBehavior visual = root.AddComponent<WeaponVisualBehavior>();
            visual.weaponImage = FirstScene.UI("Weapon", root.transform).AddComponent<SpriteRenderer>();
            visual.finalVFXHolder = new WeaponVisualBehavior.VFXHolder { holder = FirstScene.UI("VFX", root.transform) };
            // The VFX holder starts hidden.
            visual.finalVFXHolder.holder.SetActive(false);
        }

        /// <summary>A pooled asset registered under its key, built once.</summary>
        private static MagicAsset Prefab(string key, System.Action<GameObject> build)
        {
            // The first call with a key builds the object and registers it. Later calls find it
            // already loaded and only return a new `MagicAsset` naming the same key.
            if (ResourceLoader.Load(new MagicAsset(key)) == null)
            {
                // The object has no parent, and it stays inactive while `build` adds its
                // components.
                GameObject root = FirstScene.UI(key, null);
                root.SetActive(false);
                build(root);
                // Kept across scene loads so the registered asset outlives the scene that built
                // it.
                Object.DontDestroyOnLoad(root);
                Addressables.Register(key, root);
            }
            return new MagicAsset(key);
        }

        /// <summary>A contract card: clicking plays its choice clip, whose end hands the choice to the menu.</summary>
        private static BeforeElevatorContractUI Card(string name, Transform parent)
        {
            GameObject go = FirstScene.UI(name, parent, typeof(Animator));
            BeforeElevatorContractUI card = go.AddComponent<BeforeElevatorContractUI>();
            card.animator = go.GetComponent<Animator>();
            // Both effect areas get children with the same three names under the same card.
            foreach (BeforeElevatorContractUI.InstantEffectUI effect in new[] { card.instantEffectUI, card.questEffectUI })
            {
                effect.textEffect = FirstScene.Text("Effect", go.transform);
                effect.imageEffect = FirstScene.UI("EffectImage", go.transform).AddComponent<Image>();
                effect.bigImageEffect = FirstScene.UI("BigImage", go.transform).AddComponent<Image>();
            }
            // Only the instant effect area gets the weapon feedback.
            card.instantEffectUI.weaponFeedbackUI = WeaponFeedback(go.transform);
            Button button = go.AddComponent<Button>();
            button.onClick.AddListener(card.OnClick);
            // Hooks the card's selection and deselection handlers.
            WeaponsSelection.On(card, card.OnSelected, card.OnUnselected);
            UIStateAnimation choose = go.AddComponent<UIStateAnimation>();
            choose.animator = card.animator;
            // The animator parameter and the state are both named "Choosed". When the state ends,
            // it calls `OnChoosedAnimationDone` by name.
            choose.parameter = "Choosed";
            choose.state = "Choosed";
            choose.endEvent = nameof(BeforeElevatorContractUI.OnChoosedAnimationDone);
            return DeathAndBoss.Filled(card);
        }
    }
}
