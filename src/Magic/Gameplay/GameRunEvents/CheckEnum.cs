using System;

namespace Magic.Gameplay.GameRunEvents
{
    /// <summary>
    /// CheckList over the values of an enum.
    /// </summary>
    [Serializable]
    public class CheckEnum<T> : CheckList<T> where T : System.Enum
    {
    }
}
