/*
 * Holds one of four wall sides as an inspector value and has no behaviour of its own.
 */
using UnityEngine;

public class SetVisualOnWall : MonoBehaviour
{
    // ------------------------------------------

    public enum Type
    {
        Upper,
        Bottom,
        Left,
        Right
    }

    public Type type;
}
