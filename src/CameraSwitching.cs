/*
 * Moves the view between the gameplay camera and a cinematic camera and applies offsets requested
 * by triggers. There are two modes. With useMainCamera true, the ClassicPlayerCamera itself is
 * driven by a coroutine toward the cinematic Camera's pose and field of view, then eased back on
 * exit. With it false, the cinematic Camera is activated and LateUpdate interpolates it from the
 * player camera's pose, then back to it. Each LateUpdate first runs the separate-camera transition
 * step, which reports whether trigger offsets may run this frame, and then runs the trigger
 * blending. An entry call must come before its exit call, because the exit reuses the camera and
 * durations stored on entry.
 */
using Magic.Helpers;
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;
/// <summary>
/// Because of this attribute LateUpdate also runs in the editor, and its pause check only applies
/// when Application.isPlaying, so trigger offsets can be previewed outside play mode.
/// </summary>
[ExecuteInEditMode]
public class CameraSwitching : MonoBehaviour, ICameraSwitching
{
    /// <summary>
    /// Start overwrites this with the singleton. While it is null, LateUpdate does nothing at all.
    /// </summary>
    public ClassicPlayerCamera ClassicPlayerCameraScriptComponent; //Le component camera de la classic player camera
    /// <summary>
    /// Every Switch method overwrites this. When it is false, LateUpdate sends the frame through
    /// CinematicCameraChanges before trigger blending.
    /// </summary>
    private bool useMainCamera = true;

    //variable liée au spawn
    private GameObject cameraTarget;

    /// <summary>
    /// True while the separate-camera entry blend runs. The main-camera entry methods also ignore
    /// calls while it is set.
    /// </summary>
    private bool isSwitchingToCine;
    /// <summary>
    /// True while the separate-camera exit blend runs in CinematicCameraChanges.
    /// </summary>
    private bool isSwitchingToGame;
    /// <summary>
    /// Tolerance for the field-of-view and z-rotation checks that end the separate-camera exit
    /// early.
    /// </summary>
    private const float MIN_DIST = 0.1f;
    /// <summary>
    /// Normalised progress of the current transition, from 0 to 1. The main-camera coroutine and
    /// the separate-camera LateUpdate path both use it, and each entry or exit resets it to 0.
    /// </summary>
    private float timeAfterStartedTransition;

    //variable liée aux caméra target
    private CameraTarget targetCinematicTransition; //La caméra dans le menu (transform & fov)

    /// <summary>
    /// A snapshot of the cinematic camera taken when the separate-camera exit starts. It is the
    /// starting point of the blend back to the player camera.
    /// </summary>
    private CameraTarget targetCinematicTransitionOut;
    private Camera cameraTargetComponent;
    private float timeTransIn;
    private float timeTransOut;

    /// <summary>
    /// The timed exit coroutine reads reactivateNormalCameraMovement from this. If it is null
    /// there, a default instance is created first.
    /// </summary>
    private CinematicManager.EndOfCineAdditionalParameters endOfCineAdditionalParameters;
    private AnimationCurve transitionCurveIn;
    private AnimationCurve transitionCurveOut;

    /// <summary>
    /// Handle to whichever of the follow or timed-exit coroutines was started last, so the next
    /// switch can stop it.
    /// </summary>
    private Coroutine mainCameraFollowCine;
    /// <summary>
    /// The field of view that the trigger reset branch blends back to. Start fills it in.
    /// </summary>
    public float normalFieldOfView { get; set; }

    //variable liée aux triggers mettant la caméra en position/rotation/field of view spécifique
    private float fieldOfViewModifiedByTriggers = -1f;

    /// <summary>
    /// Blend duration before it is multiplied by cameraTriggerTimeRatio from the global camera
    /// parameters.
    /// </summary>
    private float modifiedByTriggersSwitchingTime = -1f;
    private Vector3 desiredPositionOffsetFromTrigger = Vector3.zero;
    private Vector3 desiredRotationOffsetFromTrigger = Vector3.zero;
    /// <summary>
    /// The current... fields are snapshots taken when a trigger request starts. They serve as the
    /// fixed start of each trigger blend, while the desired... fields are its end.
    /// </summary>
    private Vector3 currentPositionOffsetFromTrigger = Vector3.zero;
    private Vector3 currentRotationOffsetFromTrigger = Vector3.zero;
    /// <summary>
    /// It is serialized, so the chosen branch persists with the object. True selects the blend back
    /// to a neutral offset in CameraChangesFromTrigger.
    /// </summary>
    [SerializeField, HideInInspector]
    private bool resetTriggerValue = true;
    /// <summary>
    /// Recorded on main-camera entry. StopCineCoroutines puts this z back on the camera.
    /// </summary>
    private float zBeforeCine;
    private float currentFieldOfView;
    /// <summary>
    /// Elapsed trigger blend time, compared against switching time × cameraTriggerTimeRatio.
    /// </summary>
    private float timeSinceStartedModifyingByTriggers;

    #region Start/Update/LateUpdate

