// Stand-in for FMOD: where an event instance is and how it faces.
namespace FMOD
{
    public struct ATTRIBUTES_3D
    {
        public VECTOR position;
        public VECTOR forward;
        public VECTOR up;
    }
}
