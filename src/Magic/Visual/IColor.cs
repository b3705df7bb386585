using UnityEngine;

namespace Magic.Visual
{
    /// <summary>
    /// Something whose colour can be read and tinted as a whole.
    /// </summary>
    public interface IColor
    {
        Color myColor { get; set; }
    }
}