    /// <summary>
    /// The field of view falls back to the global normal value when it is still 0, either because
    /// no ClassicPlayerCamera singleton exists or because its NormalDesiredFieldOfView is 0.
    /// </summary>
    public void Start()
    {
        ClassicPlayerCameraScriptComponent = SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
        isSwitchingToCine = false;

        if (ClassicPlayerCameraScriptComponent)
        {
            normalFieldOfView = ClassicPlayerCameraScriptComponent.NormalDesiredFieldOfView;
        }
        if(normalFieldOfView == 0)
		{
            //fallback si on peut pas mettre de vrai caméra handler
            normalFieldOfView = SingletonScriptableObject<CameraGlobalParameters>.Instance.normalCameraFoV;
        }
    }

    /// <summary>
    /// While either separate-camera transition is running, CinematicCameraChanges returns false and
    /// trigger blending is skipped for that frame.
    /// </summary>
    public void LateUpdate()
    {
        if (Application.isPlaying && PauseManager.IsTimePaused) return;
        if (ClassicPlayerCameraScriptComponent)
        {
            bool canSwitchPosRotFieldOfViewFromTrigger = true;
            if (!useMainCamera)
            {
                canSwitchPosRotFieldOfViewFromTrigger = CinematicCameraChanges(canSwitchPosRotFieldOfViewFromTrigger);
            }
            CameraChangesFromTrigger(canSwitchPosRotFieldOfViewFromTrigger);
        }
    }

    #endregion Start/Update/LateUpdate

    #region From/To Cine And Game && MainCameraFollowCineCam, for a more classic use, use SwitchFrom(Game/Cine)To(Game/Cine) methods !

    //From game/cine methods :
    //Coroutine which will make the main camera follow the cineCam, set in each cine camera game project by project.
    public IEnumerator MainCameraFollowCineCam()
    {
        // The start pose is sampled one frame after the switch call, after the switch method has
        // frozen movement and pinned the camera target.
        yield return null;
        Quaternion startRot = ClassicPlayerCameraScriptComponent.GetRotation();
        Vector3 startPos = ClassicPlayerCameraScriptComponent.GetPosition();
        float startFov = ClassicPlayerCameraScriptComponent.DesiredFieldOfView;
        float startTime = Time.time;
        // Clearing the progress here lets the loop below start from 0, even if an earlier
        // transition left it at or above 1.
        timeAfterStartedTransition = 0;
        ClassicPlayerCameraScriptComponent.SafeZoneSizeRatio = 0f;
        ClassicPlayerCameraScriptComponent.ResetMovementToAddNextFrame();
        // Progress is elapsed Time.time divided by timeTransIn. For example, a 2-second transition
        // that is 1 second in has progress 0.5. The loop ends once progress passes 1.
        while (timeAfterStartedTransition <= 1f)
        {
            // A missing or invalid target, or a non-positive duration (which would make the
            // division meaningless), skips straight to the follow phase below.
            if (cameraTarget == null || !cameraTarget.transform.position.IsValid() || timeTransIn <= 0f) break;
            switch (PauseManager.IsTimePaused)
            {
                // While time is paused, the camera is left where it is and only a frame is
                // yielded.
                case false:
                    {
                        float effectiveValue = 0f;
                        timeAfterStartedTransition = (Time.time - startTime) / timeTransIn;

                        // A curve with no keys counts as absent, and progress is then used
                        // linearly.
                        if (transitionCurveIn != null && transitionCurveIn.keys.Length != 0)
                        {
                            effectiveValue = transitionCurveIn.Evaluate(timeAfterStartedTransition);
                        }
                        else effectiveValue = timeAfterStartedTransition;

                        ClassicPlayerCameraScriptComponent.SetCineRotation(Quaternion.Lerp(startRot, cameraTarget.transform.rotation, effectiveValue));
                        ClassicPlayerCameraScriptComponent.SetCinePosition(Vector3.Lerp(startPos, cameraTarget.transform.position, effectiveValue));
                        // Field of view gets an extra SmoothStep on top of the curve value, while
                        // rotation and position use the curve value directly.
                        ClassicPlayerCameraScriptComponent.DesiredFieldOfView = Mathf.SmoothStep(startFov, cameraTargetComponent.fieldOfView, effectiveValue);

                        yield return null;
                        break;
                    }
                default:
                    {
                        yield return null;
                        break;
                    }
            }
        }

        // After the blend the camera copies the target every frame. This only ends when the
        // coroutine is stopped from outside or the player camera or target is destroyed.
        while (true)
        {
            if (!ClassicPlayerCameraScriptComponent || !cameraTarget)
            {
                yield break;
            }
            switch (PauseManager.IsTimePaused)
            {
                case false:
                    {
                        ClassicPlayerCameraScriptComponent.SetCineRotation(cameraTarget.transform.rotation);
                        ClassicPlayerCameraScriptComponent.SetCinePosition(cameraTarget.transform.position);
                        ClassicPlayerCameraScriptComponent.DesiredFieldOfView = cameraTargetComponent.fieldOfView;

                        yield return null;
                        break;
                    }
                default:
                    {
                        yield return null;
                        break;
                    }
            }
        }
    }

