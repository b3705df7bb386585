using System.Collections;
using System.Collections.Generic;
using Magic.Helpers;
using Magic.UI;
using UnityEngine;

/// <summary>
/// The game camera. Its root follows a target, the centre of the players drawn toward the
/// influences, with the joystick offset and kept inside the active CameraFrame. Rig: the root
/// (follows the target) holds the cine pivot (poses of cinematics and zooms), which holds the
/// camera component (offsets of camera triggers).
/// </summary>
public class ClassicPlayerCamera : SerializedSingletonMagic<ClassicPlayerCamera>
{
    /// <summary>
    /// The aspect ratio that desired fields of view are set for.
    /// </summary>
    private const float ReferenceAspect = 16f / 9f;

    public Transform cineTransform;
    [SerializeField] private Camera cameraComp;
    [SerializeField] private Camera cameraCompPlayground;

    /// <summary>
    /// From the centre of the players to the camera; z is the camera's distance.
    /// </summary>
    public Vector3 targetOffset = new Vector3(0f, 2f, -15f);

    /// <summary>
    /// Seconds the root takes to catch up with its target at full movement.
    /// </summary>
    public float followTime = 0.3f;

    /// <summary>
    /// Half width and half height of the zone around the root in which the target moves without
    /// the root following.
    /// </summary>
    public Vector2 safeZoneSize = new Vector2(1f, 0.5f);

    public float maxAllMovementMultiplier = 1f;

    /// <summary>
    /// 0 takes the global default.
    /// </summary>
    [SerializeField] private float normalDesiredFieldOfView;
    [SerializeField] private bool updateWhenGameInPause;
    [SerializeField] private bool canTakeInterpolateTriggerDuringCine = true;

    private readonly List<InfluenceTarget> influences = new List<InfluenceTarget>();
    private Vector3 camTarget;
    private Vector3 velocity;
    private float allMovementMultiplier = 1f;
    private Coroutine movementMultiplierChange;

    public Camera CameraComp => cameraComp;

    /// <summary>
    /// The camera that renders the playground; the main one when there is no other.
    /// </summary>
    public Camera CameraCompPlayground => cameraCompPlayground != null ? cameraCompPlayground : cameraComp;

    public float NormalDesiredFieldOfView => normalDesiredFieldOfView;

    /// <summary>
    /// The field of view at a 16:9 aspect; the camera gets the one that shows the same width at
    /// its own aspect.
    /// </summary>
    public float DesiredFieldOfView { get; set; }

    public float MaxTimeOffCam { get; set; }
    public float SafeZoneSizeRatio { get; set; } = 1f;
    public bool EnabledMovementBehavior { get; set; } = true;

    /// <summary>
    /// While false the target stays where it was set.
    /// </summary>
    public bool GetPlayersInUpdate { get; set; } = true;

    public bool UpdateWhenGameInPause => updateWhenGameInPause;
    public bool CanDezoom { get; set; } = true;
    public bool CanTakeInterpolateTriggerDuringCine => canTakeInterpolateTriggerDuringCine;
    public bool BlockedJoystickMovement { get; set; }

    /// <summary>
    /// The look offset from the player's stick, in world units.
    /// </summary>
    public Vector2 RuntimeOffset { get; set; }

    /// <summary>
    /// Follow speed multipliers per axis.
    /// </summary>
    public float FollowX { get; set; } = 1f;
    public float FollowY { get; set; } = 1f;

