using UnityEngine;

namespace MagicPlatform
{
    /// <summary>
    /// Starts the services of one store platform; isLoaded once they run.
    /// </summary>
    public abstract class PlatformLoader : MonoBehaviour
    {
        public bool isLoaded { get; protected set; }
    }
}