    //Called after a defined amount of time from CinematicManager on CinematicManager's gameObject.
    #region NOT Obsolete but not use with new system.
    public IEnumerator MainCameraFollowTimedGoBackToNormal()
    {
        // Timed exit for main-camera mode, started by SwitchFromCineToGame. It re-enables movement
        // and player tracking with the movement multiplier at 0, eases the cinematic local offset
        // back to zero over timeTransOut, then hands the rotation back and ends the cinematic.
        float startTime = Time.time;
        float t = 0f;
        // MaxTimeOffCam is raised to twice the exit duration while the exit runs, and the earlier
        // value is kept here.
        float oldMaxTimeOffCamVal = ClassicPlayerCameraScriptComponent.MaxTimeOffCam;
        ClassicPlayerCameraScriptComponent.SafeZoneSizeRatio = 0f;
        ClassicPlayerCameraScriptComponent.MaxTimeOffCam = timeTransOut * 2f;
        ClassicPlayerCameraScriptComponent.EnabledMovementBehavior = true;
        ClassicPlayerCameraScriptComponent.GetPlayersInUpdate = true;
        Quaternion startRot = ClassicPlayerCameraScriptComponent.GetCineLocalRotation();
        Vector3 startPos = ClassicPlayerCameraScriptComponent.GetCineLocalPosition();
        float startFov = ClassicPlayerCameraScriptComponent.DesiredFieldOfView;
        CinematicManager.MakeAllPlayerVisibleAgain();
        ClassicPlayerCameraScriptComponent.SetAllMovementMultiplier(0f);
        ClassicPlayerCameraScriptComponent.ResetMovementToAddNextFrame();
        if (endOfCineAdditionalParameters == null)
            endOfCineAdditionalParameters = new CinematicManager.EndOfCineAdditionalParameters();
        // Only the x/y of the local cinematic offset is added to the base position and cleared
        // from the local offset, so that only its z remains to be eased out below.
        Vector3 dist = ClassicPlayerCameraScriptComponent.GetCineLocalPosition();
        dist.z = 0;
        if (endOfCineAdditionalParameters.reactivateNormalCameraMovement)
        {
            ClassicPlayerCameraScriptComponent.SetPosition(ClassicPlayerCameraScriptComponent.GetPosition() + dist);
            ClassicPlayerCameraScriptComponent.SetCineLocalPosition(new Vector3(0, 0, ClassicPlayerCameraScriptComponent.GetCineLocalPosition().z));
        }

        // A timeTransOut of zero or less skips the loop entirely, and the code after it runs at
        // once.
        while (t <= 1f && timeTransOut > 0f)
        {
            float effectiveValue = 0f;
            t = (Time.time - startTime) / timeTransOut;
            if (transitionCurveOut != null && transitionCurveOut.keys.Length != 0)
            {
                effectiveValue = transitionCurveOut.Evaluate(t);
            }
            else effectiveValue = t;
            if (endOfCineAdditionalParameters.reactivateNormalCameraMovement)
            {
                // Movement returns gradually, reaching a multiplier of 0.125 at the end of the
                // curve.
                ClassicPlayerCameraScriptComponent.SetAllMovementMultiplier(0.125f * effectiveValue);
                // The start point is re-read from the camera every frame, so this is a progressive
                // approach toward z = 0 rather than a blend from a fixed start like the else
                // branch.
                ClassicPlayerCameraScriptComponent.SetCineLocalPosition(MagicAnimation.SmoothStep(ClassicPlayerCameraScriptComponent.GetCineLocalPosition(), new Vector3(ClassicPlayerCameraScriptComponent.GetCineLocalPosition().x, ClassicPlayerCameraScriptComponent.GetCineLocalPosition().y, 0), effectiveValue));
            }
            else
            {
                ClassicPlayerCameraScriptComponent.SetCineLocalPosition(Vector3.Lerp(startPos, Vector3.zero, effectiveValue));
            }
            // Field of view is only driven here when no trigger switching time is set or the
            // camera cannot take trigger interpolation during a cinematic.
            if (modifiedByTriggersSwitchingTime == 0 || !ClassicPlayerCameraScriptComponent.CanTakeInterpolateTriggerDuringCine)
                ClassicPlayerCameraScriptComponent.DesiredFieldOfView = Mathf.SmoothStep(startFov, SingletonScriptableObject<CameraGlobalParameters>.Instance.normalCameraFoV, effectiveValue);
            yield return null;
        }
        SerializedSingletonMagic<ClassicPlayerCamera>.singleton.ChangeAllMovementMultiplier(ClassicPlayerCameraScriptComponent.GetMaxAllMovementMultiplier(), 1f, 2f);
        ClassicPlayerCameraScriptComponent.MaxTimeOffCam = oldMaxTimeOffCamVal;
        // The remaining local cinematic rotation is folded into the base rotation and then
        // cleared, so the view direction carries over into gameplay.
        ClassicPlayerCameraScriptComponent.SetRotation(ClassicPlayerCameraScriptComponent.GetRotation() * ClassicPlayerCameraScriptComponent.GetCineLocalRotation());
        ClassicPlayerCameraScriptComponent.SetCineLocalRotation(Quaternion.identity);
        ClassicPlayerCameraScriptComponent.SafeZoneSizeRatio = 1f;
        CinematicManager.EffectiveEndCine();
        ClassicPlayerCameraScriptComponent.MaxTimeOffCam = SingletonScriptableObject<CameraGlobalParameters>.Instance.normalTimeBeforeDeathPlayerOffCam;
    }
    #endregion
    /// <summary>
    /// Main-camera mode stores the target, durations and curves, freezes the player camera's
    /// movement and player tracking, pins its target to the current position, records z, and starts
    /// the follow coroutine. Separate-camera mode places the cinematic Camera on the player
    /// camera's pose and field of view, activates it, disables the player camera component, and
    /// lets LateUpdate blend it.
    /// </summary>
    public void SwitchFromGameToCine(
        Camera cameraTgt,
        float transIn,
        float transOut,
        AnimationCurve transitionCurveIn = null,
        AnimationCurve transitionCurveOut = null,
        bool useMainCamera = true, CinematicManager.EndOfCineAdditionalParameters endOfCineAdditionalParameters = null)
    {
        this.useMainCamera = useMainCamera;

        if (useMainCamera)
        {
            // Calls made while a separate-camera entry blend is running are ignored in this
            // branch, but endOfCineAdditionalParameters is still overwritten below.
            if (!isSwitchingToCine) // We are now not conflicting with triggers
            {
                cameraTarget = cameraTgt.gameObject;
                cameraTargetComponent = cameraTgt;
                timeTransIn = transIn;
                timeTransOut = transOut;
                this.transitionCurveIn = transitionCurveIn;
                this.transitionCurveOut = transitionCurveOut;
                ClassicPlayerCameraScriptComponent.EnabledMovementBehavior = false;
                ClassicPlayerCameraScriptComponent.GetPlayersInUpdate = false;
                ClassicPlayerCameraScriptComponent.SetCamTarget(ClassicPlayerCameraScriptComponent.GetPosition());
                zBeforeCine = ClassicPlayerCameraScriptComponent.GetPosition().z;
                // Any previous follow or exit coroutine is stopped first, so only one drives the
                // camera.
                if (mainCameraFollowCine != null) StopCoroutine(mainCameraFollowCine);
                mainCameraFollowCine = StartCoroutine(MainCameraFollowCineCam());
            }
        }
        else
        {
            // In this branch the curves are not stored, so LateUpdate keeps using whatever curves
            // a previous main-camera entry left.
            if (!isSwitchingToCine)
            {
                isSwitchingToCine = true;
                isSwitchingToGame = false;
                cameraTarget = cameraTgt.gameObject;
                cameraTargetComponent = cameraTgt;
                targetCinematicTransition = new CameraTarget
                {
                    fieldOfView = cameraTargetComponent.fieldOfView,
                    transform = cameraTgt.transform
                };

                timeTransIn = transIn;
                timeTransOut = transOut;

                // The cinematic camera starts exactly at the player camera's position, rotation
                // and desired field of view before it is activated.
                cameraTargetComponent.transform.position = ClassicPlayerCameraScriptComponent.GetPosition();
                cameraTargetComponent.transform.rotation = ClassicPlayerCameraScriptComponent.GetRotation();
                cameraTargetComponent.fieldOfView = ClassicPlayerCameraScriptComponent.DesiredFieldOfView;

                ClassicPlayerCamera.ActivateCamera(cameraTargetComponent);

                ClassicPlayerCameraScriptComponent.DisableCameraComp();
                timeAfterStartedTransition = 0;
            }
        }
        // This is assigned in both modes and even when the entry was ignored.
        this.endOfCineAdditionalParameters = endOfCineAdditionalParameters;
    }

