using UnityEngine;

/// <summary>
/// Brings the camera closer while an enemy is aware of the players. It moves
/// fightCameraEffectHandler, a pivot between the cine pivot and the camera, along its local z; it
/// adds its change to the pivot's position, so others (the god mode) may move the pivot too.
/// </summary>
public class FightZoom : SingletonMagic<FightZoom>
{
    public Transform fightCameraEffectHandler;
    /// <summary>
    /// How much closer the camera comes during a fight, in world units.
    /// </summary>
    public float fightZoomDistance = 2f;
    /// <summary>
    /// World units a second the zoom moves by.
    /// </summary>
    public float zoomSpeed = 2f;

    private float currentZoom;
    private bool handlerToPlace;

    public override void Awake()
    {
        base.Awake();
        if (fightCameraEffectHandler == null)
        {
            fightCameraEffectHandler = new GameObject("FightCameraEffectHandler").transform;
            fightCameraEffectHandler.SetParent(transform, false);
            handlerToPlace = true;
        }
    }

    /// <summary>
    /// A handler made here is put between the game camera's cine pivot and its camera.
    /// </summary>
    protected void Start()
    {
        ClassicPlayerCamera cam = SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
        if (!handlerToPlace || cam == null || cam.cineTransform == null || cam.CameraComp == null)
            return;
        fightCameraEffectHandler.SetParent(cam.cineTransform, false);
        cam.CameraComp.transform.SetParent(fightCameraEffectHandler, false);
        handlerToPlace = false;
    }

    protected void Update()
    {
        float target = IsInFight() ? fightZoomDistance : 0f;
        float step = zoomSpeed * Time.deltaTime;
        float next = currentZoom + Mathf.Clamp(target - currentZoom, -step, step);
        fightCameraEffectHandler.localPosition += Vector3.forward * (next - currentZoom);
        currentZoom = next;
    }

    /// <summary>
    /// True while the player detector of an enabled controller is aware of a player.
    /// </summary>
    public static bool IsInFight()
    {
        foreach (MagicCustomController controller in MagicCustomController.allControllers.ToList())
        {
            if (controller && controller.TryGetSpecificBehavior(out PlayerDetectorBehavior detector)
                && detector.CurrentState == PlayerDetectorBehavior.State.Aware)
                return true;
        }
        return false;
    }
}
