// Stand-in for Cinemachine: hands the live virtual camera's place and lens to the camera it sits on.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        /// <summary>The enabled virtual camera of highest priority.</summary>
        public CinemachineVirtualCamera ActiveVirtualCamera
        {
            get
            {
                CinemachineVirtualCamera live = null;
                foreach (CinemachineVirtualCamera candidate in FindObjectsOfType<CinemachineVirtualCamera>())
                {
                    // On equal priority the first camera found stays live, while Cinemachine picks
                    // the most recently enabled one.
                    if (candidate.enabled && (live == null || candidate.Priority > live.Priority))
                    {
                        live = candidate;
                    }
                }
                return live;
            }
        }

        public void ManualUpdate()
        {
            CinemachineVirtualCamera live = ActiveVirtualCamera;
            Camera camera = GetComponent<Camera>();
            if (live == null || camera == null)
            {
                return;
            }
            // The live camera is copied at once, while Cinemachine blends from the previous
            // camera.
            transform.position = live.transform.position;
            transform.rotation = live.transform.rotation;
            camera.fieldOfView = live.m_Lens.FieldOfView;
            camera.orthographicSize = live.m_Lens.OrthographicSize;
            camera.nearClipPlane = live.m_Lens.NearClipPlane;
            camera.farClipPlane = live.m_Lens.FarClipPlane;
        }
    }
}
