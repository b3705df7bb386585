/*
 * Builds the save slot selector under the splash screen and registers the two windows that other
 * code opens later. Build creates the hidden selector root and fills its three slots through Slot.
 * It links the slots' left and right navigation into a ring and attaches the intro video. Only
 * then does it point the confirm window asset at an address, which Addressables is told to resolve
 * to a newly built prefab. The conflict window goes straight to the save manager, so it is set
 * only when a DASaveManager already exists in the scene when Build runs.
 */
using I2.Loc;
using Magic.Packages.MagicLoading.Runtime.Loading;
using Magic.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Host
{
    /// <summary>
    /// The save slot menu that the title screen opens on Play, with its three slots, the intro
    /// video of a new game, and the windows it and the save manager open (delete confirmation,
    /// cloud save conflict).
    /// </summary>
    public static class SaveSlotsMenu
    {
        /// <summary>
        /// The MagicAsset on the UI objects list and the Addressables registration in Build both
        /// use this key, so loading that asset finds the registered prefab.
        /// </summary>
        public const string ConfirmWindowAddress = "ConfirmWindow";

        public static SaveSlotSelectorUI Build(SplashScreen splash)
        {
            GameObject root = FirstScene.UI("SaveSlotSelector", splash.transform);
            // Created inactive, so the components added below are fully set up before any of their
            // Awake or OnEnable runs.
            root.SetActive(false);
            SaveSlotSelectorUI selector = root.AddComponent<SaveSlotSelectorUI>();
            selector.splashScreen = splash;
            selector.deleteTitleTerm = ContractsData.Term("UI/SaveSlot/DeleteTitle", "Delete this save?");
            selector.deleteDescTerm = ContractsData.Term("UI/SaveSlot/DeleteConfirm", "Its progress will be lost.");
            // The slot count is fixed at three, and the navigation ring below also hardcodes 3 in
            // its modulo, so changing the size means changing both.
            selector.saveSlots = new SaveSlotUI[3];
            for (int i = 0; i < selector.saveSlots.Length; i++)
            {
                selector.saveSlots[i] = Slot(selector, i);
            }
            for (int i = 0; i < selector.saveSlots.Length; i++)
            {
                // The explicit navigation wraps around: for slot 0, left is (0+2)%3 = slot 2 and
                // right is slot 1; for slot 2, right is (2+1)%3 = slot 0.
                Navigation navigation = new Navigation { mode = Navigation.Mode.Explicit };
                navigation.selectOnLeft = selector.saveSlots[(i + 2) % 3].button;
                navigation.selectOnRight = selector.saveSlots[(i + 1) % 3].button;
                selector.saveSlots[i].button.navigation = navigation;
            }
            // The video is placed under the splash screen's parent, beside the splash screen
            // rather than inside it.
            selector.videoIntro = IntroVideo(splash.transform.parent);

            SingletonSerializedScriptableObject<GenericUIObjectsList>.Instance.confirmWindowsPrefab = new MagicAsset(ConfirmWindowAddress);
            Addressables.Register(ConfirmWindowAddress, ConfirmWindowPrefab());
            // The manager is found by a scene search, so a save manager created after Build never
            // receives the conflict window.
            DASaveManager saveManager = Object.FindObjectOfType<DASaveManager>();
            if (saveManager != null)
            {
                saveManager.saveConflictWindow = ConflictWindowPrefab();
            }
            return selector;
        }

        /// <summary>
        /// The click listener and the SaveSlotSelection both carry index, a parameter captured per
        /// call rather than a loop variable, so each slot reports its own number.
        /// </summary>
        private static SaveSlotUI Slot(SaveSlotSelectorUI selector, int index)
        {
            GameObject go = FirstScene.UI("SaveSlot" + index, selector.transform);
            SaveSlotUI slot = go.AddComponent<SaveSlotUI>();
            slot.button = go.AddComponent<Button>();
            slot.button.onClick.AddListener(() => selector.OnSelectSlot(index));
            go.AddComponent<SaveSlotSelection>().Set(selector, index);
            // Empty and Filled are sibling children, and every text below lives under Filled, so
            // hiding Filled hides all of them together.
            slot.emptySlot = FirstScene.UI("Empty", go.transform);
            slot.filledSlot = FirstScene.UI("Filled", go.transform);
            slot.lastLocationText = FirstScene.UI("LastLocation", slot.filledSlot.transform).AddComponent<Localize>();
            slot.lastPlayedText = FirstScene.Text("LastPlayed", slot.filledSlot.transform);
            slot.playTimeText = FirstScene.Text("PlayTime", slot.filledSlot.transform);
            slot.runCountText = FirstScene.Text("RunCount", slot.filledSlot.transform);
            slot.deleteSaveVisual = FirstScene.UI("DeleteHint", go.transform);
            return slot;
        }

        private static DemoLaunchIntroVideo IntroVideo(Transform canvas)
        {
            DemoLaunchIntroVideo intro = FirstScene.Module<DemoLaunchIntroVideo>("IntroVideo", canvas);
            intro.gameObject.SetActive(false);
            // The player renders into its own 1920x1080 render texture, with no depth buffer,
            // instead of to a camera.
            intro.player = new GameObject("IntroVideoPlayer", typeof(VideoPlayer)).GetComponent<VideoPlayer>();
            intro.player.transform.SetParent(intro.transform);
            intro.player.targetTexture = new RenderTexture(1920, 1080, 0);
            intro.player.clip = FirstScene.Video("IntroVideo", 10f);
            intro.skipText = FirstScene.Module<UIModule>("SkipText", intro.transform);
            return intro;
        }

        /// <summary>The yes/no window prefab: inactive, kept across scenes, as an asset is.</summary>
        private static GameObject ConfirmWindowPrefab()
        {
            GameObject prefab = Prefab("ConfirmWindow");
            ConfirmWindow window = prefab.AddComponent<ConfirmWindow>();
            window.titleText = FirstScene.Text("Title", prefab.transform);
            window.descriptionText = FirstScene.Text("Description", prefab.transform);
            window.confirmButton = FirstScene.UI("Yes", prefab.transform, typeof(Button));
            window.cancelButton = FirstScene.UI("No", prefab.transform, typeof(Button));
            return prefab;
        }

        private static GameObject ConflictWindowPrefab()
        {
            GameObject prefab = Prefab("SaveConflictWindow");
            SaveConflictWindow window = prefab.AddComponent<SaveConflictWindow>();
            window.localToggle = FirstScene.UI("Local", prefab.transform, typeof(Toggle)).GetComponent<Toggle>();
            window.cloudToggle = FirstScene.UI("Cloud", prefab.transform, typeof(Toggle)).GetComponent<Toggle>();
            // Local starts on, so the window opens with the local copy already chosen.
            window.localToggle.isOn = true;
            // One copy is chosen: the two toggles are one group.
            ToggleGroup group = prefab.AddComponent<ToggleGroup>();
            window.localToggle.group = group;
            window.cloudToggle.group = group;
            window.localDateTime = FirstScene.Text("LocalDate", prefab.transform);
            window.cloudDateTime = FirstScene.Text("CloudDate", prefab.transform);
            // The Ok button is not kept in a field; its SaveConflictOkButton component is added
            // alongside the Button.
            FirstScene.UI("Ok", prefab.transform, typeof(Button), typeof(SaveConflictOkButton));
            return prefab;
        }

        private static GameObject Prefab(string name)
        {
            // With a null parent the object is a scene root, which DontDestroyOnLoad needs; both
            // window prefabs are built through here.
            GameObject prefab = FirstScene.UI(name, null);
            prefab.SetActive(false);
            Object.DontDestroyOnLoad(prefab);
            return prefab;
        }
    }
}
