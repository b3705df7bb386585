/*
 * Builds the contractor and renovator menus at boot and registers their row prefabs as addressable
 * assets under fixed keys. The menus refer to those rows through MagicAsset by key rather than
 * holding the objects directly. Build first registers the managers' data and then builds the
 * contractor and the codex UI. Prefab is the shared step for any template: it is made inactive,
 * kept across loads, registered and returned as a reference. The renovator's row is built with a
 * reference to the threshold asset that ContractRow registers, so BuildContractor is expected to
 * run first.
 */
using System.Collections.Generic;
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The first scene's part of contracts: the managers' data and the contractor's menu, module
    /// "ContractorUI", with its contract row prefab.
    /// </summary>
    public static class ContractsScene
    {
        /// <summary>
        /// Address keys under which the row, threshold and slot templates are registered and later
        /// loaded.
        /// </summary>
        public const string ContractRowKey = "UI/ContractRow";
        public const string ThresholdKey = "UI/ContractThreshold";
        public const string RenovationRowKey = "UI/RenovationRow";
        public const string RenovationSlotKey = "UI/RenovationSlot";

        /// <summary>
        /// Data registrations on the managers object come first, then the contractor menu, then the
        /// codex UI.
        /// </summary>
        public static void Build(GameObject managers, Transform canvas)
        {
            ContractsData.Register(managers);
            DialogQuests.Register(managers);
            WeaponsShowRoom.Register(managers);
            LobbyElevator.Register(managers);
            BuildContractor(canvas);
            CodexScene.Build(managers, canvas);
        }

        public static ContractorUI BuildContractor(Transform canvas)
        {
            ContractorUI ui = FirstScene.Module<ContractorUI>("ContractorUI", canvas);
            // ECategory works as flags here: the third tab ORs NPC, CURSES and MISC, so contracts
            // of all three land under "Misc".
            ui.tabsInfos = new List<ContractorUI.TabInfo>
            {
                new ContractorUI.TabInfo { tabTitleTerm = ContractsData.Term("UI/Contracts/Food", "Food"), tabRewardTypes = ContractData.ECategory.FOOD },
                new ContractorUI.TabInfo { tabTitleTerm = ContractsData.Term("UI/Contracts/Weapons", "Weapons"), tabRewardTypes = ContractData.ECategory.WEAPONS },
                new ContractorUI.TabInfo { tabTitleTerm = ContractsData.Term("UI/Contracts/Misc", "Misc"), tabRewardTypes = ContractData.ECategory.NPC | ContractData.ECategory.CURSES | ContractData.ECategory.MISC },
            };
            // Three tab texts, one for each TabInfo above; the count must stay in step with that
            // list.
            for (int i = 0; i < 3; i++)
            {
                ui.tabsText.Add(FirstScene.Text("Tab" + i, ui.transform));
            }
            ui.previousTabInput = FirstScene.UI("PreviousTab", ui.transform);
            ui.nextTabInput = FirstScene.UI("NextTab", ui.transform);
            ui.selectedContractTitle = FirstScene.Text("Title", ui.transform);
            ui.categoryDesc = FirstScene.UI("CategoryDesc", ui.transform).AddComponent<Localize>();
            ui.selectedContractDesc = FirstScene.UI("Desc", ui.transform).AddComponent<Localize>();
            ui.selectedContractDescText = FirstScene.Text("DescText", ui.transform);
            ui.scrollRect = FirstScene.UI("Scroll", ui.transform).AddComponent<ScrollRect>();
            ui.scrollRect.viewport = (RectTransform)FirstScene.UI("Viewport", ui.scrollRect.transform).transform;
            ui.scrollRect.content = (RectTransform)FirstScene.UI("Content", ui.scrollRect.viewport).transform;
            // Contract rows are placed in the scroll's content, so they move with the scroll.
            ui.contractsFolder = ui.scrollRect.content;
            ui.topArrow = FirstScene.UI("TopArrow", ui.transform);
            ui.botArrow = FirstScene.UI("BottomArrow", ui.transform);
            ui.currencyNumberText = FirstScene.Text("Currency", ui.transform);
            ui.currencyImage = FirstScene.UI("CurrencyIcon", ui.transform).AddComponent<Image>();
            // With no confirmation pop-up, a buy goes straight through.
            ui.buyConfirmationPopup = false;
            ui.destroyDisableAfterTime = 0.01f;
            // A new row and threshold template is built and registered on every call of
            // BuildContractor.
            ui.contractPrefab = Prefab(ContractRowKey, ContractRow());
            // Each buy sends the contract-bought run event for achievements.
            ui.onBuyItemActions.Add(RunAchievements.Send<BuyContractGameRunEventCreator>());
            // The menu stays hidden until it is opened.
            ui.gameObject.SetActive(false);
            return ui;
        }

        /// <summary>The renovator's menu: the names of the previous, current and next categories, and a row for each slot and one for each item of the slot.</summary>
        public static RenovatorUI BuildRenovator(Transform canvas)
        {
            // The object stays inactive while its components are added, so the menu starts only
            // once its fields are set.
            GameObject go = FirstScene.UI("RenovatorUI", canvas);
            go.SetActive(false);
            RenovatorUI ui = go.AddComponent<RenovatorUI>();
            ui.moduleName = "RenovatorUI";
            // Three localized tab names: the previous, current and next categories.
            for (int i = 0; i < 3; i++)
            {
                ui.tabsText.Add(FirstScene.UI("Tab" + i, go.transform).AddComponent<Localize>());
            }
            ui.scrollRect = FirstScene.UI("Scroll", go.transform).AddComponent<ScrollRect>();
            ui.scrollRect.viewport = (RectTransform)FirstScene.UI("Viewport", ui.scrollRect.transform).transform;
            ui.scrollRect.content = (RectTransform)FirstScene.UI("Content", ui.scrollRect.viewport).transform;
            ui.contractsFolder = ui.scrollRect.content;
            ui.buyConfirmationPopup = false;
            // The templates are made only when nothing loads under RenovationRowKey. The slot
            // template is made in the same branch, so later calls reuse both first registrations;
            // only the row key is checked.
            if (ResourceLoader.Load(new MagicAsset(RenovationRowKey)) == null)
            {
                GameObject row = FirstScene.UI("RenovationRow", null, typeof(Animator));
                RenovatorContractElementUI rowUI = row.AddComponent<RenovatorContractElementUI>();
                rowUI.animator = row.GetComponent<Animator>();
                // The row refers to the threshold template by ThresholdKey, which ContractRow
                // registers during BuildContractor.
                rowUI.thresholdPrefab = new MagicAsset(ThresholdKey);
                Prefab(RenovationRowKey, DeathAndBoss.Filled(rowUI).gameObject);
                GameObject slot = FirstScene.UI("RenovationSlot", null);
                Prefab(RenovationSlotKey, DeathAndBoss.Filled(slot.AddComponent<RenovatorSlotElementUI>()).gameObject);
            }
            // The references are set by key whether or not the templates were just made.
            ui.contractPrefab = new MagicAsset(RenovationRowKey);
            ui.slotPrefab = new MagicAsset(RenovationSlotKey);
            DeathAndBoss.Filled(ui);
            // Each renovator buy sends its own run event for achievements.
            ui.onBuyItemActions.Add(RunAchievements.Send<BuyRenovatorItemGameRunEventCreator>());
            // Inactive until shown and again once hidden: its Update reads the pad unchecked.
            ui.destroyDisableAfterTime = 0.01f;
            return ui;
        }

        /// <summary>A contract row with its folders for each state, from which the menu's rows are made.</summary>
        private static GameObject ContractRow()
        {
            // A contract row template whose Animator comes with the object. It has separate
            // folders for the locked or teased state, the unlocked state (text, gauge, prices,
            // thresholds) and the bought state.
            GameObject row = FirstScene.UI("ContractRow", null, typeof(Animator));
            ContractorContractElementUI ui = row.AddComponent<ContractorContractElementUI>();
            ui.animator = row.GetComponent<Animator>();
            ui.rewardImage = FirstScene.UI("Reward", row.transform).AddComponent<Image>();
            ui.rewardFrameOn = FirstScene.UI("FrameOn", row.transform).AddComponent<Image>();
            ui.rewardFrameOff = FirstScene.UI("FrameOff", row.transform).AddComponent<Image>();
            ui.newFeedbackPart = FirstScene.UI("New", row.transform);
            ui.lockAndTeaseFolder = FirstScene.UI("Locked", row.transform);
            ui.lockRewardTitleText = FirstScene.Text("LockedTitle", ui.lockAndTeaseFolder.transform);
            ui.unlockedFolder = FirstScene.UI("Unlocked", row.transform);
            ui.rewardDescText = FirstScene.Text("QuestText", ui.unlockedFolder.transform);
            // Threshold marks are placed under this RectTransform inside the unlocked folder.
            ui.thresholdFolder = (RectTransform)FirstScene.UI("Thresholds", ui.unlockedFolder.transform).transform;
            ui.rewardGauge = FirstScene.UI("Gauge", ui.unlockedFolder.transform).AddComponent<Image>();
            ui.rewardCurrencyImage = FirstScene.UI("CurrencyIcon", ui.unlockedFolder.transform).AddComponent<Image>();
            ui.titleRewardLoc = FirstScene.UI("RewardTitle", ui.unlockedFolder.transform).AddComponent<Localize>();
            ui.basePriceText = FirstScene.Text("BasePrice", ui.unlockedFolder.transform);
            ui.currentPriceText = FirstScene.Text("Price", ui.unlockedFolder.transform);
            ui.currentDiscountText = FirstScene.Text("Discount", ui.unlockedFolder.transform);
            ui.buyedFolder = FirstScene.UI("Bought", row.transform);
            ui.lockedSprite = new Sprite { name = "Locked" };

            // A threshold template is built alongside every row and registered under ThresholdKey;
            // the row keeps its reference.
            GameObject threshold = FirstScene.UI("Threshold", null);
            ContractorContractThresholdUI thresholdUI = threshold.AddComponent<ContractorContractThresholdUI>();
            thresholdUI.discountText = FirstScene.Text("Discount", threshold.transform);
            thresholdUI.thresholdImage = threshold.AddComponent<Image>();
            ui.thresholdPrefab = Prefab(ThresholdKey, threshold);
            return row;
        }

        /// <summary>Keeps a prefab as an asset under its address and returns its reference.</summary>
        public static MagicAsset Prefab(string key, GameObject prefab)
        {
            // Registers a template: inactive so it never runs as a scene object, kept across scene
            // loads (which needs a root object, as the callers' null parents give), and registered
            // under the key. The returned MagicAsset points to the key, not the object.
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            Addressables.Register(key, prefab);
            return new MagicAsset(key);
        }
    }
}
