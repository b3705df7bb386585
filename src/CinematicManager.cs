using Magic.Helpers;
using UnityEngine;

/// <summary>
/// Plays one cinematic at a time: hands the view to the cinematic camera, plays the timeline, then
/// hands the view back. The cinematic counts as running until the camera is back in the game.
/// </summary>
public class CinematicManager : SerializedSingletonMagic<CinematicManager>
{
    [System.Serializable]
    public class EndOfCineAdditionalParameters
    {
        /// <summary>
        /// The camera follows the players again after the cinematic; otherwise it only blends back
        /// to its own pose.
        /// </summary>
        public bool reactivateNormalCameraMovement = true;
    }

    public ClassicPlayerCamera playerCamera;

    public static bool isInCinematic { get; private set; }

    private ICameraSwitching cameraSwitching;
    private CustomTimelineCinematic currentCinematic;
    private bool cutOut;
    private bool useMainCamera;

    public override void Awake()
    {
        base.Awake();
        // A new manager has no cinematic running.
        isInCinematic = false;
        if (playerCamera == null)
            playerCamera = SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
    }

    /// <summary>
    /// A cinematic already running is stopped first. The cut flags skip the camera blend on the
    /// way in and on the way out; useMainCamera makes the game camera follow cinematicCamera
    /// instead of switching to it.
    /// </summary>
    public static void StartCinematic(CustomTimelineCinematic cinematic, Camera cinematicCamera, bool cutIn = false, bool cutOut = false,
        float transitionIn = 1f, float transitionOut = 1f, AnimationCurve transitionCurveIn = null, AnimationCurve transitionCurveOut = null,
        bool useMainCamera = true, EndOfCineAdditionalParameters endOfCineAdditionalParameters = null)
    {
        CinematicManager manager = singleton;
        if (manager == null || cinematic == null)
        {
            MagicDebug.DebugLogError("Can't start a cinematic without a CinematicManager and a cinematic !");
            return;
        }

        if (manager.currentCinematic != null)
        {
            manager.currentCinematic.Stop();
            EffectiveEndCine();
        }

        isInCinematic = true;
        DisplayBlackBars(true);
        manager.currentCinematic = cinematic;
        manager.cutOut = cutOut;
        manager.useMainCamera = useMainCamera;

        ICameraSwitching switching = manager.Switching;
        if (switching != null && cinematicCamera != null)
        {
            if (cutIn)
                switching.SwitchFromGameToCineCut(cinematicCamera, transitionIn, transitionOut, transitionCurveIn, transitionCurveOut, useMainCamera, endOfCineAdditionalParameters);
            else
                switching.SwitchFromGameToCine(cinematicCamera, transitionIn, transitionOut, transitionCurveIn, transitionCurveOut, useMainCamera, endOfCineAdditionalParameters);
        }

        cinematic.Play(manager.OnTimelineEnd);
    }

    /// <summary>
    /// Stops the running cinematic at once and cuts the view back to the game.
    /// </summary>
    public static void StopCurrentCine()
    {
        CinematicManager manager = singleton;
        if (manager == null || manager.currentCinematic == null)
        {
            isInCinematic = false;
            return;
        }

        manager.currentCinematic.Stop();
        ICameraSwitching switching = manager.Switching;
        if (switching != null)
        {
            switching.StopCineCoroutines(false);
            switching.SwitchFromCineToGameCut(manager.useMainCamera);
        }
        else
        {
            EffectiveEndCine();
        }
    }

    /// <summary>
    /// Called once the view is back in the game: the cinematic is over and the UI returns.
    /// </summary>
    public static void EffectiveEndCine()
    {
        isInCinematic = false;
        CinematicManager manager = singleton;
        if (manager == null || manager.currentCinematic == null)
            return;

        CustomTimelineCinematic cinematic = manager.currentCinematic;
        manager.currentCinematic = null;
        DisplayBlackBars(false);
        cinematic.OnCinematicEnd();
    }

    /// <summary>The canvas's black bars, shown once per cinematic and hidden when it ends.</summary>
    private static void DisplayBlackBars(bool display)
    {
        Magic.UI.UIModule bars = Magic.UI.UIModuleManager.singleton ? Magic.UI.UIModuleManager.singleton.GetModule(nameof(CinematicBlackBarUI)) : null;
        if (bars == null)
            return;
        if (display)
            bars.DisplayUI();
        else
            bars.HideUI();
    }

    public static void MakeAllPlayerVisibleAgain()
    {
        foreach (UserControllableSimple player in PlayerSpawner.SpawnedPlayers)
        {
            if (player == null || player.anim == null)
                continue;

            player.anim.RefreshRenderer();
            player.anim.OnVisibilityChanged?.Invoke(true);
        }
    }

    private ICameraSwitching Switching
    {
        get
        {
            if (cameraSwitching == null)
                cameraSwitching = GetComponent<ICameraSwitching>() ?? FindObjectOfType<CameraSwitching>();
            return cameraSwitching;
        }
    }

    private void OnTimelineEnd()
    {
        ICameraSwitching switching = Switching;
        if (switching == null)
        {
            EffectiveEndCine();
            return;
        }

        if (cutOut)
            switching.SwitchFromCineToGameCut(useMainCamera);
        else
            switching.SwitchFromCineToGame(useMainCamera);
    }
}
