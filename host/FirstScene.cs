using Magic.Helpers;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The objects that the game's first scene holds, with the fields that the scene sets: the
    /// managers that live for the whole game, and the title screen with its menus.
    /// </summary>
    public static class FirstScene
    {
        public const string UICanvasAddress = "UI/Canvas";
        public const string ToolScene = "Tool";

        /// <summary>The title screen of the scene last built.</summary>
        public static SplashScreen Splash { get; private set; }

        /// <summary>
        /// The title screen; the first load also builds the objects that outlive it, which the
        /// title's later loads (quitting a run) find in place.
        /// </summary>
        public static void Build()
        {
            if (GameObject.Find("Managers") == null)
            {
                BuildPersistent();
            }
            Splash = BuildSplash(UI("TitleCanvas", null, typeof(Canvas)).transform);
        }

        private static void BuildPersistent()
        {
            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            GameObject events = new GameObject("EventSystem", typeof(EventSystem), typeof(RewiredStandaloneInputModule));

            GameObject managers = new GameObject("Managers");
            managers.AddComponent<ResourceLoader>();
            managers.AddComponent<CoroutineHandler>();
            managers.AddComponent<MagicLibCoroutineHandler>();
            managers.AddComponent<GlobalFlagsHandler>();
            managers.AddComponent<CurrentLevelSaveDataManager>();
            managers.AddComponent<DASaveManager>();
            managers.AddComponent<DAPauseManager>();
            managers.AddComponent<AchievementManager>();
            managers.AddComponent<DA_AchievementManagerHelper>();
            managers.AddComponent<UserReportingConfigureOnly>();
            managers.AddComponent<UserReportingScript>();
            managers.AddComponent<GlobalGameplayInits>().permanentCollectibles = new System.Collections.Generic.List<int> { CollectibleType.GOLD };
            managers.AddComponent<SingletonScriptableInit>().toInit = new FlagToPooledList[0];
            managers.AddComponent<PlatformManagerLoader>();
            managers.AddComponent<OnGameLaunchBehaviour>();
            managers.AddComponent<DAInputHelper>();
            DeathAndBoss.AddManagers(managers);
            RunScene.AddManagers(managers);
            RunFlow.AddManagers(managers);
            PlayerPrefab.AddManagers(managers);
            SaveSlotsManagers.AddManagers(managers);
            // The main camera is the one the player camera drives: its child when it wakes.
            GameObject playerCamera = new GameObject("Player Camera");
            camera.transform.SetParent(playerCamera.transform, false);
            playerCamera.AddComponent<ClassicPlayerCamera>();
            WorldCamera.AddToCameras(camera, playerCamera);

            GameObject canvas = UI("Canvas", null, typeof(Canvas));
            UIModuleManager moduleManager = canvas.AddComponent<UIModuleManager>();
            LoadingScreen loading = Module<LoadingScreen>("LoadingScreen", canvas.transform);
            loading.canvasGroup = loading.GetComponent<CanvasGroup>();
            FadeTransitionManager fade = UI("Fade", canvas.transform).AddComponent<FadeTransitionManager>();
            fade.fadeGroup = fade.GetComponent<CanvasGroup>();
            // The debug panel, where the level manager writes the level's seed.
            Module<DebugUIAll>("DebugUI", canvas.transform);
            // The bars that frame a cinematic while it plays.
            Module<CinematicBlackBarUI>(nameof(CinematicBlackBarUI), canvas.transform);

            WorldDialogs.BuildDialogBox(canvas.transform);
            Menus.Build(canvas.transform);
            WeaponsScreens.Build(canvas.transform);
            EconomyScene.Build(managers, canvas.transform);
            WorldElementsMore.AddShortcuts(managers, canvas.transform);
            ContractsScene.Build(managers, canvas.transform);

            managers.AddComponent<MouseCursorManager>();
            // The game's UI canvas is a prefab, an asset kept out of play under an inactive holder,
            // that the scene's UI starter instantiates.
            GameObject canvasAsset = new GameObject("UICanvasAsset");
            canvasAsset.SetActive(false);
            canvas.transform.SetParent(canvasAsset.transform, false);
            canvas.AddComponent<GameUIRoot>();
            GameUIRoot.Prefab = canvas;
            Addressables.Register(UICanvasAddress, canvas);
            GameObject starter = new GameObject("UIStarter");
            starter.AddComponent<UIStarterBehaviour>().UIPrefab = new MagicAsset(UICanvasAddress);

            // The cameras, the event system, the managers and the game's UI outlive the title
            // scene, which the title screen unloads once the first room has loaded.
            foreach (GameObject persistent in new[] { playerCamera, events, managers, canvasAsset, starter })
            {
                Object.DontDestroyOnLoad(persistent);
            }
        }

        private static SplashScreen BuildSplash(Transform canvas)
        {
            GameObject root = UI("SplashScreen", canvas);
            SplashScreen splash = root.AddComponent<SplashScreen>();
            splash.pressAnyButtonFolder = UI("PressAnyButton", root.transform);
            splash.menuFolder = UI("Menu", root.transform);
            splash.menuFolder.SetActive(false);
            splash.soundPrefab = new GameObject("UI Sound");
            splash.soundPrefab.SetActive(false);
            UpdateVersionNumberText version = root.AddComponent<UpdateVersionNumberText>();
            version.versionNumberText = Text("Version", root.transform);
            version.versionNumberFile = new TextAsset(typeof(FirstScene).Assembly.GetName().Version.ToString(3));
            splash.creditUI = Menus.BuildCredits(canvas);
            splash.saveSlotUI = SaveSlotsMenu.Build(splash);

            // The tool scene, loaded next to the title when Play is pressed.
            LoadAsyncScene toolLoader = root.AddComponent<LoadAsyncScene>();
            toolLoader.scene = new Object { name = ToolScene };
            splash.menuButtons = new[]
            {
                MenuButton("Play", splash, 0, splash.OnPressPlay, toolLoader.LoadScene),
                MenuButton("Options", splash, 1, splash.OnPressOptions),
                MenuButton("Credits", splash, 2, splash.OnPressCredits),
                MenuButton("Report", splash, 3, splash.OnPressReport),
                MenuButton("Quit", splash, 4, splash.OnPressQuit),
            };
            for (int i = 0; i < splash.menuButtons.Length; i++)
            {
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnUp = splash.menuButtons[(i + splash.menuButtons.Length - 1) % splash.menuButtons.Length];
                navigation.selectOnDown = splash.menuButtons[(i + 1) % splash.menuButtons.Length];
                splash.menuButtons[i].navigation = navigation;
            }
            WorldLinks.Community(splash);

            splash.companiesVideo = Module<CompaniesLogoVideoBehaviour>("CompaniesLogo", canvas);
            splash.companiesVideo.videoScreen = UI("VideoScreen", splash.companiesVideo.transform);
            splash.companiesVideo.rendTex = new RenderTexture(1920, 1080, 0);
            VideoPlayer logos = new GameObject("LogosVideo", typeof(VideoPlayer)).GetComponent<VideoPlayer>();
            logos.transform.SetParent(splash.companiesVideo.transform);
            logos.clip = Video("CompaniesLogos", 3f);
            splash.companiesVideo.videos = new[] { new CompaniesLogoVideoBehaviour.VideoInfo { type = CompaniesLogoVideoBehaviour.VideoType.Video, player = logos } };
            // Inactive until the title shows it at the game's launch.
            splash.companiesVideo.gameObject.SetActive(false);
            return splash;
        }

        private static Button MenuButton(string name, SplashScreen splash, int index, params UnityEngine.Events.UnityAction[] onClick)
        {
            Button button = UI(name, splash.menuFolder.transform).AddComponent<Button>();
            foreach (UnityEngine.Events.UnityAction action in onClick)
            {
                button.onClick.AddListener(action);
            }
            button.gameObject.AddComponent<MenuButtonSelection>().Set(splash, index);
            return button;
        }

        /// <summary>A clip of the given length; the picture itself is not part of the scripts.</summary>
        public static VideoClip Video(string name, float length)
        {
            return new VideoClip { name = name, length = length };
        }

        /// <summary>A UI object: a rect transform and a canvas group.</summary>
        public static GameObject UI(string name, Transform parent, params System.Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform), typeof(CanvasGroup));
            foreach (System.Type component in components)
            {
                go.AddComponent(component);
            }
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        public static TextMeshProUGUI Text(string name, Transform parent)
        {
            return UI(name, parent).AddComponent<TextMeshProUGUI>();
        }

        public static T Module<T>(string name, Transform parent) where T : Component
        {
            return UI(name, parent).AddComponent<T>();
        }
    }
}