    /// <summary>
    /// Main-camera mode replaces the follow coroutine with the timed exit. Separate-camera mode
    /// snapshots the cinematic camera into targetCinematicTransitionOut and sets isSwitchingToGame,
    /// and from then on LateUpdate blends back and ends the cinematic. This depends on cameraTarget
    /// and cameraTargetComponent from the entry call.
    /// </summary>
    public void SwitchFromCineToGame(bool useMainCamera)
    {
        this.useMainCamera = useMainCamera;
        if (useMainCamera)
        {
            if (mainCameraFollowCine != null) StopCoroutine(mainCameraFollowCine);
            mainCameraFollowCine = StartCoroutine(MainCameraFollowTimedGoBackToNormal());
        }
        else
        {
            // A repeated exit call during a running exit blend is ignored, so the snapshot is not
            // retaken midway.
            if (!isSwitchingToGame)
            {
                isSwitchingToCine = false;
                isSwitchingToGame = true;
                timeAfterStartedTransition = 0;
                ClassicPlayerCamera.ActivateCamera(cameraTargetComponent);
                targetCinematicTransitionOut = new CameraTarget
                {
                    fieldOfView = cameraTargetComponent.fieldOfView,
                    transform = cameraTarget.transform
                };
            }
        }
    }

    //Method to not do any translation/rotation/fov transition to enter/exit cine mode
    public void SwitchFromGameToCineCut(
        Camera cameraTgt,
        float transIn,
        float transOut,
        AnimationCurve transitionCurveIn = null,
        AnimationCurve transitionCurveOut = null,
        bool useMainCamera = true,
        CinematicManager.EndOfCineAdditionalParameters endOfCineAdditionalParameters = null)
    {
        this.useMainCamera = useMainCamera;
        if (useMainCamera)
        {
            if (!isSwitchingToCine) // We are now not conflicting with triggers
            {
                cameraTarget = cameraTgt.gameObject;
                cameraTargetComponent = cameraTgt;
                timeTransIn = transIn;
                timeTransOut = transOut;
                this.transitionCurveIn = transitionCurveIn;
                this.transitionCurveOut = transitionCurveOut;
                ClassicPlayerCameraScriptComponent.EnabledMovementBehavior = false;
                ClassicPlayerCameraScriptComponent.GetPlayersInUpdate = false;
                zBeforeCine = ClassicPlayerCameraScriptComponent.GetPosition().z;
                ClassicPlayerCameraScriptComponent.SetCamTarget(ClassicPlayerCameraScriptComponent.GetPosition());
                if (mainCameraFollowCine != null) StopCoroutine(mainCameraFollowCine);
                mainCameraFollowCine = StartCoroutine(MainCameraFollowCineCam());
            }
        }
        else
        {
            // Separate-camera cut: the cinematic Camera is activated where it already stands,
            // without being moved to the player camera's pose.
            timeTransIn = transIn;
            timeTransOut = transOut;
            cameraTarget = cameraTgt.gameObject;
            cameraTargetComponent = cameraTgt;
            ClassicPlayerCamera.ActivateCamera(cameraTargetComponent);

            ClassicPlayerCameraScriptComponent.DisableCameraComp();
            // Clearing the flag keeps LateUpdate from blending after the cut.
            isSwitchingToCine = false;
        }

        this.endOfCineAdditionalParameters = endOfCineAdditionalParameters;
    }

