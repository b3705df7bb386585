// Stand-in for FMOD for Unity: turns engine positions into FMOD 3D attributes.
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static FMOD.VECTOR ToFMODVector(this Vector3 vec)
        {
            return new FMOD.VECTOR { x = vec.x, y = vec.y, z = vec.z };
        }

        public static FMOD.ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            return new FMOD.ATTRIBUTES_3D
            {
                position = pos.ToFMODVector(),
                forward = Vector3.forward.ToFMODVector(),
                up = Vector3.up.ToFMODVector()
            };
        }
    }
}
