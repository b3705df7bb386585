// Stand-in for Cinemachine: the lens a virtual camera hands to the real camera.
namespace Cinemachine
{
    public struct LensSettings
    {
        public float FieldOfView;
        public float OrthographicSize;
        public float NearClipPlane;
        public float FarClipPlane;
    }
}
