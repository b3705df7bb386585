// Stand-in for FMOD: a position or direction in FMOD's 3D attributes.
namespace FMOD
{
    public struct VECTOR
    {
        public float x;
        public float y;
        public float z;
    }
}
