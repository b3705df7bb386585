/*
 * Builds the codex-related UI at boot by adding components to fresh GameObjects and wiring their
 * fields. The insight pop-ups and the encyclopedia go under the canvas through Build, and the
 * worker-guide tab goes under a given pause transform. It also builds the lobby's encyclopedia
 * keeper and the contract-shard gallery. Row prefabs come from Row: they are kept inactive,
 * outlive scene loads and are handed to the menus as templates. The guide and encyclopedia are
 * each switched on once after wiring and then hidden again. EncyclopediaKeeper fetches the
 * "Encyclopedia" module from the module manager, so BuildEncyclopedia must already have run.
 */
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The worker guide's insight pop-ups under the canvas and its pages (a pause menu tab), the
    /// curse encyclopedia with its NPC, and the lobby's gallery of contract shards.
    /// </summary>
    public static class CodexScene
    {
        /// <summary>
        /// Adds the insight manager to the managers object and fills its three pop-up slots before
        /// building the encyclopedia; the encyclopedia's return value is dropped because later code
        /// finds it again by module name.
        /// </summary>
        public static void Build(GameObject managers, Transform canvas)
        {
            WorkerGuideInsightManager insights = managers.AddComponent<WorkerGuideInsightManager>();
            insights.insightUI = Insight("Insight", canvas);
            insights.adviceUI = Insight("Advice", canvas);
            // The before-elevator pop-up has its own builder because it carries terms and colours
            // that the plain insight and advice pop-ups lack.
            insights.beforeElevatorUI = BeforeElevatorInsight(canvas);
            BuildEncyclopedia(canvas);
        }

        /// <summary>
        /// One term stands in for a group's or an entry's name while it is locked; both row prefabs
        /// below read this same constant.
        /// </summary>
        public const string LockedEntryTerm = "WorkerGuide/Locked";

        /// <summary>The worker guide, module "WorkerGuide": its groups on one list, the entries of the selected group on another.</summary>
        public static WorkerGuideUI BuildGuide(Transform pause)
        {
            GameObject go = FirstScene.UI("WorkerGuide", pause);
            // The object stays inactive while components are added and wired, so in Unity their
            // Awake and OnEnable wait for the SetActive(true) below and then find every field
            // already set.
            go.SetActive(false);
            WorkerGuideUI guide = go.AddComponent<WorkerGuideUI>();
            // The group row template carries a TextMeshPro text driven by a Localize, an Animator
            // and a Button; it is parked outside the scene through Row.
            WorkerGuideGroupItemUI group = Row<WorkerGuideGroupItemUI>("GuideGroup");
            group.gameObject.AddComponent<TextMeshProUGUI>();
            group.text = group.gameObject.AddComponent<Localize>();
            group.animator = group.gameObject.AddComponent<Animator>();
            group.button = group.gameObject.AddComponent<Button>();
            group.lockGroupTerm = LockedEntryTerm;
            guide.groupItemPrefab = group.gameObject;
            WorkerGuideEntryItemUI entry = Row<WorkerGuideEntryItemUI>("GuideEntry");
            entry.gameObject.AddComponent<TextMeshProUGUI>();
            entry.text = entry.gameObject.AddComponent<Localize>();
            entry.animator = entry.gameObject.AddComponent<Animator>();
            entry.button = entry.gameObject.AddComponent<Button>();
            entry.rectTransform = (RectTransform)entry.transform;
            // The cast holds because FirstScene.UI objects are read as RectTransforms elsewhere in
            // these builders; entry rows get a fixed size of 400 by 75.
            entry.rectTransform.sizeDelta = new Vector2(400f, 75f);
            entry.lockEntryTerm = LockedEntryTerm;
            guide.entryItemPrefab = entry.gameObject;
            // The entries list and the item holder are the same content RectTransform, so rows
            // added through either field land in one list.
            guide.entriesScrollRect = Scroll("Entries", guide.transform);
            guide.entriesListContent = guide.entriesScrollRect.content;
            guide.itemListHolder = guide.entriesScrollRect.content;
            guide.descriptionScrollRect = Scroll("Description", guide.transform);
            // The description holds a single info whose text is a Localize on a Text under the
            // description scroll's content, followed by a "More" text in that same content.
            guide.itemsDescription = new List<WorkerGuideUI.DescriptionInfo> { new WorkerGuideUI.DescriptionInfo { text = FirstScene.Text("Text", guide.descriptionScrollRect.content).gameObject.AddComponent<Localize>() } };
            guide.moreText = FirstScene.UI("More", guide.descriptionScrollRect.content).AddComponent<TextMeshProUGUI>();
            // Empty arrays rather than null give the select callbacks nothing to run while still
            // being safe to iterate.
            guide.onSelectGroup = new GameAction[0];
            guide.onSelectEntry = new GameAction[0];
            // Switching on happens only after every field is set, so the tab's startup sees a
            // complete object; it is then passed to DeathAndBoss.Filled.
            go.SetActive(true);
            DeathAndBoss.Filled(guide);
            // A tab is inactive while hidden, so its Update (the moves between entries) runs only while it shows.
            guide.destroyDisableAfterTime = 0.01f;
            // Hidden again before return, so the caller receives an inactive tab that comes alive
            // only when shown.
            go.SetActive(false);
            return guide;
        }

        /// <summary>
        /// Makes a template row: a root UI object (no parent, which DontDestroyOnLoad requires),
        /// kept inactive so its component never runs as a template, and kept across scene loads. It
        /// returns the added component so the caller can wire fields.
        /// </summary>
        private static T Row<T>(string name) where T : Component
        {
            GameObject row = FirstScene.UI(name, null);
            row.SetActive(false);
            Object.DontDestroyOnLoad(row);
            return row.AddComponent<T>();
        }

        /// <summary>
        /// Builds a ScrollRect with a Viewport child of 400 by 600 and a Content child inside the
        /// viewport. Rows and text are placed under the returned scroll's content.
        /// </summary>
        private static ScrollRect Scroll(string name, Transform parent)
        {
            ScrollRect scroll = FirstScene.UI(name, parent).AddComponent<ScrollRect>();
            scroll.viewport = (RectTransform)FirstScene.UI("Viewport", scroll.transform).transform;
            scroll.viewport.sizeDelta = new Vector2(400f, 600f);
            scroll.content = (RectTransform)FirstScene.UI("Content", scroll.viewport).transform;
            return scroll;
        }

        /// <summary>The curse encyclopedia, module "Encyclopedia": a tab per curse branch and the danger tab, eight cards a page.</summary>
        public static EncyclopediaModuleUI BuildEncyclopedia(Transform canvas)
        {
            GameObject go = FirstScene.UI("Encyclopedia", canvas);
            go.SetActive(false);
            EncyclopediaModuleUI encyclopedia = go.AddComponent<EncyclopediaModuleUI>();
            // Curse cards are placed under this "Cards" child.
            encyclopedia.curseFolder = FirstScene.UI("Cards", go.transform).transform;
            // The card template is set to the encyclopedia card type; empty rarity and keyword
            // arrays leave it nothing to show for those.
            CurseCardUI card = Row<CurseCardUI>("EncyclopediaCard");
            card.cardType = CurseCardUI.CurseCardType.ENCYCLOPEDIA;
            card.rarityVisual = new GameObject[0];
            card.keywordPanelList = new KeywordCurseInfoPanelUI[0];
            // The fallback "Rank {0}" takes the rank number in its placeholder, so rank 3 reads
            // "Rank 3".
            card.rankTerm = ContractsData.Term("UI/Curses/Rank", "Rank {0}");
            encyclopedia.pageTerm = ContractsData.Term("UI/Encyclopedia/Page", "Page");
            encyclopedia.foundTerm = ContractsData.Term("UI/Encyclopedia/Found", "found");
            encyclopedia.curseCardPrefab = DeathAndBoss.Filled(card).gameObject;
            encyclopedia.tabs = new List<EncyclopediaTabUI>();
            // The bound is inclusive, so the loop runs Count + 1 times: one tab per curse branch
            // plus the danger tab. With 4 branches it makes Tab0 to Tab4, five tabs.
            // CursesSettings.Instance must be loaded before this runs.
            for (int i = 0; i <= CursesSettings.Instance.currentCursesList.branchesCurses.Count; i++)
            {
                encyclopedia.tabs.Add(DeathAndBoss.Filled(FirstScene.Module<EncyclopediaTabUI>("Tab" + i, go.transform)));
            }
            encyclopedia.scrollRect = Scroll("Scroll", go.transform);
            // The menu maps hold the moves (Horizontal, Skill), so the player waits while it is open.
            encyclopedia.onOpenMenuActions = new GameAction[] { PlayerStateAction.To("Wait") };
            // Closing the menu returns the player to NormalMovement, undoing the Wait set on open.
            encyclopedia.onCloseMenuActions = new GameAction[] { PlayerStateAction.To("NormalMovement") };
            encyclopedia.onSwitchItemMenuActions = new GameAction[0];
            encyclopedia.onSwitchCategoryMenuActions = new GameAction[0];
            // The module is filled before its first activation, so whatever that call sets is in
            // place when the module starts.
            DeathAndBoss.Filled(encyclopedia);
            go.SetActive(true);
            // Inactive while hidden, so its Update (tabs, pages, closing) answers only while it shows.
            encyclopedia.destroyDisableAfterTime = 0.01f;
            // The encyclopedia is returned inactive; Build drops the result, and
            // EncyclopediaKeeper later finds it by the name "Encyclopedia".
            go.SetActive(false);
            return encyclopedia;
        }

        /// <summary>The lobby's encyclopedia keeper: interacting with it opens the encyclopedia.</summary>
        public static EncyclopediaNPC EncyclopediaKeeper(Vector3 position)
        {
            // Interactable returns the InputListener, whose parent is the NPC's root object.
            InputListener listener = WorldElements.Interactable("EncyclopediaNPC", position);
            GameObject root = listener.transform.parent.gameObject;
            // The root stays inactive while the NPC component and its data are set, so the NPC
            // starts with its data in place.
            root.SetActive(false);
            EncyclopediaNPC npc = root.AddComponent<EncyclopediaNPC>();
            GameplayNPCData data = ScriptableObject.CreateInstance<GameplayNPCData>();
            data.nearUiModuleName = "";
            data.menuModuleName = "Encyclopedia";
            // The NPC's data field is non-public on GameplayNPC<GameplayNPCData>, so it is set
            // through reflection. If no such field existed, GetField would return null and
            // SetValue would throw.
            typeof(GameplayNPC<GameplayNPCData>).GetField("data", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(npc, data);
            npc.inputListener = listener;
            // The lookup by name needs BuildEncyclopedia to have run first. A module of another
            // type would throw on the cast; a missing one leaves the field null.
            npc.encycloModuleUI = (EncyclopediaModuleUI)Magic.UI.UIModuleManager.singleton.GetModule("Encyclopedia");
            // A LockCameraActivable on the root serves as the NPC's influence target.
            npc.influenceTarget = root.AddComponent<LockCameraActivable>();
            root.SetActive(true);
            return npc;
        }

        /// <summary>
        /// Used for both the insight and advice pop-ups: a module with a localized title and
        /// description and an "OpenGuideInput" object for the input prompt.
        /// </summary>
        private static InsightElement Insight(string name, Transform canvas)
        {
            InsightElement insight = FirstScene.Module<InsightElement>(name, canvas);
            insight.titleText = FirstScene.Text("Title", insight.transform).gameObject.AddComponent<Localize>();
            insight.descriptionText = FirstScene.Text("Description", insight.transform).gameObject.AddComponent<Localize>();
            insight.inputUI = FirstScene.UI("OpenGuideInput", insight.transform);
            return insight;
        }

        /// <summary>The notice of a kiosk contract that ended: its state's title and colours, and its effect.</summary>
        private static BeforeElevatorInsighElement BeforeElevatorInsight(Transform canvas)
        {
            // The module is filled first; the terms and colours set after it take their place on
            // the returned element.
            BeforeElevatorInsighElement insight = DeathAndBoss.Filled(FirstScene.Module<BeforeElevatorInsighElement>("BeforeElevatorInsight", canvas));
            insight.succeedTerm = ContractsData.Term("BeforeElevator/Succeed", "Contract kept");
            insight.failedTerm = ContractsData.Term("BeforeElevator/Failed", "Contract broken");
            // A kept contract shows green text on white and a broken one red text on black.
            insight.succeedColor = new BeforeElevatorInsighElement.StateColor { textColor = Color.green, backgroundColor = Color.white };
            insight.failedColor = new BeforeElevatorInsighElement.StateColor { textColor = Color.red, backgroundColor = Color.black };
            // The cutout mask is applied after the terms and colours, as the last step before the
            // notice is returned.
            WorldVisuals.CutoutMask(insight.transform);
            return insight;
        }

        /// <summary>
        /// The gallery: a shard for each contract (shown once the contract is bought) rising from
        /// the bottom to the top of the gallery, and the zone that shows them again when entered.
        /// </summary>
        public static GalleryBehavior Gallery(Vector3 position, params ContractData[] contracts)
        {
            // The root is built inactive and switched on at the end, once every shard is listed.
            GameObject root = new GameObject("Gallery");
            root.SetActive(false);
            root.transform.position = position;
            GalleryBehavior gallery = root.AddComponent<GalleryBehavior>();
            // The trigger zone is 10 by 6 and centred on the root; CollidingEnumerator watches it
            // to notice the player entering.
            BoxCollider2D zone = root.AddComponent<BoxCollider2D>();
            zone.isTrigger = true;
            zone.size = new Vector2(10f, 6f);
            gallery.input = root.AddComponent<CollidingEnumerator>();
            gallery.input.zone = zone;
            // Bottom sits at the root and Top 10 units above it, so shards travel a height of 10
            // between them.
            gallery.initPos = Child("Bottom", root.transform, Vector3.zero);
            gallery.maxPos = Child("Top", root.transform, new Vector3(0f, 10f, 0f));
            gallery.shardspeed = new Vector2(1f, 1f);
            gallery.randomScale = new Vector2(1f, 1f);
            // Locked shards are drawn at half scale, while unlocked ones keep scale 1 because both
            // ends of randomScale are 1.
            gallery.randomScaleLockedItem = new Vector2(0.5f, 0.5f);
            gallery.colorLocked = Colors(GalleryBehavior.Category.Food, Color.black);
            gallery.colorUnlockedButUnusued = Colors(GalleryBehavior.Category.Food, Color.grey);
            // Only WeaponScythe has a category colour, which matches the category every shard
            // below is given.
            gallery.colorByCategorie = new List<GalleryBehavior.ColorByCategorie> { Colors(GalleryBehavior.Category.WeaponScythe, Color.white) };
            // Each contract gets one shard named after it, with Item, Cage and Halo children for
            // its renderers. An empty contracts array leaves the gallery with no shards.
            foreach (ContractData contract in contracts)
            {
                Transform shard = Child(contract.name, root.transform, Vector3.zero);
                gallery.shardByContracts.Add(new GalleryBehavior.ShardsByContract
                {
                    contract = contract,
                    category = GalleryBehavior.Category.WeaponScythe,
                    shard = shard.gameObject,
                    rootTransform = shard,
                    itemRenderer = Child("Item", shard, Vector3.zero).gameObject.AddComponent<SpriteRenderer>(),
                    cageRenderer = Child("Cage", shard, Vector3.zero).gameObject.AddComponent<SpriteRenderer>(),
                    outsideHalo = Child("Halo", shard, Vector3.zero).gameObject.AddComponent<MeshRenderer>(),
                });
            }
            // Activation comes last, so the gallery starts with its full shard list.
            root.SetActive(true);
            return gallery;
        }

        /// <summary>
        /// One colour fills the weapon, cage and halo of a category entry.
        /// </summary>
        private static GalleryBehavior.ColorByCategorie Colors(GalleryBehavior.Category category, Color color)
        {
            return new GalleryBehavior.ColorByCategorie { category = category, colorWeapon = color, colorCage = color, colorHalo = color };
        }

        /// <summary>
        /// SetParent with false keeps local values, so the offset is relative to the parent. For
        /// example, Top at (0, 10, 0) sits 10 units above an unrotated, unscaled root.
        /// </summary>
        private static Transform Child(string name, Transform parent, Vector3 offset)
        {
            Transform child = new GameObject(name).transform;
            child.SetParent(parent, false);
            child.localPosition = offset;
            return child;
        }
    }
}
