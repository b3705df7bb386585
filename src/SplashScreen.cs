/*
 * Runs the title screen. On a first launch it hides the loading screen, shows the companies video
 * and waits for that video to end, which clears the static justLaunch flag and turns the UI sound
 * on. When returning from gameplay it turns the UI sound on directly. Start also places the
 * camera, subscribes to sceneLoaded so this screen's scene unloads itself once a non-"Tool" scene
 * loads, and caches the options module. Update waits for any button to move from PressAnyButton to
 * Menu. The button handlers hide the menu and open a sub-menu, and BackFromSubMenu or the report
 * callback return to Menu with a button selected. menuState is shared by all of them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Magic.UI;
using TMPro;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.ResourceManagement.AsyncOperations;
using I2.Loc;
using Magic.Helpers;
using Sirenix.OdinInspector;
using UnityEngine.EventSystems;
using Rewired;
using FMODUnity;

public class SplashScreen : MonoBehaviour
{
    /// <summary>
    /// Static event raised at the very end of Start, after the camera and the options module have
    /// been set up; the null-conditional call makes having no listeners harmless.
    /// </summary>
    public static System.Action onSplashScreenLoad;
    /// <summary>
    /// Static, so it keeps its value when this scene is reloaded; only OnCompaniesVideoEnd sets it
    /// to false, and from then on Start takes the return-from-gameplay branch and Update accepts
    /// input.
    /// </summary>
    public static bool justLaunch = true;
    /// <summary>
    /// Passed to the player camera's SetPosition in every Start.
    /// </summary>
    public Vector3 cameraPosition = new Vector3(0f, 0f, -15f);
    public float loadDelay = 1f;
    /// <summary>
    /// Seconds between setting the animator's "Zoom" bool and opening the save slot UI in
    /// OnPressPlay.
    /// </summary>
    public float transitionDelay = 1f;
    /// <summary>
    /// Index 0 is selected when the menu first opens and after a user report. BackFromSubMenu
    /// selects whatever index it is given, so that index must exist in this array.
    /// </summary>
    public Button[] menuButtons;
    /// <summary>
    /// Optional; when unassigned, OnPressPlay opens the save slot UI at once, with no zoom and no
    /// delay.
    /// </summary>
    public Animator artTransitionAnimator;

    [Header("Initial SubMenu")]
    public GameObject pressAnyButtonFolder;
    public GameObject menuFolder;
    public DA_CreditsBehaviour creditUI;
    public SaveSlotSelectorUI saveSlotUI;
    public GameObject soundPrefab;
    public CompaniesLogoVideoBehaviour companiesVideo;
    public PopUpUIModule earlyAccessMessage;

    [Header("Actions")]
    public GameAction[] onPressAnyButtonButton;
    public GameAction[] onPressPlayButton;
    public GameAction[] onPressOptionsButton;
    public GameAction[] onPressCreditsButton;
    public GameAction[] onPressQuitButton;
    public GameAction[] onChangeButtonActions;
    public GameAction[] onBackFromSubMenu;

    /// <summary>
    /// Starts at PressAnyButton, the enum's first value. Update, OnPressPlay and OnPressCredits
    /// only act in the state they check.
    /// </summary>
    MainMenuState menuState;

    /// <summary>
    /// -1 means no button has been recorded since the last reset, so the next OnChangeButton only
    /// records its index and runs no change actions.
    /// </summary>
    private int selectedButtonIndex = -1;

    /// <summary>
    /// Cached in Start; OnPressOptions looks it up again if it is still null, since the "as" cast
    /// gives null when the module is missing or is not an OptionsMenuUI.
    /// </summary>
    private OptionsMenuUI optionModule;

    void Start()
    {
        //Manage SplashScreen appearance with opening of the game (media loading) or return from gameplay
        if (justLaunch)
        {
            //if coming from first launch (when starting the game) then hide loadingScreen and manage companies video
            if (SingletonNoEdit<LoadingScreen>.singleton)
                SingletonNoEdit<LoadingScreen>.singleton.Hide();
            // Until OnVideoEnd fires, justLaunch stays true and Update ignores every button.
            companiesVideo.DisplayUI(false);
            companiesVideo.OnVideoEnd += OnCompaniesVideoEnd;

        }
        else
        {
			//if comming back from gameplay, ui.sound is deactivated --> reactivate it
			soundPrefab.SetActive(true);
        }

        //force camera position
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.SetPosition(cameraPosition);

        //set the cameraPosition localPosition to adapt to ratio
        MagicUtility.RunNextFrame(() => CheckAspectRatio(true));

        // Runs on every scene load until the handler unsubscribes itself on the first scene not
        // named "Tool".
        SceneManager.sceneLoaded += LoadSchedulerOnLoadEnd;

        (SingletonNoEdit<PauseManager>.singleton as DAPauseManager).EnableMenuInputRule(true);

        optionModule = SingletonNoEdit<UIModuleManager>.singleton.GetModule("OptionsMenu") as OptionsMenuUI;

        onSplashScreenLoad?.Invoke();
    }

	void OnCompaniesVideoEnd()
	{
        // Clearing this static flag is what lets Update react to the any-button press.
        justLaunch = false;
        //when ending press any button --> setting ui.sound active
        soundPrefab.SetActive(true);
        
	}
	/// <summary>
	/// Scenes named "Tool" neither unsubscribe the handler nor unload this screen, but RL_END is
	/// still sent for them, so RL_END goes out once per load while subscribed.
	/// </summary>
	void LoadSchedulerOnLoadEnd(Scene scene, LoadSceneMode mode)
    {
        if (scene.name != "Tool")
        {
            SceneManager.sceneLoaded -= LoadSchedulerOnLoadEnd;
            try
            {
                // Unity's bool conversion is false for a destroyed object, and the empty catch
                // absorbs any exception from the unload request.
                if (this.gameObject  )
                    SceneManager.UnloadSceneAsync(this.gameObject.scene);
            }
            catch { }
        }

        EventManager.SendMessage(RuntimeLevelBuilder.Message.RL_END, false);

    }

    /// <summary>
    /// An aspect below 1.41 pulls the camera's cine local position 3 units back: 4:3 is 1.33 and is
    /// pulled back, while 16:9 is 1.78 and uses zero. It runs once on the frame after Start and
    /// then every frame from Update.
    /// </summary>
    void CheckAspectRatio(bool force = false)
    {
        if(Camera.main.aspect < 1.41)
        {
            SerializedSingletonMagic<ClassicPlayerCamera>.singleton.SetCineLocalPosition(Vector3.back * 3f);
        }
        else
        {
            SerializedSingletonMagic<ClassicPlayerCamera>.singleton.SetCineLocalPosition(Vector3.zero);
        }
    }

    float lastAspectRatio = -1f;

    public enum MainMenuState
    {
        PressAnyButton,
        Menu,
        SubMenu
    }
    /// <summary>
    /// Aspect ratio is rechecked every frame so that window resizes are followed, even while input
    /// is blocked by the intro or a save conflict.
    /// </summary>
    private void Update()
    {
        CheckAspectRatio();

        //ignore if not beyond PressAnyButton for skipping intro video
        if (justLaunch || SingletonNoEdit<SaveManager>.singleton.IsInSaveConflict)
            return;

        // While any active object named "Seed Loader" exists, the any-button press is not
        // accepted.
        bool tooMuchMachine = GameObject.Find("Seed Loader") != null;

        bool keyboard = ReInput.players.GetPlayer(0).controllers.hasKeyboard;

        // Any button on any Rewired controller counts, but only once, because menuState leaves
        // PressAnyButton here.
        if (ReInput.controllers.GetAnyButtonDown() && menuState == MainMenuState.PressAnyButton && !tooMuchMachine)
        {
            Resources.UnloadUnusedAssets();

            DAPauseManager.singleton.EnableMenuInputRule(true);

            onPressAnyButtonButton?.Execute(this);

            pressAnyButtonFolder.SetActive(false);
            menuFolder.SetActive(true);
            selectedButtonIndex = -1;
            // Clearing the selection first makes the EventSystem treat button 0 as a new selection
            // even if it was already selected, so its select handlers run again.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(menuButtons[0].gameObject);
            menuState = MainMenuState.Menu;
        }
    }

    public void OnPressPlay()
    {
        if (menuState != MainMenuState.Menu) return;

        onPressPlayButton?.Execute(this);

        menuFolder.SetActive(false);
        menuState = MainMenuState.SubMenu;

        if (artTransitionAnimator)
        {
            artTransitionAnimator.SetBool("Zoom", true);

            // The delay gives the zoom animation time to play before the save slot UI opens.
            MagicUtility.RunAfter(() => EffectiveTransitionToPlayMenu(), transitionDelay);
        }
        else
        {
            EffectiveTransitionToPlayMenu();
        }
    }

    private void EffectiveTransitionToPlayMenu()
    {
        saveSlotUI.DisplayUI(false);
    }

    /// <summary>
    /// Unlike Play and Credits, this does not check menuState. The actions run before the module
    /// lookup, so they have already run if the lookup fails and the method returns with the menu
    /// still shown.
    /// </summary>
    public void OnPressOptions()
    {
        onPressOptionsButton?.Execute(this);

        if (optionModule == null)
            optionModule = SingletonNoEdit<UIModuleManager>.singleton.GetModule("OptionsMenu") as OptionsMenuUI;

        if (optionModule == null)
        {
            MagicDebug.DebugLogError("SplashScreen : Cannot find Option UI module in UIModuleManager.");
            return;
        }

        this.menuFolder.SetActive(false);
        menuState = MainMenuState.SubMenu;

        // Opens the options module with the SPLASH origin and passes this screen to it.
        optionModule.Open(OptionsMenuUI.OpenFromMenu.SPLASH, this);
        optionModule.DisplayUI(false);
    }
    public void OnPressCredits()
    {
        if (menuState != MainMenuState.Menu) return;

        onPressCreditsButton?.Execute(this);

        menuFolder.SetActive(false);
        menuState = MainMenuState.SubMenu;

        creditUI.SetUpMenuCredit(this);
        creditUI.DisplayUI(false);
    }

    /// <summary>
    /// Hides the menu while the user report is created; the callback puts the menu back in the Menu
    /// state with button 0 selected, the same way the any-button press does.
    /// </summary>
    public void OnPressReport()
    {
        this.menuFolder.SetActive(false);
        menuState = MainMenuState.SubMenu;

        SingletonNoEdit<UserReportingScript>.singleton.CreateUserReport(() => {

            this.menuFolder.SetActive(true);
            menuState = MainMenuState.Menu;
            selectedButtonIndex = -1;
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(this.menuButtons[0].gameObject);
        });
    }

    public void OnPressQuit()
    {
        onPressQuitButton?.Execute(this);

        menuFolder.SetActive(false);
        menuState = MainMenuState.SubMenu;

        // Fades out over the UIParams default duration and quits the application only in the
        // fade's completion callback.
        SingletonNoEdit<FadeTransitionManager>.singleton.DoFadeOut(0, () =>
        {
            Application.Quit();
        }, SingletonScriptableObject<UIParams>.Instance.defaultFadeDurationTransition);
    }
    /// <summary>
    /// For example, after a reset to -1, selecting index 0 only stores 0; moving to 1 then runs the
    /// change actions, and selecting 1 again does not.
    /// </summary>
    public void OnChangeButton(int index)
    {
        if (selectedButtonIndex != -1 && selectedButtonIndex != index && onChangeButtonActions != null)
            onChangeButtonActions.Execute(this);

        selectedButtonIndex = index;
    }

    /// <summary>
    /// Undoes a sub-menu: shows the menu, returns to Menu state, clears the "Zoom" bool set by
    /// OnPressPlay, and selects menuButtons[buttonIndex].
    /// </summary>
    internal void BackFromSubMenu(int buttonIndex)
    {
        onBackFromSubMenu?.Execute(this);

        menuFolder.SetActive(true);
        menuState = MainMenuState.Menu;
        if (artTransitionAnimator)
        {
            artTransitionAnimator.SetBool("Zoom", false);
        }
        selectedButtonIndex = -1;
        EventSystem.current.SetSelectedGameObject(null);
        EventSystem.current.SetSelectedGameObject(menuButtons[buttonIndex].gameObject);
    }

    /// <summary>
    /// Goes back to the menu with button 0 selected and then removes itself from OnHide, so it runs
    /// once for each time it is subscribed.
    /// </summary>
    private void OnValidateEAMessage()
    {
        BackFromSubMenu(0);
        earlyAccessMessage.OnHide -= OnValidateEAMessage;
    }
}