    //Call a method to Cut the cine to game camera translation/rotation/fov transition
    public void SwitchFromCineToGameCut(bool useMainCamera)
    {
        this.useMainCamera = useMainCamera;

        if (useMainCamera)
        {
            if (mainCameraFollowCine != null) StopCoroutine(mainCameraFollowCine);

            SerializedSingletonMagic<ClassicPlayerCamera>.singleton.FadeOutThenInCamera();

            // No blend happens here. Every camera value is reset in one step by the delayed call.
            MagicUtility.RunAfter(() =>
            {
                EffectiveEndOfCutCine();
            }, 2, PauseManager.IsPaused);
        }
        else
        {
            ClassicPlayerCamera.ActivateCamera(cameraTargetComponent);
            ClassicPlayerCameraScriptComponent.EnableCameraComp();
            cameraTargetComponent.enabled = false;
            CinematicManager.EffectiveEndCine();
        }
    }

    /// <summary>
    /// Puts every value the cinematic changed back to its gameplay setting in one step. Movement,
    /// player tracking, field of view, movement multiplier and off-camera time all return to
    /// normal. The camera target is refreshed and the camera snapped to it before the cinematic
    /// manager is told the cinematic has ended.
    /// </summary>
    private void EffectiveEndOfCutCine()
    {
        // With timeTransOut at zero, a later timed exit would skip its blending loop.
        timeTransOut = 0;

        // As in the timed exit, the x/y of the local offset moves into the base position and the
        // local offset is then cleared.
        Vector3 dist = ClassicPlayerCameraScriptComponent.GetCineLocalPosition();
        dist.z = 0;
        ClassicPlayerCameraScriptComponent.SetPosition(ClassicPlayerCameraScriptComponent.GetPosition() + dist);

        ClassicPlayerCameraScriptComponent.SetCineLocalPosition(Vector3.zero);
        ClassicPlayerCameraScriptComponent.SafeZoneSizeRatio = 1f;
        ClassicPlayerCameraScriptComponent.SetCineLocalRotation(Quaternion.identity);
        ClassicPlayerCameraScriptComponent.EnabledMovementBehavior = true;
        ClassicPlayerCameraScriptComponent.GetPlayersInUpdate = true;
        ClassicPlayerCameraScriptComponent.DesiredFieldOfView = SingletonScriptableObject<CameraGlobalParameters>.Instance.normalCameraFoV;
        ClassicPlayerCameraScriptComponent.SetAllMovementMultiplier(1f);
        ClassicPlayerCameraScriptComponent.MaxTimeOffCam = SingletonScriptableObject<CameraGlobalParameters>.Instance.normalTimeBeforeDeathPlayerOffCam;
        ClassicPlayerCameraScriptComponent.ResetMovementToAddNextFrame();
        CinematicManager.MakeAllPlayerVisibleAgain();
        // The target is refreshed first so that the snap on the next line uses the current
        // gameplay target rather than the one pinned on entry.
        ClassicPlayerCameraScriptComponent.ForceUpdateCameraTarget();
        ClassicPlayerCameraScriptComponent.SetPosition(ClassicPlayerCameraScriptComponent.GetCamTarget());
        CinematicManager.EffectiveEndCine();
    }

    //Call when time is paused, so the cine won't act weirdly.
    public void StopCineCoroutines(bool setOldPos = true)
    {
        if (mainCameraFollowCine != null)
        {
            StopCoroutine(mainCameraFollowCine);
            if (setOldPos)
                ClassicPlayerCameraScriptComponent.SetPosition(new Vector3(ClassicPlayerCameraScriptComponent.GetPosition().x, ClassicPlayerCameraScriptComponent.GetPosition().y, zBeforeCine));
        }
    }

