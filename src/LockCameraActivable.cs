using UnityEngine;

/// <summary>
/// While activated, the camera stops following the players and holds on lockTarget (this object
/// when empty), as when a menu of an NPC is open.
/// </summary>
public class LockCameraActivable : MonoBehaviour
{
    public Transform lockTarget;

    private bool activated;
    private bool playersFollowedBefore;

    public void Activate()
    {
        ClassicPlayerCamera cam = SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
        if (activated || cam == null)
            return;

        Vector3 target = (lockTarget != null ? lockTarget : transform).position;
        playersFollowedBefore = cam.GetPlayersInUpdate;
        cam.GetPlayersInUpdate = false;
        cam.SetCamTarget(new Vector3(target.x, target.y, cam.GetCamTarget().z));
        activated = true;
    }

    public void Deactivate()
    {
        ClassicPlayerCamera cam = SerializedSingletonMagic<ClassicPlayerCamera>.singleton;
        if (!activated)
            return;

        activated = false;
        if (cam != null)
            cam.GetPlayersInUpdate = playersFollowedBefore;
    }

    private void OnDisable()
    {
        Deactivate();
    }
}