    public override void Awake()
    {
        base.Awake();

        if (cameraComp == null)
            cameraComp = GetComponentInChildren<Camera>();
        if (cameraComp == null)
        {
            GameObject cameraObject = new GameObject("Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.SetParent(transform, false);
            cameraComp = cameraObject.AddComponent<Camera>();
        }
        if (cineTransform == null)
        {
            cineTransform = new GameObject("CinePivot").transform;
            cineTransform.SetParent(transform, false);
            cameraComp.transform.SetParent(cineTransform, false);
        }

        CameraGlobalParameters parameters = SingletonScriptableObject<CameraGlobalParameters>.Instance;
        DesiredFieldOfView = normalDesiredFieldOfView > 0f ? normalDesiredFieldOfView : parameters.normalCameraFoV;
        MaxTimeOffCam = parameters.normalTimeBeforeDeathPlayerOffCam;
        allMovementMultiplier = maxAllMovementMultiplier;
        camTarget = transform.position;
    }

    private void LateUpdate()
    {
        if (PauseManager.IsTimePaused && !updateWhenGameInPause)
            return;

        float deltaTime = MagicUtility.GetEditorDeltaTime(updateWhenGameInPause);

        if (GetPlayersInUpdate)
            camTarget = ComputeTarget(camTarget);

        if (EnabledMovementBehavior)
            Follow(deltaTime);

        if (cameraComp != null)
            cameraComp.fieldOfView = FromDesiredFovToEffectiveFov(DesiredFieldOfView, cameraComp);
    }

    public void SetCamTarget(Vector3 target) => camTarget = target;
    public Vector3 GetCamTarget() => camTarget;

    public void ForceUpdateCameraTarget()
    {
        camTarget = ComputeTarget(camTarget);
    }

    public void AddInfluence(InfluenceTarget influence)
    {
        if (influence != null && !influences.Contains(influence))
            influences.Add(influence);
    }

    public void RemoveInfluence(InfluenceTarget influence)
    {
        influences.Remove(influence);
    }

    public void ClearAllInfluences()
    {
        influences.Clear();
    }

    /// <summary>
    /// Puts the camera over pos at once, keeping its distance.
    /// </summary>
    public void TeleportCamTo(Vector3 pos)
    {
        Vector3 position = new Vector3(pos.x, pos.y, transform.position.z);
        transform.position = position;
        camTarget = position;
        velocity = Vector3.zero;
    }

    /// <summary>
    /// Without any spawned player the target is fallback.
    /// </summary>
    private Vector3 ComputeTarget(Vector3 fallback)
    {
        Vector3 sum = Vector3.zero;
        int count = 0;
        foreach (UserControllableSimple player in PlayerSpawner.SpawnedPlayers)
        {
            if (player == null || player.controller == null)
                continue;
            sum += player.controller.transform.position;
            count++;
        }
        if (count == 0)
            return fallback;

        Vector3 centre = sum / count;
        float totalWeight = 1f;
        foreach (InfluenceTarget influence in influences)
        {
            if (influence == null || influence.influenceTarget == null || influence.influence <= 0f)
                continue;
            centre += influence.influenceTarget.position * influence.influence;
            totalWeight += influence.influence;
        }
        centre /= totalWeight;

        if (!BlockedJoystickMovement)
            centre += (Vector3)RuntimeOffset;

        return CameraFrame.ClampToActiveFrame(new Vector3(centre.x + targetOffset.x, centre.y + targetOffset.y, targetOffset.z));
    }

    private void Follow(float deltaTime)
    {
        Vector3 position = transform.position;
        float halfWidth = safeZoneSize.x * SafeZoneSizeRatio;
        float halfHeight = safeZoneSize.y * SafeZoneSizeRatio;
        float x = SmoothDamp(position.x, OutOfZone(position.x, camTarget.x, halfWidth), ref velocity.x, allMovementMultiplier * FollowX, deltaTime);
        float y = SmoothDamp(position.y, OutOfZone(position.y, camTarget.y, halfHeight), ref velocity.y, allMovementMultiplier * FollowY, deltaTime);
        float z = SmoothDamp(position.z, camTarget.z, ref velocity.z, allMovementMultiplier, deltaTime);
        transform.position = new Vector3(x, y, z);
    }

    /// <summary>
    /// Where the root must go so that target is back on the edge of the zone; current when it is
    /// inside.
    /// </summary>
    private static float OutOfZone(float current, float target, float halfSize)
    {
        if (target > current + halfSize)
            return target - halfSize;
        if (target < current - halfSize)
            return target + halfSize;
        return current;
    }

    /// <summary>
    /// A critically damped spring toward target; a speed of 0 or less holds the value still.
    /// </summary>
    private float SmoothDamp(float current, float target, ref float currentVelocity, float speed, float deltaTime)
    {
        if (speed <= 0f || deltaTime <= 0f)
        {
            currentVelocity = 0f;
            return current;
        }

        float omega = 2f * speed / Mathf.Max(0.0001f, followTime);
        float x = omega * deltaTime;
        float exp = 1f / (1f + x + 0.48f * x * x + 0.235f * x * x * x);
        float change = current - target;
        float temp = (currentVelocity + omega * change) * deltaTime;
        currentVelocity = (currentVelocity - omega * temp) * exp;
        return target + (change + temp) * exp;
    }

    /// <summary>
    /// The next frame starts from rest instead of carrying the current speed on.
    /// </summary>
    public void ResetMovementToAddNextFrame()
    {
        velocity = Vector3.zero;
    }

    public void SetAllMovementMultiplier(float multiplier)
    {
        if (movementMultiplierChange != null)
        {
            StopCoroutine(movementMultiplierChange);
            movementMultiplierChange = null;
        }
        allMovementMultiplier = multiplier;
    }

    public float GetMaxAllMovementMultiplier() => maxAllMovementMultiplier;

    /// <summary>
    /// Moves the multiplier to multiplier over duration seconds, after delay seconds.
    /// </summary>
    public void ChangeAllMovementMultiplier(float multiplier, float duration, float delay)
    {
        SetAllMovementMultiplier(allMovementMultiplier);
        movementMultiplierChange = StartCoroutine(ChangeMovementMultiplier(multiplier, duration, delay));
    }

    private IEnumerator ChangeMovementMultiplier(float multiplier, float duration, float delay)
    {
        if (delay > 0f)
            yield return new WaitForSeconds(delay);

        float start = allMovementMultiplier;
        float time = 0f;
        while (time < duration)
        {
            time += Time.deltaTime;
            allMovementMultiplier = Mathf.Lerp(start, multiplier, time / duration);
            yield return null;
        }
        allMovementMultiplier = multiplier;
        movementMultiplierChange = null;
    }

    public Vector3 GetPosition() => transform.position;
    public void SetPosition(Vector3 position) => transform.position = position;
    public Quaternion GetRotation() => transform.rotation;
    public void SetRotation(Quaternion rotation) => transform.rotation = rotation;

    public Vector3 GetCineLocalPosition() => cineTransform.localPosition;
    public void SetCineLocalPosition(Vector3 position) => cineTransform.localPosition = position;
    public Quaternion GetCineLocalRotation() => cineTransform.localRotation;
    public void SetCineLocalRotation(Quaternion rotation) => cineTransform.localRotation = rotation;
    public void SetCinePosition(Vector3 position) => cineTransform.position = position;
    public void SetCineRotation(Quaternion rotation) => cineTransform.rotation = rotation;

    public Vector3 GetCameraCompPosition() => cameraComp.transform.position;
    public void SetCameraCompPosition(Vector3 position) => cameraComp.transform.position = position;
    public Quaternion GetCameraCompRotation() => cameraComp.transform.rotation;
    public void SetCameraCompRotation(Quaternion rotation) => cameraComp.transform.rotation = rotation;
    public Vector3 GetCameraCompLocalPosition() => cameraComp.transform.localPosition;
    public void SetCameraCompLocalPosition(Vector3 position) => cameraComp.transform.localPosition = position;
    public Quaternion GetCameraCompLocalRotation() => cameraComp.transform.localRotation;
    public void SetCameraCompLocalRotation(Quaternion rotation) => cameraComp.transform.localRotation = rotation;

    public float GetCameraCompEffectiveFieldOfView() => cameraComp.fieldOfView;

    public void SetCameraCompEffectiveFieldOfView(float fieldOfView)
    {
        cameraComp.fieldOfView = fieldOfView;
        DesiredFieldOfView = FromEffectiveFovToDesiredFov(fieldOfView, cameraComp);
    }

    /// <summary>
    /// Zooms of triggers and cinematics end: the pivot's z and the field of view go back to normal.
    /// </summary>
    public void ResetPotentialZoom()
    {
        Vector3 local = cineTransform.localPosition;
        cineTransform.localPosition = new Vector3(local.x, local.y, 0f);
        DesiredFieldOfView = normalDesiredFieldOfView > 0f ? normalDesiredFieldOfView : SingletonScriptableObject<CameraGlobalParameters>.Instance.normalCameraFoV;
    }

    /// <summary>
    /// On an aspect narrower than 16:9 the vertical field of view widens so the view keeps its
    /// width.
    /// </summary>
    public static float FromDesiredFovToEffectiveFov(float desiredFov, Camera camera)
    {
        if (camera == null || camera.aspect >= ReferenceAspect)
            return desiredFov;

        float halfTan = Mathf.Tan(desiredFov * 0.5f * Mathf.Deg2Rad) * ReferenceAspect / camera.aspect;
        return 2f * System.MathF.Atan(halfTan) * Mathf.Rad2Deg;
    }

    private static float FromEffectiveFovToDesiredFov(float effectiveFov, Camera camera)
    {
        if (camera == null || camera.aspect >= ReferenceAspect)
            return effectiveFov;

        float halfTan = Mathf.Tan(effectiveFov * 0.5f * Mathf.Deg2Rad) * camera.aspect / ReferenceAspect;
        return 2f * System.MathF.Atan(halfTan) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Makes camera render.
    /// </summary>
    public static void ActivateCamera(Camera camera)
    {
        if (camera == null)
            return;
        camera.gameObject.SetActive(true);
        camera.enabled = true;
    }

    public void ActivateCamera()
    {
        ActivateCamera(cameraComp);
    }

    public void EnableCameraComp() => cameraComp.enabled = true;
    public void DisableCameraComp() => cameraComp.enabled = false;

    /// <summary>
    /// Fades to black and back after two seconds, the time a cut back from a cinematic takes.
    /// </summary>
    public void FadeOutThenInCamera()
    {
        FadeTransitionManager fader = SingletonNoEdit<FadeTransitionManager>.singleton;
        if (fader == null)
            return;

        fader.DoFadeOut();
        MagicUtility.RunAfter(() => fader.DoFadeIn(), 2f, PauseManager.IsPaused);
    }

}
