using UnityEngine;

namespace Magic.UI
{
    /// <summary>The UI settings shared by the menus.</summary>
    public class UIParams : SingletonScriptableObject<UIParams>
    {
        /// <summary>Seconds of a screen fade between scenes.</summary>
        public float defaultFadeDurationTransition = 0.5f;
    }
}