    #endregion From/To Cine And Game && MainCameraFollowCineCam

    #region Triggers and cine camera stuff
    /// <summary>
    /// Wraps MonoBehaviour.enabled. Disabling the component stops LateUpdate, and with it both
    /// cinematic blending and trigger blending.
    /// </summary>
    public bool Enabled { get => enabled; set => enabled = value; }

    //Triggers calling stuff in the cine and normal mode.
    private void CameraChangesFromTrigger(bool canSwitchPosRotFieldOfViewFromTrigger)
    {
        if (canSwitchPosRotFieldOfViewFromTrigger)
        {
            if (resetTriggerValue)
            {
                // With a duration of 0 this test fails, since elapsed time is never negative, so
                // the reset branch never divides by zero.
                if (timeSinceStartedModifyingByTriggers < modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio)
                {
                    // When dezooming is not allowed in play mode and the snapshot z is positive,
                    // the reset is held. Elapsed time is not advanced, so it resumes where it
                    // stopped.
                    if (Application.isPlaying && !SerializedSingletonMagic<ClassicPlayerCamera>.singleton.CanDezoom && currentPositionOffsetFromTrigger.z > 0) return;
                    timeSinceStartedModifyingByTriggers += MagicUtility.GetEditorDeltaTime(ClassicPlayerCameraScriptComponent.UpdateWhenGameInPause);
                    Mathf.Min(timeSinceStartedModifyingByTriggers, modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio);

                    float effectiveValue = timeSinceStartedModifyingByTriggers / (modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio);

                    ClassicPlayerCameraScriptComponent.DesiredFieldOfView = Mathf.SmoothStep(currentFieldOfView, normalFieldOfView, effectiveValue);
                    // Position is eased twice: the blend value goes through Mathf.SmoothStep
                    // before MagicAnimation.SmoothStep.
                    ClassicPlayerCameraScriptComponent.SetCameraCompLocalPosition(MagicAnimation.SmoothStep(currentPositionOffsetFromTrigger, Vector3.zero, Mathf.SmoothStep(0f, 1f, effectiveValue)));
                    ClassicPlayerCameraScriptComponent.SetCameraCompLocalRotation(Quaternion.Lerp(Quaternion.Euler(currentRotationOffsetFromTrigger.x, currentRotationOffsetFromTrigger.y, currentRotationOffsetFromTrigger.z), Quaternion.identity, effectiveValue));
                }
            }
            else
            {
                if (timeSinceStartedModifyingByTriggers <= modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio)
                {
                    float zMax = desiredPositionOffsetFromTrigger.z;

                    // camMaxOverrideZ is how far the camera's world z is inside |maxZCamera|, and
                    // it turns negative once the camera is past that limit.
                    float camMaxOverrideZ = Mathf.Abs(SingletonScriptableObject<CameraGlobalParameters>.Instance.maxZCamera) - Mathf.Abs(ClassicPlayerCameraScriptComponent.GetCameraCompPosition().z);
                    // If the requested z is larger in magnitude than the current local z while the
                    // camera is already past the limit, the target z is pulled back. For example,
                    // with maxZCamera -20, world z -22, local z -5 and desired z -8, the override
                    // is 20 - 22 = -2, so zMax = -5 - (-2) = -3.
                    if (Mathf.Abs(ClassicPlayerCameraScriptComponent.GetCameraCompLocalPosition().z) - Mathf.Abs(desiredPositionOffsetFromTrigger.z) < 0f)
                    {
                        if (camMaxOverrideZ < 0f)
                            zMax = ClassicPlayerCameraScriptComponent.GetCameraCompLocalPosition().z - camMaxOverrideZ;
                    }

                    // When dezooming is not allowed, a target z below the snapshot z holds the
                    // blend without advancing time.
                    if (Application.isPlaying && !SerializedSingletonMagic<ClassicPlayerCamera>.singleton.CanDezoom && zMax < currentPositionOffsetFromTrigger.z)
                    {
                        return;
                    }
                    // Time only advances while strictly below the duration, while the check above
                    // uses <=. On the final frame the blend value can pass 1, and Mathf.SmoothStep
                    // and Quaternion.Lerp clamp it.
                    if (timeSinceStartedModifyingByTriggers < modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio)
                        timeSinceStartedModifyingByTriggers += MagicUtility.GetEditorDeltaTime(ClassicPlayerCameraScriptComponent.UpdateWhenGameInPause);
                    Mathf.Min(timeSinceStartedModifyingByTriggers, modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio);

                    Vector3 posOffset = new Vector3(desiredPositionOffsetFromTrigger.x, desiredPositionOffsetFromTrigger.y, zMax);

                    // With a zero duration the value is 1 and time never advances, so the target
                    // offsets are re-applied every frame.
                    float effectiveValue = modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio > 0f ? timeSinceStartedModifyingByTriggers / (modifiedByTriggersSwitchingTime * SingletonScriptableObject<CameraGlobalParameters>.Instance.cameraTriggerTimeRatio) : 1f;

                    ClassicPlayerCameraScriptComponent.DesiredFieldOfView = Mathf.SmoothStep(currentFieldOfView, fieldOfViewModifiedByTriggers, effectiveValue);
                    ClassicPlayerCameraScriptComponent.SetCameraCompLocalPosition(MagicAnimation.SmoothStep(currentPositionOffsetFromTrigger, posOffset, Mathf.SmoothStep(0f, 1f, effectiveValue)));
                    ClassicPlayerCameraScriptComponent.SetCameraCompLocalRotation(Quaternion.Lerp(Quaternion.Euler(currentRotationOffsetFromTrigger.x, currentRotationOffsetFromTrigger.y, currentRotationOffsetFromTrigger.z), Quaternion.Euler(desiredRotationOffsetFromTrigger.x, desiredRotationOffsetFromTrigger.y, desiredRotationOffsetFromTrigger.z), effectiveValue));
                }
            }
        }
    }

