using System;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// An int as a reference type, for CheckList; equal when the values are.
    /// </summary>
    [Serializable]
    public class Integer : IEquatable<Integer>
    {
        public int value;

        public Integer(int value)
        {
            this.value = value;
        }

        public bool Equals(Integer other)
        {
            return other != null && other.value == value;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Integer);
        }

        public override int GetHashCode()
        {
            return value;
        }
    }
}
