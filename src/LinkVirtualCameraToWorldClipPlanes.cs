/*
 * Registers a virtual camera with CameraWorldClipPlanes for the player camera while it is enabled,
 * so it receives the world clip planes. Removal on disable waits three seconds, and enabling again
 * within that time cancels the pending removal.
 */
using Cinemachine;
using Magic.Helpers;
using UnityEngine;

public class LinkVirtualCameraToWorldClipPlanes : MonoBehaviour
{
    public CinemachineVirtualCamera virtualCam;
    DelayableManager.DelayableData disableAction;
    public void Awake()
    {
        if (virtualCam == null)
        {
            virtualCam = GetComponent<CinemachineVirtualCamera>();
        }
    }

    public void OnEnable()
    {
        if (disableAction != null)
        {
            MagicUtility.CancelRunAfter(disableAction);
            disableAction = null;
        }

        if (SingletonMagic<CameraWorldClipPlanes>.singleton)
        {
            SingletonMagic<CameraWorldClipPlanes>.singleton.AddTemporaryVirtualCam(
                SerializedSingletonMagic<ClassicPlayerCamera>.singleton.CameraComp, virtualCam);
        }
    }

    public void OnDisable()
    {
        if (!SingletonMagic<CameraWorldClipPlanes>.singleton) return;

        // Until the delayed call runs, the virtual camera keeps receiving clip planes and keeps
        // the brain on manual updates.
        disableAction = MagicUtility.RunAfter(() =>
        {
            SingletonMagic<CameraWorldClipPlanes>.singleton.RemoveTemporaryVirtualCam(
                SerializedSingletonMagic<ClassicPlayerCamera>.singleton.CameraComp, virtualCam);
            disableAction = null;
        }, 3f, false);
    }
}
