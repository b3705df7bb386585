using UnityEngine;

namespace Magic
{
    /// <summary>
    /// Scene component that the game's sound parameters hang on; each game derives its own.
    /// </summary>
    public class GameplaySoundParamsManager : MonoBehaviour
    {
    }
}
