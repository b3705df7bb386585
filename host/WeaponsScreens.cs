using System.Collections.Generic;
using System.Linq;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The weapon and curse screens as the first scene's canvas holds them: the forge and the curse
    /// tree as pause menu tabs (the forge with its transformation tree, the curse tree with its card
    /// panel), the swap menu, the recycle menu and the scythe choice.
    /// </summary>
    public static class WeaponsScreens
    {
        /// <summary>Nodes of the transformation tree: the chosen scythe's three levels and two levels of two others.</summary>
        public const int TransformNodes = 7;
        /// <summary>
        /// A card for each node the curse tree can hold open at once, which the card panel shows
        /// all: a branch's main path of six nodes and four more (the generation's defaults) opens
        /// at most its next main node and a sub-branch off each of its four middle nodes.
        /// </summary>
        public const int CurseCards = ProgressionData.BranchCount * 5;

        /// <summary>The collectibles that reroll a curse card and remove a curse, as the cheat console gives them.</summary>
        public const int CurseRemoverType = 3;
        public const int CurseRerollType = 4;

        public static SwapWeaponMenuUI Swap { get; private set; }
        public static RecycleMenuUI Recycle { get; private set; }
        public static ScytheSelectionModuleUI ScytheSelection { get; private set; }

        public static void Build(Transform canvas)
        {
            PauseMenu pause = canvas.GetComponentInChildren<PauseMenu>(true);
            List<PauseMenu.TabInfo> tabs = new List<PauseMenu.TabInfo>(pause.tabList);
            tabs.Add(new PauseMenu.TabInfo { tabText = ContractsData.Term("UI/Pause/Forge", "Forge"), tabModule = Forge(pause) });
            tabs.Add(new PauseMenu.TabInfo { tabText = ContractsData.Term("UI/Pause/Curses", "Curses"), tabModule = Curses(pause) });
            pause.tabList = tabs.ToArray();
            RecyclePrices(ForgeSettings.Instance.weaponRecyclePrices);
            Swap = Activated(Badges(DeathAndBoss.Filled(Inactive<SwapWeaponMenuUI>("SwapWeaponMenu", canvas))));
            Swap.onValidate = new GameAction[] { RunAchievements.Send<EquipWeaponGameRunEventCreator>() };
            Recycle = Activated(RecycleMenu(canvas));
            // Stays inactive until shown: before its first display its input is open.
            ScytheSelection = Scythes(canvas);
        }

        /// <summary>Each weapon panel under the module with a badge for each weapon category: normal, special, mana.</summary>
        public static T Badges<T>(T module) where T : Component
        {
            foreach (WeaponInfoUI info in module.GetComponentsInChildren<WeaponInfoUI>(true))
            {
                info.weaponType = Categories(info.transform);
            }
            foreach (ForgeWeaponUI weapon in module.GetComponentsInChildren<ForgeWeaponUI>(true))
            {
                weapon.weaponType = Categories(weapon.transform);
            }
            return module;
        }

        private static GameObject[] Categories(Transform panel)
        {
            return new[] { FirstScene.UI("Normal", panel), FirstScene.UI("Special", panel), FirstScene.UI("Mana", panel) };
        }

        /// <summary>
        /// Souls for each rarity and level: 5 for a common weapon at level 0, 5 more a level and a
        /// rarity up; the collectibles' icons, souls to curse rerolls.
        /// </summary>
        private static void RecyclePrices(WeaponRecycleData prices)
        {
            List<Sprite> sprites = SingletonSerializedScriptableObject<CollectibleSpritesList>.Instance.collectiblesSprites;
            while (sprites.Count <= System.Math.Max(CollectibleModule.SoulIndex, CurseRerollType))
            {
                sprites.Add(new Sprite { name = "Collectible" + sprites.Count });
            }
            for (int rarity = prices.recyclePriceByRarity.Count; rarity < 4; rarity++)
            {
                WeaponRecycleData.PriceList list = new WeaponRecycleData.PriceList();
                for (int level = 0; level < 3; level++)
                {
                    list.priceList.Add(new WeaponRecycleData.Price { currencyType = CollectibleModule.SoulIndex, currencyValue = 5 * (1 + rarity + level) });
                }
                prices.recyclePriceByRarity.Add(list);
            }
        }

        private static T Inactive<T>(string name, Transform parent) where T : Component
        {
            GameObject go = FirstScene.UI(name, parent);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        private static GameObject Prefab(string name)
        {
            GameObject prefab = FirstScene.UI(name, null);
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            return prefab;
        }

        private static T Activated<T>(T component) where T : Component
        {
            component.gameObject.SetActive(true);
            return component;
        }

        private static DALongPressValidationUI Validation(string name, Transform parent, int input)
        {
            DALongPressValidationUI validation = FirstScene.Module<DALongPressValidationUI>(name, parent);
            validation.input = input;
            validation.fillImage = validation.gameObject.AddComponent<Image>();
            return validation;
        }

        private static ForgeUI Forge(PauseMenu pause)
        {
            ForgeUI forge = Inactive<ForgeUI>("Forge", pause.transform);
            forge.pauseMenu = pause;
            forge.weaponHolderLayoutSpace = new[] { 20f, 10f };
            forge.weaponHolderTransformVertPos = new[] { 0f, 40f };
            forge.upgradePanel = FirstScene.UI("UpgradePanel", forge.transform);
            forge.badSoulValidation = Validation("BadSoulValidation", forge.upgradePanel.transform, DA_InputType.UIXMenuHold);
            // Held, the bar takes a level's price in about a second.
            forge.badSoulfillSpeed = 100f;
            forge.badSoulfillSpeedOverTime = AnimationCurve.Constant(0f, 1f, 1f);
            forge.goodSoulValidation = Validation("GoodSoulValidation", forge.upgradePanel.transform, DA_InputType.ValidateHold);
            forge.transformPanel = FirstScene.UI("TransformPanel", forge.transform);
            forge.transformPanel.SetActive(false);

            ForgeTransformWeaponUI tree = forge.transformPanel.AddComponent<ForgeTransformWeaponUI>();
            tree.forgeUI = forge;
            tree.animator = tree.gameObject.AddComponent<Animator>();
            WeaponsMore.TransformClip(tree);
            tree.goodSoulValidation = Validation("GoodSoulValidation", tree.transform, DA_InputType.ValidateHold);
            tree.nodes = new ForgeWeaponNodeUI[TransformNodes];
            for (int i = 0; i < tree.nodes.Length; i++)
            {
                ForgeWeaponNodeUI node = FirstScene.Module<ForgeWeaponNodeUI>("Node" + i, tree.transform);
                // A column for each scythe of the tree, its levels downwards: the equipped one's three, then two of each other.
                node.transform.localPosition = i < 3 ? new Vector3(0f, -200f * i, 0f) : new Vector3(200f * ((i - 1) / 2), -200f * (2 - i % 2), 0f);
                node.button = node.gameObject.AddComponent<Button>();
                node.levelVisual = new[] { FirstScene.UI("Level1", node.transform), FirstScene.UI("Level2", node.transform), FirstScene.UI("Level3", node.transform) };
                WeaponsSelection.On(DeathAndBoss.Filled(node), node.OnSelectNode, node.UnSelectNode);
                tree.nodes[i] = node;
            }
            DeathAndBoss.Filled(tree);
            DeathAndBoss.Filled(forge);
            tree.onTransformWeapon = new GameAction[] { RunAchievements.Send<TransformScytheGameRunEventCreator>() };
            forge.onLevelUpActions = new GameAction[] { RunAchievements.Send<UpgradeWeaponGameRunEventCreator>() };
            foreach (ForgeWeaponUI weapon in new[] { forge.normalWeapon, forge.specialWeapon, forge.manaWeapon, forge.trashWeapon })
            {
                WeaponsSelection.On(weapon, weapon.Select, weapon.Unselect);
            }
            // A tab is inactive while hidden: its Update and its OnDisable, which ends the upgrade mode, expect it.
            forge.destroyDisableAfterTime = 0.01f;
            Activated(Badges(forge)).gameObject.SetActive(false);
            return forge;
        }

        private static RecycleMenuUI RecycleMenu(Transform canvas)
        {
            RecycleMenuUI menu = Inactive<RecycleMenuUI>("RecycleMenu", canvas);
            foreach (string slot in new[] { "Additional1", "Additional2", "Trash" })
            {
                WeaponRecycleUI ui = FirstScene.Module<WeaponRecycleUI>(slot, menu.transform);
                ui.button = ui.gameObject.AddComponent<Button>();
                ui.button.onClick.AddListener(ui.OnClick);
                ui.animator = ui.gameObject.AddComponent<Animator>();
                UIStateAnimation recycled = ui.gameObject.AddComponent<UIStateAnimation>();
                recycled.animator = ui.animator;
                recycled.parameter = "Recycled";
                recycled.state = "Recycled";
                recycled.endEvent = nameof(WeaponSmallUI.OnAnimFinished);
                WeaponsSelection.On(DeathAndBoss.Filled(ui), ui.OnSelect, ui.OnDeselect);
            }
            menu.additional1weaponRecycle = menu.GetComponentsInChildren<WeaponRecycleUI>(true)[0];
            menu.additional2weaponRecycle = menu.GetComponentsInChildren<WeaponRecycleUI>(true)[1];
            menu.trashWeaponRecycle = menu.GetComponentsInChildren<WeaponRecycleUI>(true)[2];
            menu.trashWeaponRecycle.behaviorOnEmpty = WeaponRecycleUI.EBehaviorOnEmpty.TRASH;
            SpawnSoulsAction souls = ScriptableObject.CreateInstance<SpawnSoulsAction>();
            menu.recycleParams.Add(new RecycleMenuUI.RecycleParams { collectibleType = CollectibleModule.SoulIndex, onRecycleSpawnAction = souls });
            menu.onChooseRecycleWeapon.Add(RunAchievements.Send<RecycleWeaponGameRunEventCreator>());
            return DeathAndBoss.Filled(menu);
        }

        private static ScytheSelectionModuleUI Scythes(Transform canvas)
        {
            ScytheSelectionModuleUI module = Inactive<ScytheSelectionModuleUI>("ScytheSelection", canvas);
            module.data = ScriptableObject.CreateInstance<ScytheSelectionData>();
            // The scythes offered, each as the transformation that the choice equips.
            module.data.weaponRandomList = ScriptableObject.CreateInstance<RandomList>();
            ProgressionData.WeaponFlags();
            foreach (Flag scythe in ProgressionData.Scythes.Skip(1))
            {
                module.data.weaponRandomList.allAssets.allAssets.Add(new WeaponUpgradesList.WeaponTransformationAndWeight { weaponInfo = new WeaponUpgradesList.WeaponTranformInfo { weaponFlag = scythe } });
            }
            // A card for each scythe offered.
            module.weaponsUI = new ScytheSelWeaponDetailUI[module.data.choosableScytheCount.defaultValue];
            for (int i = 0; i < module.weaponsUI.Length; i++)
            {
                module.weaponsUI[i] = DeathAndBoss.Filled(FirstScene.Module<ScytheSelWeaponDetailUI>("Weapon" + i, module.transform));
            }
            // The panel's "Choose" clip, whose end hides the choice.
            module.panelAnimator = module.gameObject.AddComponent<Animator>();
            UIPlayedAnimation choose = module.gameObject.AddComponent<UIPlayedAnimation>();
            choose.animator = module.panelAnimator;
            choose.state = "Choose";
            choose.middleEvent = "";
            choose.endEvent = "OnChooseAnimEnd";
            return DeathAndBoss.Filled(module);
        }

        private static CursesTreeUI Curses(PauseMenu pause)
        {
            CursesTreeUI tree = Inactive<CursesTreeUI>("CursesTree", pause.transform);
            tree.pauseMenu = pause;
            tree.curseItemPrefab = Prefab("CurseItem");
            tree.curseItemPrefab.AddComponent<Button>();
            CurseItemUI item = DeathAndBoss.Filled(tree.curseItemPrefab.AddComponent<CurseItemUI>());
            WeaponsMore.CurseArt(item);
            WeaponsSelection.On(item, item.OnItemSelected);
            tree.curseLinkPrefab = Prefab("CurseLink");
            DeathAndBoss.Filled(tree.curseLinkPrefab.AddComponent<CurseLinkUI>());
            tree.rootsPositions = new Transform[ProgressionData.BranchCount];
            tree.branchsBackgrounds = new Image[ProgressionData.BranchCount];
            tree.cursesInfo = new CursesTreeUI.CurseSummaryInfo[ProgressionData.BranchCount + 1];
            for (int i = 0; i < tree.rootsPositions.Length; i++)
            {
                tree.rootsPositions[i] = FirstScene.UI("Root" + i, tree.transform).transform;
                tree.rootsPositions[i].localPosition = new Vector3((i - 1) * 400f, -400f, 0f);
                tree.branchsBackgrounds[i] = FirstScene.UI("Background" + i, tree.transform).AddComponent<Image>();
            }
            for (int i = 0; i < tree.cursesInfo.Length; i++)
            {
                tree.cursesInfo[i] = new CursesTreeUI.CurseSummaryInfo
                {
                    counter = FirstScene.UI("Counter" + i, tree.transform).AddComponent<TMPro.TextMeshProUGUI>(),
                    textList = FirstScene.UI("List" + i, tree.transform).AddComponent<TMPro.TextMeshProUGUI>(),
                };
            }
            tree.cursesCardSelection = CardPanel(tree.transform);
            // The tree's items and links, out of the navigation while the cards are up.
            GameObject content = FirstScene.UI("TreeContent", tree.transform);
            tree.curseTreeCanvasGrp = content.GetComponent<CanvasGroup>();
            tree.curseItemFolder = FirstScene.UI("Items", content.transform).transform;
            tree.curseLinkFolder = FirstScene.UI("Links", content.transform).transform;
            WeaponsMore.CurseTerms(tree);
            // A tab is inactive while hidden: its Update and its OnDisable, which ends the unlock mode, expect it.
            tree.destroyDisableAfterTime = 0.01f;
            DeathAndBoss.Filled(tree);
            WeaponsMore.CurseInfoLinks(tree.curseInfoWindow);
            Activated(tree).gameObject.SetActive(false);
            return tree;
        }

        private static CurseCardSelectionUI CardPanel(Transform parent)
        {
            CurseCardSelectionUI panel = Inactive<CurseCardSelectionUI>("CurseCards", parent);
            panel.allCards = new CurseCardUI[CurseCards];
            panel.allDangerCards = new CurseCardUI[CurseCards];
            for (int i = 0; i < CurseCards * 2; i++)
            {
                CurseCardUI card = FirstScene.Module<CurseCardUI>((i < CurseCards ? "Card" : "DangerCard") + i % CurseCards, panel.transform);
                card.button = card.gameObject.AddComponent<Button>();
                card.button.onClick.AddListener(card.ChooseCard);
                card.animator = card.gameObject.AddComponent<Animator>();
                UIStateAnimation choose = card.gameObject.AddComponent<UIStateAnimation>();
                choose.animator = card.animator;
                choose.parameter = "Choose";
                choose.state = "Choose";
                choose.endEvent = nameof(CurseCardUI.OnChooseAnimEnd);
                WeaponsMore.RerollClip(card);
                // Side by side, so that left and right move between them.
                card.transform.localPosition = new Vector3(i % CurseCards * 300f, 0f, 0f);
                WeaponsSelection.On(DeathAndBoss.Filled(card), card.SelectCard, card.UnselectCard);
                // The keyword panel that tells the heal of a charge of anima, as the curse changes it.
                card.keywordPanelList[0].animaHealTerm = ContractsData.Term("Keyword/AnimaHeal", "Anima heal");
                card.keywordPanelList[0].healValuePrefixTerm = ContractsData.Term("Keyword/HealValue", "{0} life");
                (i < CurseCards ? panel.allCards : panel.allDangerCards)[i % CurseCards] = card;
            }
            panel.cancelInput = FirstScene.UI("CancelInput", panel.transform);
            panel.curseRerollCollectibleType = CurseRerollType;
            panel.curseRemoverCollectibleType = CurseRemoverType;
            panel.chooseBonusTerm = ContractsData.Term("UI/Curses/ChooseBonus", "Choose a curse");
            panel.chooseDangerTerm = ContractsData.Term("UI/Curses/ChooseDanger", "Choose a danger");
            // Stays inactive until the curse tree opens it, and again once hidden, as its Update and OnDisable expect.
            panel.destroyDisableAfterTime = 0.01f;
            DeathAndBoss.Filled(panel).validateCurse = new GameAction[] { RunAchievements.Send<UnlockCurseGameRunEventCreator>() };
            return panel;
        }
    }
}
