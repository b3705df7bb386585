/*
 * Keeps the clip planes of several cameras fixed in world depth. Each ClipPlaneWorldSpace stores
 * near and far as world z values. Every frame they are turned into distances from that camera's
 * current z and written to the camera, its assigned virtual camera and any temporary virtual
 * cameras. Temporary virtual cameras are registered through AddTemporaryVirtualCam and
 * RemoveTemporaryVirtualCam. While any are registered, Update and LateUpdate both call
 * ManualUpdate on the CinemachineBrain, and LateUpdate then writes the planes again on top of what
 * the brain applied. The particle camera is pinned to a fixed z in each Update.
 */
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;

[ExecuteInEditMode]
public class CameraWorldClipPlanes : SingletonMagic<CameraWorldClipPlanes>
{
    public float background = 0.1f;
    public float foreground = -2f;

    public float[] clippingPlanes;
    public ClipPlaneWorldSpace[] clipPlaneWorldSpaces;
    public Transform particulesCam;

    private const float paticulesCamPositionZ = -0.01f;

    [System.Serializable]
    public class ClipPlaneWorldSpace
    {
        public Camera camera;
        public float near;
        public float far;

        public CinemachineVirtualCamera cinemachineVirtualCamera;
        
        public List<CinemachineVirtualCamera> TempVirtualCamera { get; set; } = new List<CinemachineVirtualCamera>();
    }

    /// <summary>
    /// Scratch fields reused by the loops below; c is overwritten by both
    /// UpdateCameraWorldClipPlanes and NeedManualUpdate.
    /// </summary>
    private ClipPlaneWorldSpace c;
    private CinemachineBrain cinemachineBrain;
    private float near;
    private float far;
    private float zPos;
    /// <summary>
    /// The real camera's near plane is set this much closer than the lens value.
    /// </summary>
    private const float OVERLAP = 0.02f;

    public void Start()
    {
        if (cinemachineBrain == null)
        {
            cinemachineBrain = GetComponent<CinemachineBrain>();
        }
    }

    public void Update()
    {
        if (NeedManualUpdate())
        {
            cinemachineBrain.ManualUpdate();
        }

        UpdateCameraWorldClipPlanes();
        particulesCam.position = new Vector3(particulesCam.position.x, particulesCam.position.y, paticulesCamPositionZ);
    }

    private void UpdateCameraWorldClipPlanes()
    {
        for (int i = 0; i < clipPlaneWorldSpaces.Length; i++)
        {
            c = clipPlaneWorldSpaces[i];

            zPos = c.camera.transform.position.z;
            // Example: a camera at z -10 with near 0 and far 6000 gives lens planes 10 and 6010
            // and a camera near plane of 9.98; the 0.1 floor keeps near positive when the world
            // plane lies at or behind the camera.
            near = Mathf.Max(0.1f, c.near - zPos);
            far = c.far - zPos;

            if (c.cinemachineVirtualCamera != null)
            {
                c.cinemachineVirtualCamera.m_Lens.NearClipPlane = near;
                c.cinemachineVirtualCamera.m_Lens.FarClipPlane = far;
            }

            if (c.TempVirtualCamera != null)
            {
                for (int j = 0; j < c.TempVirtualCamera.Count; j++)
                {
                    c.TempVirtualCamera[j].m_Lens.NearClipPlane = near;
                    c.TempVirtualCamera[j].m_Lens.FarClipPlane = far;
                }
            }

            c.camera.nearClipPlane = near - OVERLAP;
            c.camera.farClipPlane = far;
        }
    }

    public void LateUpdate()
    {
        if (NeedManualUpdate())
        {
            cinemachineBrain.ManualUpdate();
            UpdateCameraWorldClipPlanes();
        }
    }

    /// <summary>
    /// True as soon as any entry holds at least one temporary virtual camera.
    /// </summary>
    private bool NeedManualUpdate()
    {
        for (int i = 0; i < clipPlaneWorldSpaces.Length; i++)
        {
            c = clipPlaneWorldSpaces[i];
            if (c.TempVirtualCamera != null && c.TempVirtualCamera.Count > 0)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Acts only on exactly three entries and reads the first three clippingPlanes values, chaining
    /// them so each entry's far is the previous entry's near and the first far is 6000. With
    /// clippingPlanes 10, 0, -5 the entries span 10 to 6000, 0 to 10 and -5 to 0.
    /// </summary>
    public void SetBackgroundAndForeground()
    {
        if (clipPlaneWorldSpaces.Length != 3) return;

        float lastFar = 6000;

        for (int i = 0; i < clipPlaneWorldSpaces.Length; i++)
        {
            clipPlaneWorldSpaces[i].far = lastFar;
            lastFar = clipPlaneWorldSpaces[i].near = clippingPlanes[i];
        }
    }

    /// <summary>
    /// Adds the virtual camera to every entry whose camera matches, once per entry; adding it again
    /// does nothing.
    /// </summary>
    public void AddTemporaryVirtualCam(Camera targetCamera, CinemachineVirtualCamera virtualCam)
    {
        for (int i = 0; i < clipPlaneWorldSpaces.Length; i++)
        {
            if (clipPlaneWorldSpaces[i].camera == targetCamera)
            {
                if (!clipPlaneWorldSpaces[i].TempVirtualCamera.Contains(virtualCam))
                {
                    clipPlaneWorldSpaces[i].TempVirtualCamera.Add(virtualCam);
                }
            }
        }
    }

    /// <summary>
    /// Removing a virtual camera that was never added does nothing.
    /// </summary>
    public void RemoveTemporaryVirtualCam(Camera targetCamera, CinemachineVirtualCamera virtualCam)
    {
        for (int i = 0; i < clipPlaneWorldSpaces.Length; i++)
        {
            if (clipPlaneWorldSpaces[i].camera == targetCamera)
            {
                if (clipPlaneWorldSpaces[i].TempVirtualCamera.Contains(virtualCam))
                {
                    clipPlaneWorldSpaces[i].TempVirtualCamera.Remove(virtualCam);
                }
            }
        }
    }
}
