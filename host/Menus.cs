/*
 * Builds the first scene's menus in code: the pause menu with its game-menu, map and guide tabs,
 * the options menu and its five panels, the credits and the bug report form. `Build` creates the
 * pause menu first because the options menu keeps a reference to it. It then fills in the
 * confirmation texts, builds the report form on the `UserReportingScript` it finds in the scene
 * and sets the level text. Shared helpers make options panels, entries and buttons. They wire
 * explicit controller navigation through `Column` and `Row`, and they keep template objects under
 * inactive holders that persist across scene loads. `DefaultKeyboardMap` replaces the player's
 * keyboard bindings before the options menu's key-binding list is made.
 */
using System.Collections.Generic;
using I2.Loc;
using Magic.UI;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The menus that the first scene's canvas holds besides the title screen: the options menu
    /// with its tabs, the credits, the bug report form and the in-run pause menu.
    /// </summary>
    public static class Menus
    {
        /// <summary>The canvas's pause menu, options menu and bug report form.</summary>
        public static void Build(Transform canvas)
        {
            // The pause menu is built first and passed in, because the options menu stores it in
            // `options.pause`.
            OptionsMenuUI options = BuildOptions(canvas, BuildPause(canvas));
            // The questions of the yes/no windows that the options and the game menu open.
            options.confirmTitleTerm = ContractsData.Term("UI/Options/ApplyTitle", "Apply the changes?");
            options.confirmDescTerm = ContractsData.Term("UI/Options/ApplyConfirm", "The changed settings are kept.");
            // `includeInactive` is needed because `BuildGameMenu` left the game menu inactive.
            GameMenu menu = options.pause.GetComponentInChildren<GameMenu>(true);
            // Passes the game menu's own term keys along with their texts; the returned values are
            // not kept.
            ContractsData.Term(menu.restartTitleTerm, "Restart");
            ContractsData.Term(menu.restartDescTerm, "Give up this run and go back to the lobby?");
            ContractsData.Term(menu.quitTitleTerm, "Quit");
            ContractsData.Term(menu.quitDescTerm, "Quit to the title screen?");
            // The scene must contain a `UserReportingScript`. If none is found this is null, and
            // `BuildReportForm` throws on its first use of it.
            UserReportingScript reporting = Object.FindObjectOfType<UserReportingScript>();
            BuildReportForm(canvas, reporting);
            reporting.gameObject.AddComponent<FramerateMonitor>();
            // The game menu's level line, "Level {0}", from the permanent upgrades' data.
            ProgressionData.Upgrades.levelTerm = ContractsData.Term("UI/Pause/Level", "Level {0}");
        }

        /// <summary>The credits that the title screen scrolls, module "Credits".</summary>
        public static DA_CreditsBehaviour BuildCredits(Transform canvas)
        {
            DA_CreditsBehaviour credits = FirstScene.Module<DA_CreditsBehaviour>("Credits", canvas);
            // Waits one second before the scroll starts and one second after it ends.
            credits.durationBeforeBegin = 1f;
            credits.durationAfterEnd = 1f;
            credits.menuRect = (RectTransform)credits.transform;
            // The view is 1920×1080 and the content below it is 3000 high, so the content is
            // taller than the view.
            credits.menuRect.sizeDelta = new Vector2(1920f, 1080f);
            credits.contentToScroll = (RectTransform)FirstScene.UI("Content", credits.transform).transform;
            credits.contentToScroll.sizeDelta = new Vector2(1920f, 3000f);
            FirstScene.Text("CreditsText", credits.contentToScroll).text = "Credits\n\nGame design, programming, art, music and sound\nThe development team\n\nThank you for playing!";
            // The skip and cancel inputs are children of this input module.
            credits.inputModule = FirstScene.Module<UIModule>("CreditsInputs", credits.transform);
            credits.skipInput = FirstScene.UI("Skip", credits.inputModule.transform);
            credits.cancelInput = FirstScene.UI("Cancel", credits.inputModule.transform);
            credits.specialVisual = FirstScene.UI("Special", credits.transform);
            return credits;
        }

        /// <summary>The bug report form: summary and description fields, submit and cancel; Back cancels.</summary>
        public static void BuildReportForm(Transform canvas, UserReportingScript reporting)
        {
            GameObject form = FirstScene.UI("UserReportForm", canvas);
            // The form starts hidden.
            form.SetActive(false);
            reporting.form = form;
            InputField summary = TextField("Summary", form.transform);
            // Fires on every edit, so the summary and description are passed on as the user types.
            summary.onValueChanged.AddListener(reporting.SetSummary);
            InputField description = TextField("Description", form.transform);
            description.onValueChanged.AddListener(reporting.SetDescription);
            Button submit = FirstScene.UI("Submit", form.transform, typeof(Button)).GetComponent<Button>();
            submit.onClick.AddListener(reporting.SubmitUserReport);
            Button cancel = FirstScene.UI("Cancel", form.transform, typeof(Button)).GetComponent<Button>();
            cancel.onClick.AddListener(reporting.CancelUserReport);
            form.AddComponent<ReportFormBack>().reporting = reporting;
            form.AddComponent<ReportFormFields>();
            // Summary is the first control selected when the form opens.
            reporting.formFirstSelected = summary;
            // Up and down go summary, description, submit. Submit and cancel are also linked left
            // and right. The last line then replaces cancel's whole navigation, keeping left to
            // submit, adding up to description and leaving down and right empty.
            Column(summary, description, submit);
            Row(submit, cancel);
            cancel.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = description, selectOnLeft = submit };
        }

        private static InputField TextField(string name, Transform form)
        {
            InputField field = FirstScene.UI(name, form, typeof(InputField)).GetComponent<InputField>();
            // The field's text is drawn by a `Text` on a child named after the field, for example
            // "SummaryText".
            field.textComponent = FirstScene.UI(name + "Text", field.transform).AddComponent<Text>();
            return field;
        }

        /// <summary>Explicit navigation down the controls, in order; left and right stay as they are.</summary>
        private static void Column(params Selectable[] controls)
        {
            // For [a, b, c]: a has no up and down = b; b has up = a and down = c; c has up = b and
            // no down. The ends do not wrap. A single control gets explicit mode with neither
            // target.
            for (int i = 0; i < controls.Length; i++)
            {
                // `Navigation` is a struct, so the code edits a copy and assigns it back; `Row`
                // works the same way.
                Navigation navigation = controls[i].navigation;
                navigation.mode = Navigation.Mode.Explicit;
                navigation.selectOnUp = i > 0 ? controls[i - 1] : null;
                navigation.selectOnDown = i + 1 < controls.Length ? controls[i + 1] : null;
                controls[i].navigation = navigation;
            }
        }

        private static Selectable[] Controls(params OptionsEntryUI[] entries)
        {
            // Value-chooser entries get their `Selectable` from the plain one `Entry` adds, since
            // their arrow buttons sit on child objects.
            return System.Array.ConvertAll(entries, entry => entry.GetComponent<Selectable>());
        }

        /// <summary>
        /// Links only left to right and back, leaving each control's up and down targets untouched.
        /// </summary>
        private static void Row(Selectable left, Selectable right)
        {
            Navigation navigation = left.navigation;
            navigation.selectOnRight = right;
            left.navigation = navigation;
            navigation = right.navigation;
            navigation.selectOnLeft = left;
            right.navigation = navigation;
        }

        /// <summary>The pause menu, module "PauseMenu": the game menu tab and the map tab.</summary>
        public static PauseMenu BuildPause(Transform canvas)
        {
            PauseMenu pause = FirstScene.Module<PauseMenu>("PauseMenu", canvas);
            // Empty arrays, so nothing runs on entering or leaving pause.
            pause.enterPauseGameActions = new GameAction[0];
            pause.exitPauseGameActions = new GameAction[0];
            pause.currencyUI = EconomyHud.Currencies("PauseCurrencies", pause.transform, 0f);
            pause.tabsHandler = FirstScene.UI("Tabs", pause.transform);
            // Three tab links, one for each of the three entries in `tabList` below.
            pause.tabLink = new PauseMenu.TabLink[3];
            for (int i = 0; i < pause.tabLink.Length; i++)
            {
                GameObject holder = FirstScene.UI("TabLink" + i, pause.tabsHandler.transform);
                pause.tabLink[i] = new PauseMenu.TabLink
                {
                    holder = holder,
                    text = holder.AddComponent<TextMeshProUGUI>(),
                    localize = holder.AddComponent<Localize>(),
                    underline = FirstScene.UI("Underline", holder.transform)
                };
            }
            // Two tab inputs, left then right.
            pause.tabInput = new[] { FirstScene.UI("TabLeftInput", pause.tabsHandler.transform), FirstScene.UI("TabRightInput", pause.tabsHandler.transform) };
            // The order is Menu, Map, Guide, and each tab's module is built in that order.
            pause.tabList = new[]
            {
                new PauseMenu.TabInfo { tabText = ContractsData.Term("UI/Pause/Menu", "Menu"), tabModule = BuildGameMenu(pause) },
                new PauseMenu.TabInfo { tabText = ContractsData.Term("UI/Pause/Map", "Map"), tabModule = BuildMap(pause) },
                new PauseMenu.TabInfo { tabText = ContractsData.Term("UI/Pause/Guide", "Guide"), tabModule = CodexScene.BuildGuide(pause.transform) }
            };
            return pause;
        }

        private static GameMenu BuildGameMenu(PauseMenu pause)
        {
            GameMenu menu = FirstScene.Module<GameMenu>("GameMenu", pause.transform);
            menu.pauseMenu = pause;
            // Points the scene reference at the first scene through its `SceneGuid`.
            menu.splashScene = new Magic.SceneManagement.SceneReference { SceneGuid = GameHost.FirstSceneName };
            menu.resumeButton = MenuButton("Resume", menu, menu.Resume);
            menu.restartButton = MenuButton("Restart", menu, menu.Restart);
            menu.optionsButton = MenuButton("Options", menu, menu.OpenOptions);
            menu.quitButton = MenuButton("Quit", menu, menu.Quit);
            // The report button is not stored on the menu; it exists only in the navigation ring
            // below.
            Button report = MenuButton("Report", menu, pause.MakeReport);
            menu.firstButton = menu.resumeButton;
            Button[] buttons = { menu.resumeButton, menu.restartButton, menu.optionsButton, report, menu.quitButton };
            // Up and down wrap around the five buttons. For i = 0, up = buttons[(0 + 4) % 5] =
            // Quit and down = Restart; for Quit, down goes back to Resume.
            for (int i = 0; i < buttons.Length; i++)
            {
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnUp = buttons[(i + buttons.Length - 1) % buttons.Length];
                navigation.selectOnDown = buttons[(i + 1) % buttons.Length];
                buttons[i].navigation = navigation;
            }

            menu.levelText = FirstScene.Text("Level", menu.transform);
            menu.levelProgressBar = FirstScene.Module<ProgressBarUI>("LevelProgress", menu.transform);
            menu.levelProgressBar.mainBar = FirstScene.UI("Bar", menu.levelProgressBar.transform).AddComponent<Image>();
            menu.levelprogressBarText = FirstScene.Text("LevelProgressText", menu.transform);
            menu.lifeText = FirstScene.Text("Life", menu.transform);
            menu.manaText = FirstScene.Text("Mana", menu.transform);
            // Starts with no currency entries.
            menu.currencies = new List<GameMenu.CurrencyInfo>();
            menu.difficultyText = FirstScene.Text("Difficulty", menu.transform).gameObject.AddComponent<Localize>();
            menu.beforeElevator = FirstScene.UI("Contracts", menu.transform).AddComponent<BeforeElevatorPauseUI>();
            menu.beforeElevator.noContract = FirstScene.UI("NoContract", menu.beforeElevator.transform);
            menu.artifactInfoHolder = FirstScene.UI("Artifacts", menu.transform);
            // One per artefact safe of the save, each showing it locked or open.
            menu.artifactsInfo = new GameMenu.ArtifactInfo[3];
            for (int i = 0; i < menu.artifactsInfo.Length; i++)
            {
                Transform artifact = FirstScene.UI("Artifact" + i, menu.artifactInfoHolder.transform).transform;
                menu.artifactsInfo[i] = new GameMenu.ArtifactInfo { lockVisual = FirstScene.UI("Locked", artifact), unlockVisual = FirstScene.UI("Open", artifact) };
            }
            menu.statsDetailsPanel = FirstScene.Module<PlayerStatsDetailsUI>("StatsDetails", menu.transform);
            // Three weapon slots. Each has an icon on its own object, four rarity children from
            // Common to Legendary, no level objects and a detail child.
            menu.statsDetailsPanel.weapons = new StatisticsPanelElementUI[3];
            menu.statsDetailsPanel.weaponsDetail = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                StatisticsPanelElementUI weapon = FirstScene.UI("Weapon" + i, menu.statsDetailsPanel.transform).AddComponent<StatisticsPanelElementUI>();
                weapon.elementType = StatisticsPanelElementUI.Type.Weapon;
                weapon.holder = weapon.gameObject;
                weapon.icon = weapon.gameObject.AddComponent<Image>();
                weapon.levels = new GameObject[0];
                weapon.rarity = new[] { FirstScene.UI("Common", weapon.transform), FirstScene.UI("Rare", weapon.transform), FirstScene.UI("Epic", weapon.transform), FirstScene.UI("Legendary", weapon.transform) };
                menu.statsDetailsPanel.weapons[i] = weapon;
                menu.statsDetailsPanel.weaponsDetail[i] = FirstScene.UI("Detail" + i, weapon.transform);
            }
            // A row for each of the player's stats that the panel tells by a single value.
            PlayerStatsDetailElementUI.EEffect[] stats = { PlayerStatsDetailElementUI.EEffect.Defense, PlayerStatsDetailElementUI.EEffect.ManaRegen, PlayerStatsDetailElementUI.EEffect.AnimalHeal };
            // Titles match `stats` by index, so both arrays must have the same length and order.
            string[] titles = { "Defense", "Mana regeneration", "Anima heal" };
            menu.statsDetailsPanel.statsElements = new PlayerStatsDetailElementUI[stats.Length];
            for (int i = 0; i < stats.Length; i++)
            {
                PlayerStatsDetailElementUI row = FirstScene.UI("Stat" + stats[i], menu.statsDetailsPanel.transform).AddComponent<PlayerStatsDetailElementUI>();
                row.valueType = stats[i];
                row.titleText = FirstScene.Text("Title", row.transform);
                row.titleText.text = titles[i];
                row.simpleValueText = FirstScene.Text("Value", row.transform);
                // Every row gets the same heal-value term, "{0} life".
                row.healValuePrefix = ContractsData.Term("Keyword/HealValue", "{0} life");
                menu.statsDetailsPanel.statsElements[i] = row;
            }
            // A tab is inactive while hidden, so its Update (the stats panel's toggle) runs only while it shows.
            menu.destroyDisableAfterTime = 0.01f;
            // Hidden until the pause menu shows this tab.
            menu.gameObject.SetActive(false);
            return menu;
        }

        private static Button MenuButton(string name, GameMenu menu, UnityEngine.Events.UnityAction onClick)
        {
            Button button = FirstScene.UI(name, menu.transform, typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(onClick);
            return button;
        }

        private static DAMapModule BuildMap(PauseMenu pause)
        {
            DAMapModule module = FirstScene.Module<DAMapModule>("Map", pause.transform);
            module.noAvailableWindow = FirstScene.UI("NoMapAvailable", module.transform);
            DAMapHandler map = FirstScene.UI("MapHandler", module.transform).AddComponent<DAMapHandler>();
            module.mapHandler = map;
            // The handler and the module reference each other.
            map.mapUI = module;
            map.mapContent = (RectTransform)FirstScene.UI("MapContent", map.transform).transform;
            map.fullMapVisual = FirstScene.UI("FullMap", map.transform);
            map.miniMapVisual = FirstScene.UI("MiniMap", map.transform);
            map.levelName = FirstScene.Text("LevelName", map.transform);
            map.runTimer = FirstScene.Text("RunTimer", map.transform);
            map.runTimerMilli = FirstScene.Text("RunTimerMilli", map.transform);
            map.allTextAndImages = map.GetComponent<CanvasGroup>();
            map.onZoomAction = new UpdatableGameActionGroup();
            map.onCenterPlayer = new GameAction[0];
            // Each call to `PrefabRoot` creates a new inactive holder, so the icon template sits
            // inactive and persists across scene loads.
            GameObject icon = FirstScene.UI("MapIcon", PrefabRoot());
            map.iconPrefab = icon.AddComponent<Image>();
            return module;
        }

        /// <summary>A room's icon on the map, at the centre of the room's area.</summary>
        public static void RoomIcon(Transform room, Rect area)
        {
            // The icon is created on the room itself, not taken from the map's icon template.
            GameObject icon = new GameObject("MapIcon");
            icon.transform.SetParent(room, false);
            // Placed at the area's centre in the room's local space. An area at (0, 0) sized 10×6
            // puts the icon at (5, 3, 0).
            icon.transform.localPosition = new Vector3(area.x + area.width / 2f, area.y + area.height / 2f, 0f);
            icon.AddComponent<BasicMapIcon>().icon = new Sprite { name = "RoomIcon" };
        }

        /// <summary>
        /// The options menu, module "OptionsMenu": tabs video, sound, game, language and controls,
        /// each with the entries its panel reads.
        /// </summary>
        public static OptionsMenuUI BuildOptions(Transform canvas, PauseMenu pause)
        {
            // English and French are added only when no source exists yet, so an existing source
            // is left as it is.
            if (LocalizationManager.Sources.Count == 0)
            {
                LanguageSourceData languages = new LanguageSourceData();
                languages.AddLanguage("English", "en");
                languages.AddLanguage("French", "fr");
                LocalizationManager.AddSource(languages);
            }
            // The language chooser's values, "Languages/" and the language's name, as it shows them.
            ContractsData.Term("Languages/English", "English");
            ContractsData.Term("Languages/French", "Français");
            // The keyboard map is reset before the key-binding list reads the actions.
            DefaultKeyboardMap();

            OptionsMenuUI options = FirstScene.Module<OptionsMenuUI>("OptionsMenu", canvas);
            options.pause = pause;
            GameObject tabs = FirstScene.UI("Tabs", options.transform);

            OptionsSubMenuPanelVideo video = Panel<OptionsSubMenuPanelVideo>("OptionsVideo", options);
            // Video changes ask for validation before they are kept.
            video.needValidationWhenValueChange = true;
            video.resolutionEntry = Entry("Resolution", video.transform, OptionsEntryUI.EntryType.ValueChooser);
            video.fullScreenEntry = Entry("FullScreen", video.transform, OptionsEntryUI.EntryType.Toggle);
            video.vSync = Entry("VSync", video.transform, OptionsEntryUI.EntryType.Toggle);
            video.firstSelectedEntry = video.resolutionEntry.gameObject;
            Column(Controls(video.resolutionEntry, video.fullScreenEntry, video.vSync));

            OptionsSubMenuPanelSound sound = Panel<OptionsSubMenuPanelSound>("OptionsSound", options);
            sound.generalVolume = Entry("GeneralVolume", sound.transform, OptionsEntryUI.EntryType.Slider);
            sound.musicVolume = Entry("MusicVolume", sound.transform, OptionsEntryUI.EntryType.Slider);
            sound.sfxVolume = Entry("SFXVolume", sound.transform, OptionsEntryUI.EntryType.Slider);
            sound.voiceVolume = Entry("VoiceVolume", sound.transform, OptionsEntryUI.EntryType.Slider);
            sound.sfxSliderUpdatable = new UpdatableGameActionGroup();
            sound.musicSliderUpdatable = new UpdatableGameActionGroup();
            sound.voiceSliderUpdatable = new UpdatableGameActionGroup();
            sound.firstSelectedEntry = sound.generalVolume.gameObject;
            Column(Controls(sound.generalVolume, sound.musicVolume, sound.sfxVolume, sound.voiceVolume));

            OptionsSubMenuPanelGame game = Panel<OptionsSubMenuPanelGame>("OptionsGame", options);
            // The game panel has no entries; an empty `Selectable` stands as its first selection.
            game.firstSelectedEntry = FirstScene.UI("Empty", game.transform, typeof(Selectable));

            OptionsSubMenuPanelLanguage language = Panel<OptionsSubMenuPanelLanguage>("OptionsLanguage", options);
            language.textLanguageEntry = Entry("TextLanguage", language.transform, OptionsEntryUI.EntryType.ValueChooser);
            // Replaces the empty `Localize` array that `Entry` set. The chooser's value shows
            // through a `Localize` on a `Text` child.
            language.textLanguageEntry.localizeText = new[] { FirstScene.UI("LanguageName", language.textLanguageEntry.transform, typeof(Text)).AddComponent<Localize>() };
            language.vibration = Entry("Vibration", language.transform, OptionsEntryUI.EntryType.Toggle);
            language.autoFlipEntry = Entry("AutoFlip", language.transform, OptionsEntryUI.EntryType.Toggle);
            language.dashHelperEntry = Entry("DashHelper", language.transform, OptionsEntryUI.EntryType.Toggle);
            language.displayTimerEntry = Entry("DisplayTimer", language.transform, OptionsEntryUI.EntryType.Toggle);
            language.displayDamagesEntry = Entry("DisplayDamages", language.transform, OptionsEntryUI.EntryType.Toggle);
            language.firstSelectedEntry = language.textLanguageEntry.gameObject;
            Column(Controls(language.textLanguageEntry, language.vibration, language.autoFlipEntry, language.dashHelperEntry, language.displayTimerEntry, language.displayDamagesEntry));

            OptionsSubMenuPanelControls controls = Panel<OptionsSubMenuPanelControls>("OptionsControls", options);
            controls.scrollRect = (RectTransform)FirstScene.UI("Viewport", controls.transform).transform;
            controls.content = (RectTransform)FirstScene.UI("Content", controls.scrollRect).transform;
            controls.keyBinding = KeyBindings(controls, options);
            // The controls panel opens with the reset button selected.
            controls.firstSelectedEntry = controls.keyBinding.resetButton.gameObject;

            // Tabs follow this array's order, video through controls. Each gets a button named
            // after its panel, such as "OptionsVideoTab", and is paired with that panel in
            // `subMenuInfo`.
            OptionsSubMenuPanel[] panels = { video, sound, game, language, controls };
            options.subMenuInfo = new OptionsMenuUI.SubMenuInfo[panels.Length];
            for (int i = 0; i < panels.Length; i++)
            {
                // Clicking the tab calls `SelectMe`; one "Selected" child marks the tab as chosen.
                OptionsSubMenuItem item = FirstScene.UI(panels[i].name + "Tab", tabs.transform, typeof(Button)).AddComponent<OptionsSubMenuItem>();
                item.mainUI = options;
                item.selectedObject = new[] { FirstScene.UI("Selected", item.transform) };
                item.GetComponent<Button>().onClick.AddListener(item.SelectMe);
                options.subMenuInfo[i] = new OptionsMenuUI.SubMenuInfo { subMenuItem = item, panel = panels[i] };
            }
            return options;
        }

        /// <summary>
        /// The keyboard bindings of the input setup: the moves, jump, attacks, interact, skill
        /// and pause, each on one key.
        /// </summary>
        public static void DefaultKeyboardMap()
        {
            // Player 0's first keyboard map in category 0, layout 0. If there is none this is null
            // and the next line throws.
            ControllerMap map = ReInput.players.GetPlayer(0).controllers.maps.GetFirstMapInCategory(ControllerType.Keyboard, 0, 0);
            // Clearing first leaves exactly the ten bindings below.
            map.ClearElementMaps();
            // Horizontal uses A for negative and D for positive; vertical uses S for negative and
            // W for positive.
            Bind(map, RewiredActions.Horizontal, Pole.Negative, KeyCode.A);
            Bind(map, RewiredActions.Horizontal, Pole.Positive, KeyCode.D);
            Bind(map, RewiredActions.Vertical, Pole.Negative, KeyCode.S);
            Bind(map, RewiredActions.Vertical, Pole.Positive, KeyCode.W);
            Bind(map, RewiredActions.Jump, Pole.Positive, KeyCode.Space);
            Bind(map, RewiredActions.Attack, Pole.Positive, KeyCode.J);
            Bind(map, RewiredActions.AttackSpecial, Pole.Positive, KeyCode.K);
            Bind(map, RewiredActions.Interact, Pole.Positive, KeyCode.E);
            Bind(map, RewiredActions.Skill, Pole.Positive, KeyCode.L);
            Bind(map, RewiredActions.Pause, Pole.Positive, KeyCode.Escape);
        }

        private static void Bind(ControllerMap map, int actionId, Pole pole, KeyCode key)
        {
            map.ReplaceOrCreateElementMap(new ElementAssignment(key, actionId, pole, -1));
        }

        /// <summary>The key binding list: one row per action of the binding data, made from the row prefab.</summary>
        private static DAKeyBindingsUI KeyBindings(OptionsSubMenuPanelControls controls, OptionsMenuUI options)
        {
            KeyBindingsInfosData infos = ScriptableObject.CreateInstance<KeyBindingsInfosData>();
            // Six single-key actions, then the two directions of the horizontal axis, for eight
            // rows. Vertical has no row.
            foreach (int action in new[] { RewiredActions.Jump, RewiredActions.Attack, RewiredActions.AttackSpecial, RewiredActions.Interact, RewiredActions.Skill, RewiredActions.Pause })
            {
                infos.elements.Add(new DA_KeyBindingElementInfo { actionID = action });
            }
            infos.elements.Add(new DA_KeyBindingElementInfo { actionID = RewiredActions.Horizontal, axisContribution = Pole.Negative });
            infos.elements.Add(new DA_KeyBindingElementInfo { actionID = RewiredActions.Horizontal, axisContribution = Pole.Positive });

            // The holder hangs under the options menu, not under the controls panel. The rows
            // themselves go into the panel's content.
            GameObject holder = FirstScene.UI("KeyBindings", options.transform);
            DAKeyBindingsUI bindings = holder.AddComponent<DAKeyBindingsUI>();
            bindings.optionMenu = options;
            bindings.infosData = infos;
            bindings.elementsParent = controls.content;
            bindings.elementPrefab = KeyRowPrefab();
            bindings.keyboardButton.button = FirstScene.UI("Keyboard", holder.transform, typeof(Button)).GetComponent<Button>();
            bindings.joypadButton.button = FirstScene.UI("Joypad", holder.transform, typeof(Button)).GetComponent<Button>();
            bindings.resetButton = FirstScene.UI("Reset", holder.transform, typeof(Button)).GetComponent<Button>();
            // Explicit, as the scene sets them; the key-binding screen gives them their targets up and down.
            Column(bindings.keyboardButton.button);
            Column(bindings.joypadButton.button);
            Column(bindings.resetButton);
            // Keyboard and joypad are linked left to right; reset has no sideways targets.
            Row(bindings.keyboardButton.button, bindings.joypadButton.button);
            bindings.chooseKeyDialog = FirstScene.Module<UIModule>("ChooseKeyDialog", holder.transform);
            bindings.conflictVisual = FirstScene.UI("Conflict", bindings.chooseKeyDialog.transform);
            return bindings;
        }

        private static DAKeyBindingElement KeyRowPrefab()
        {
            // The template has no parent and stays inactive while its components are added.
            GameObject prefab = FirstScene.UI("KeyBindingRow", null, typeof(Button));
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            DAKeyBindingElement row = prefab.AddComponent<DAKeyBindingElement>();
            row.selectable = prefab.GetComponent<Button>();
            // Explicit navigation with no targets.
            row.selectable.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            row.actionText = FirstScene.UI("Action", prefab.transform).AddComponent<TextMeshProUGUI>();
            row.keyText = FirstScene.UI("Key", prefab.transform).AddComponent<TextMeshProUGUI>();
            // The template is activated and then moved under an inactive holder. Its own active
            // flag is set, so copies made from it start active, while the template itself stays
            // out of the live hierarchy.
            prefab.SetActive(true);
            prefab.transform.SetParent(PrefabRoot(), false);
            return row;
        }

        /// <summary>An inactive holder: prefabs under it are assets, not live objects.</summary>
        private static Transform PrefabRoot()
        {
            // Every call makes a new holder; nothing is shared between callers.
            GameObject root = new GameObject("MenuPrefabs");
            root.SetActive(false);
            Object.DontDestroyOnLoad(root);
            return root.transform;
        }

        /// <summary>An options tab's panel; hidden panels are disabled, so each opening reloads their values.</summary>
        private static T Panel<T>(string name, OptionsMenuUI options) where T : OptionsSubMenuPanel
        {
            GameObject go = FirstScene.UI(name, options.transform);
            go.SetActive(false);
            T panel = go.AddComponent<T>();
            panel.destroyDisableAfterTime = 0.01f;
            return panel;
        }

        private static OptionsEntryUI Entry(string name, Transform panel, OptionsEntryUI.EntryType type)
        {
            // The Animator is stored on the entry.
            GameObject go = FirstScene.UI(name, panel, typeof(Animator));
            OptionsEntryUI entry = go.AddComponent<OptionsEntryUI>();
            entry.type = type;
            entry.animator = go.GetComponent<Animator>();
            // Starts empty; the language chooser replaces it.
            entry.localizeText = new Localize[0];
            switch (type)
            {
                case OptionsEntryUI.EntryType.Toggle:
                    entry.toggle = go.AddComponent<Toggle>();
                    break;
                case OptionsEntryUI.EntryType.Slider:
                    entry.slider = go.AddComponent<Slider>();
                    break;
                // Covers `ValueChooser` and any other type not handled above. A plain `Selectable`
                // gives navigation a target, and the Left and Right child buttons step the chooser
                // by -1 and +1.
                default:
                    go.AddComponent<Selectable>();
                    entry.valueChooser = go.AddComponent<StringValueChooser>();
                    // A local copy is kept so the click lambdas capture it.
                    StringValueChooser chooser = entry.valueChooser;
                    chooser.valueText = FirstScene.Text("Value", go.transform);
                    FirstScene.UI("Left", go.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => chooser.Step(-1));
                    FirstScene.UI("Right", go.transform, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => chooser.Step(1));
                    break;
            }
            // Links the entry to its selection handler.
            go.AddComponent<EntrySelection>().entry = entry;
            return entry;
        }
    }
}
