// Stand-in for FMOD: the id of an event or bank, four ints as FMOD lays it out.
using System;

namespace FMOD
{
    public struct GUID : IEquatable<GUID>
    {
        public int Data1;
        public int Data2;
        public int Data3;
        public int Data4;

        public bool IsNull => Data1 == 0 && Data2 == 0 && Data3 == 0 && Data4 == 0;

        public bool Equals(GUID other)
        {
            return Data1 == other.Data1 && Data2 == other.Data2 && Data3 == other.Data3 && Data4 == other.Data4;
        }

        public override bool Equals(object obj)
        {
            return obj is GUID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(Data1, Data2, Data3, Data4);
        }

        public override string ToString()
        {
            byte[] bytes = new byte[16];
            BitConverter.GetBytes(Data1).CopyTo(bytes, 0);
            BitConverter.GetBytes(Data2).CopyTo(bytes, 4);
            BitConverter.GetBytes(Data3).CopyTo(bytes, 8);
            BitConverter.GetBytes(Data4).CopyTo(bytes, 12);
            return "{" + new Guid(bytes) + "}";
        }
    }
}
