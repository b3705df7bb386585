/// <summary>
/// Camera settings shared by every level.
/// </summary>
public class CameraGlobalParameters : SingletonScriptableObject<CameraGlobalParameters>
{
    public float normalCameraFoV = 60f;

    /// <summary>
    /// Seconds a player may stay out of view.
    /// </summary>
    public float normalTimeBeforeDeathPlayerOffCam = 3f;

    /// <summary>
    /// Scales the switching time of every camera trigger.
    /// </summary>
    public float cameraTriggerTimeRatio = 1f;

    /// <summary>
    /// The farthest z the camera may reach when a trigger pulls it back.
    /// </summary>
    public float maxZCamera = -30f;
}