    /// <summary>
    /// Starts a new trigger blend from the camera's current local offset, rotation and field of
    /// view. The call is ignored when position, rotation and switching time all equal the current
    /// request, so a call that changes only the field of view has no effect.
    /// </summary>
    public void SwitchToNewPositionRotationFieldOfViewFromTrigger(Vector3 newPosOffset, Vector3 newRotOffset, float newFieldOfView, float switchingTime, bool resetTime = true)
    {
        if (newPosOffset != desiredPositionOffsetFromTrigger || newRotOffset != desiredRotationOffsetFromTrigger || switchingTime != modifiedByTriggersSwitchingTime)
        {
            desiredPositionOffsetFromTrigger = newPosOffset;
            desiredRotationOffsetFromTrigger = newRotOffset;
            currentPositionOffsetFromTrigger = ClassicPlayerCameraScriptComponent.GetCameraCompLocalPosition();
            currentRotationOffsetFromTrigger = ClassicPlayerCameraScriptComponent.GetCameraCompLocalRotation().eulerAngles;
            currentFieldOfView = ClassicPlayerCameraScriptComponent.DesiredFieldOfView;
            fieldOfViewModifiedByTriggers = newFieldOfView;
            // Only a request with no field of view (-1 or below) and both offsets zero selects the
            // blend-back branch.
            resetTriggerValue = fieldOfViewModifiedByTriggers <= -1f && desiredPositionOffsetFromTrigger == Vector3.zero && newRotOffset == Vector3.zero;
            modifiedByTriggersSwitchingTime = switchingTime;
            if (resetTime)
            {
                timeSinceStartedModifyingByTriggers = 0f;
            }
            else
			{
                // Without a time reset, the elapsed time is kept but capped at half the unscaled
                // switching time. For example, switching time 2 with 1.5 s elapsed continues from
                // 1.
                timeSinceStartedModifyingByTriggers = timeSinceStartedModifyingByTriggers > switchingTime * 0.5f ? switchingTime * 0.5f : timeSinceStartedModifyingByTriggers;
			}
        }
    }

    [System.Obsolete]
    public void ResetPositionRotationFieldOfViewFromTrigger()
    {
       // This snapshots the current values and clears the field of view and elapsed time, but it
       // leaves the desired offsets and resetTriggerValue unchanged.
       currentPositionOffsetFromTrigger = ClassicPlayerCameraScriptComponent.GetCameraCompLocalPosition();
       currentRotationOffsetFromTrigger = ClassicPlayerCameraScriptComponent.GetCameraCompLocalRotation().eulerAngles;
       currentFieldOfView = ClassicPlayerCameraScriptComponent.GetCameraCompEffectiveFieldOfView();
       fieldOfViewModifiedByTriggers = -1f;
       timeSinceStartedModifyingByTriggers = 0f;
    }

    /// <summary>
    /// Requests the neutral offsets and applies the first blend step immediately, without waiting
    /// for LateUpdate.
    /// </summary>
    public void ResetChangesFromTrigger(float switchingTime)
	{
        SwitchToNewPositionRotationFieldOfViewFromTrigger(Vector3.zero, Vector3.zero, -1, switchingTime);
        CameraChangesFromTrigger(true);
	}

    /// <summary>
    /// Advances the separate-camera entry or exit blend by one frame. It returns false while either
    /// is active so that LateUpdate skips trigger blending.
    /// </summary>
    private bool CinematicCameraChanges(bool canSwitchPosRotFieldOfViewFromTrigger)
    {
        if (useMainCamera)
        {
            return canSwitchPosRotFieldOfViewFromTrigger;
        }

        if (isSwitchingToCine) // To now all values, we change those values if the game is paused or not
        {
            if (timeAfterStartedTransition < 1f)
            {
                float effectiveValue = 0f;
                // Progress grows by deltaTime divided by the duration. For example, 0.02 / 0.5
                // adds 0.04 per frame and takes 25 frames. A zero duration gives an infinite step
                // for a positive deltaTime, and the clamp turns that into 1.
                timeAfterStartedTransition += Time.deltaTime / timeTransIn;
                timeAfterStartedTransition = Mathf.Clamp(timeAfterStartedTransition, 0f, 1f);
                if (transitionCurveIn != null && transitionCurveIn.keys.Length != 0)
                {
                    effectiveValue = transitionCurveIn.Evaluate(timeAfterStartedTransition);
                }
                else effectiveValue = timeAfterStartedTransition;

                // The start side is the player camera's live pose, read each frame, so the blend
                // follows a moving gameplay camera.
                cameraTarget.transform.position = MagicAnimation.SmoothStep(ClassicPlayerCameraScriptComponent.GetCameraCompPosition(), targetCinematicTransition.transform.position,
                    effectiveValue);
                cameraTarget.transform.rotation = Quaternion.Lerp(ClassicPlayerCameraScriptComponent.GetCameraCompRotation(), targetCinematicTransition.transform.rotation, effectiveValue);
                // The blended value is passed through
                // ClassicPlayerCamera.FromDesiredFovToEffectiveFov for this camera before being
                // assigned.
                cameraTargetComponent.fieldOfView = ClassicPlayerCamera.FromDesiredFovToEffectiveFov(Mathf.SmoothStep(ClassicPlayerCameraScriptComponent.GetCameraCompEffectiveFieldOfView(), targetCinematicTransition.fieldOfView, effectiveValue), cameraTargetComponent);
            }
            else
            {
                // The flag is cleared on the frame after progress reaches 1, and that frame still
                // suppresses triggers.
                isSwitchingToCine = false;
            }

            canSwitchPosRotFieldOfViewFromTrigger = false;
        }

        if (isSwitchingToGame)
        {
            if (timeAfterStartedTransition < 1f)
            {
                float effectiveValue = 0f;
                timeAfterStartedTransition += Time.deltaTime / timeTransOut;
                timeAfterStartedTransition = Mathf.Clamp(timeAfterStartedTransition, 0f, 1f);
                if (transitionCurveOut != null && transitionCurveOut.keys.Length != 0)
                {
                    effectiveValue = transitionCurveOut.Evaluate(timeAfterStartedTransition);
                }
                else effectiveValue = timeAfterStartedTransition;

                // The exit runs the opposite way: from the snapshot taken at exit start toward the
                // player camera's live pose.
                cameraTarget.transform.position = MagicAnimation.SmoothStep(targetCinematicTransitionOut.transform.position, ClassicPlayerCameraScriptComponent.GetCameraCompPosition(), effectiveValue);
                cameraTarget.transform.rotation = Quaternion.Lerp(targetCinematicTransitionOut.transform.rotation, ClassicPlayerCameraScriptComponent.GetCameraCompRotation(), effectiveValue);
                cameraTargetComponent.fieldOfView = ClassicPlayerCamera.FromDesiredFovToEffectiveFov(Mathf.SmoothStep(targetCinematicTransitionOut.fieldOfView, ClassicPlayerCameraScriptComponent.GetCameraCompEffectiveFieldOfView(), effectiveValue), cameraTargetComponent);
            }
            // The exit ends once progress reaches 1, or earlier when the cameras match. A squared
            // distance below 0.01 means within 0.1 units, and field of view and z rotation must
            // each be within MIN_DIST.
            if (timeAfterStartedTransition >= 1f || (
                    (cameraTarget.transform.position - ClassicPlayerCameraScriptComponent.GetCameraCompPosition()).sqrMagnitude < 0.01f &&
                    Mathf.Abs(cameraTargetComponent.fieldOfView - ClassicPlayerCameraScriptComponent.DesiredFieldOfView) < MIN_DIST &&
                    Mathf.Abs(cameraTarget.transform.rotation.eulerAngles.z - ClassicPlayerCameraScriptComponent.GetCameraCompRotation().eulerAngles.z) < MIN_DIST))
            {
                // The player camera component takes over the cinematic camera's final pose and
                // field of view, but only when an entry snapshot exists.
                if (targetCinematicTransition != null)
                {
                    ClassicPlayerCameraScriptComponent.SetCameraCompPosition(cameraTarget.transform.position);
                    ClassicPlayerCameraScriptComponent.SetCameraCompRotation(cameraTarget.transform.rotation);
                    ClassicPlayerCameraScriptComponent.SetCameraCompEffectiveFieldOfView(cameraTargetComponent.fieldOfView);
                }

                ClassicPlayerCameraScriptComponent.ActivateCamera();
                cameraTargetComponent.enabled = false;
                isSwitchingToGame = false;
                CinematicManager.EffectiveEndCine();
            }

            canSwitchPosRotFieldOfViewFromTrigger = false;
        }

        return canSwitchPosRotFieldOfViewFromTrigger;
    }

    #endregion Triggers and cine camera stuff
}

/// <summary>
/// Settings for the camera offset input: two input identifiers tagged GameplayInputName, an enable
/// flag, multipliers that default to 1, and reset timing values.
/// </summary>
public class PlayerCameraOffsetInputData : GameData
{
    [GameplayInputName]
    public int inputX;

    [GameplayInputName]
    public int inputY;
    public bool isInputEnable = true;
    public float cameraOffsetMultiplier = 1;
    public float cameraOffsetXOnlyMultiplier = 1;
    public float cameraOffsetYOnlyMultiplier = 1;
    public float cameraOffsetSpeedChangeMultiplier = 1;
    public float camResetAfter = 0.2f;
    public float camResetSpeed = 1;
}
